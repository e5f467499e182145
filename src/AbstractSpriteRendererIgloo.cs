using UnityEngine;
using BelmeZa.Extension.Unity;
using BelmeZa.Logging;
using BelmeZa.Extension.Dotnet;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa 
{
    /// <summary>
    /// Base for sprite-renderer components whose sprite is cut from an atlas of type T; the
    /// renderer shows an invisible placeholder until the atlas and sprite loads finish.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public abstract class AbstractSpriteRendererIgloo<T> : UnityBehaviour, IImageOverride where T : class, IAtlasIgloo
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractSpriteRendererIgloo<T>).ToString());

        /// <summary>
        /// Both accessors return null until a controller exists, so callers can test them before
        /// any load has started.
        /// </summary>
        private AtlasData AtlasData { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.AtlasData; } }
        private Texture2D Texture { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.Texture; } }
        
        /// <summary>
        /// Reference to the texture atlas
        /// </summary>
        public abstract T Atlas { get; protected set; }

        /// <summary>
        /// Get the Atlas as its IAtlasIgloo interface.
        /// </summary>
        public IAtlasIgloo GetAtlas { get { return Atlas; } }

        /// <summary>
        /// Name of the sprite currently associated with that Image
        /// </summary>
        public string m_SpriteName;
        
        /// <summary>
        /// The sprite that the image is currently displaying.
        /// </summary>
        public Sprite Sprite { get; set; }

        /// <summary>
        /// The pivot to display this sprite around.
        /// </summary>
        public Vector2 m_Pivot;

        /// <summary>
        /// If the pivot for the sprite is among the predefined list.
        /// </summary>
        public SpriteAlignment m_Alignment;

        /// <summary>
        /// If the sprite should be flipped vertically or not.
        /// </summary>
        public bool FlipVertical { get; set; }

        /// <summary>
        /// If the sprite should be flipped horizontally or not.
        /// </summary>
        public bool FlipHorizontal { get; set; }

        /*************************************************
        * SPRITE MANAGEMENT
        *************************************************/
        /// <summary>
        /// The Data for the sprite that should be loaded.
        /// </summary>
        protected SpriteData m_SpriteData;
        
        /// <summary>
        /// Controller for managing texture and sprite loading.
        /// </summary>
        private SpriteDataController m_SpriteController;
        
        /// <summary>
        /// Shared by every instance of this closed generic type, so the placeholder is created once
        /// per T, not per component.
        /// </summary>
        private static Sprite m_InvisibleSprite;
        private static Sprite InvisibleSprite
        {
            get
            {
                if (m_InvisibleSprite.IsNullExt())
                {
                    // A 4 by 4 invisible sprite stands in while the real sprite is loading or
                    // after it is cleared.
                    m_InvisibleSprite = ImageIglooUtils.CreateInvisibleSprite(4, 4);
                }
                return m_InvisibleSprite;
            }
        }
        
        /*************************************************
        * EDITOR EXPOSED METHODS
        *************************************************/

        private void Awake()
        {
            //Apply an invisible sprite while we wait for a secondary load.
            RefreshSprite(InvisibleSprite);
        }

        private void OnEnable()
        {
            // Enabling reloads the atlas texture, which in turn drives Refresh through the
            // controller callback.
            OnAtlasChanged();
        }
        
        /// <summary>
        /// Sets the atlas.
        /// </summary>
        /// <param name="aAtlas">The atlas.</param>
        public void SetAtlas(IAtlasIgloo aAtlas)
        {
            // Passing the current atlas again does nothing, which avoids a reload and the loss of
            // the sprite data.
            if (aAtlas == Atlas)
            {
                return;
            }
            // An atlas that is not a T becomes null here, and that clears the sprite in
            // OnAtlasChanged.
            Atlas = aAtlas as T;
            m_SpriteData = null;
            OnAtlasChanged();
        }

        /// <summary>
        /// Clear the current SpriteName value.
        /// </summary>
        private void ClearSprite()
        {
            // The shared placeholder is never released, so only a real sprite gives its reference
            // back to the cache.
            if (Sprite.IsNotNullExt() && Sprite != InvisibleSprite)
            {
                if (m_SpriteController.IsNotNullExt())
                {
                    m_SpriteController.ReleaseSprite();
                }

                RefreshSprite(InvisibleSprite);
            }
            m_SpriteName = null;
            m_SpriteData = null;
        }
        
        /// <summary>
        /// Atlas Data changed
        /// </summary>
        private void OnAtlasChanged()
        {
            // If we got a null atlas data name
            if (Atlas.IsNullExt())
            {
                // The sprite is cleared before the atlas texture is released, so nothing keeps
                // showing a sprite from a texture that is gone.
                ClearSprite();
                if (m_SpriteController.IsNotNullExt())
                {
                    // Release the Atlas we are currently using
                    m_SpriteController.ReleaseAtlasTexture();
                }
                return;
            }
            LoadAtlasTexture();
        }

        /// <summary>
        /// SpriteData changed
        /// </summary>
        private void OnSpriteChanged()
        {
            // Without atlas data there is nothing to look the name up in; Refresh picks up the
            // name once the atlas has loaded.
            if (AtlasData.IsNotNullExt())
            {
                m_SpriteData = AtlasData.FindSpriteData(m_SpriteName);
                if (m_SpriteData.IsNullExt())
                {
                    ClearSprite();
                    return;
                }

                LoadSprite(m_SpriteData);
            }

        }

        /// <summary>
        /// Only recalculate
        /// </summary>
        public virtual void Refresh()
        {
            // Nothing can be built until both the atlas data and its texture have loaded.
            if (AtlasData.IsNullExt() || Texture.IsNullExt())
            {
                return;
            }

            // An empty name clears the sprite instead of failing the lookup.
            if (string.IsNullOrEmpty(SpriteName))
            {
                ClearSprite();
                return;
            }
            m_SpriteData = AtlasData.FindSpriteData(SpriteName);

            if (m_SpriteData.IsNullExt())
            {
                m_Logger.Log(string.Format("{0}::Refresh -- Couldn't load spritedata for sprite {1}", GetType(), SpriteName));
                ClearSprite();
                return;
            }

            LoadSprite(m_SpriteData);
        }

        /// <summary>
        /// Change the provided pivot according to the sprite alignment.
        /// </summary>
        /// <param name="aAlignment"></param>
        /// <param name="aPivot"></param>
        private void CalculatePivotFromAlignment(SpriteAlignment aAlignment, ref Vector2 aPivot)
        {
            // Custom and any unlisted alignment leave the pivot as set in the inspector.
            switch (aAlignment)
            {
                case SpriteAlignment.Center: aPivot.Set(0.5f, 0.5f); break;
                case SpriteAlignment.TopLeft: aPivot.Set(0f, 1f); break;
                case SpriteAlignment.TopCenter: aPivot.Set(0.5f, 1f); break;
                case SpriteAlignment.TopRight: aPivot.Set(1f, 1f); break;
                case SpriteAlignment.LeftCenter: aPivot.Set(0f, 0.5f); break;
                case SpriteAlignment.RightCenter: aPivot.Set(1f, 0.5f); break;
                case SpriteAlignment.BottomLeft: aPivot.Set(0f, 0f); break;
                case SpriteAlignment.BottomRight: aPivot.Set(1f, 0f); break;
                case SpriteAlignment.BottomCenter: aPivot.Set(0.5f, 0.0f); break;
            }
        }

        private void RefreshSprite(Sprite aSprite)
        {
            // The controller may call back after the component is destroyed, so the write is
            // skipped then.
            if (this.IsDestroyedExt())
            {
                return;
            }
            Sprite = aSprite;
            
            SpriteRenderer vSpriteRenderer = this.GetComponent<SpriteRenderer>();
            if (vSpriteRenderer.IsNullExt())
            {
                return;
            }
            vSpriteRenderer.sprite = aSprite; 
        }

        /*************************************************
        * SPRITE NAME PROPERTY
        *************************************************/
        /// <summary>
        /// Name of the sprite currently associated with that Image
        /// </summary>
        public string SpriteName
        {
            get { return m_SpriteName; }
            set
            {
                // Setting the same name again triggers no lookup and no reload.
                if (m_SpriteName != value)
                {
                    this.ChangeSprite(value);
                }
            }
        }

        public void ChangeSprite(string aSpriteName)
        {
            m_SpriteName = aSpriteName;
            OnSpriteChanged();
        }

        /// <summary>
        /// Unity OnDestroy method, do some cleaning when destroyed.
        /// </summary>
        protected void OnDestroy()
        {
            StopAllCoroutines();
            // Controllers must be released before the base teardown so the cached counts drop.
            ReleaseControllers();
            base.OnDestroy();
        }

        protected virtual void ReleaseControllers()
        {
            // In edit mode the controller is kept, so edit-mode reloads do not free shared cache
            // entries.
            if (Application.isPlaying && m_SpriteController.IsNotNullExt())
            {
                m_SpriteController.Release();
                m_SpriteController = null;
            }
        }

        /*************************************************
        * SPRITE MANAGEMENT
        *************************************************/
        private SpriteDataController GetSpriteController()
        {
            if (m_SpriteController.IsNullExt())
            {
                // Refresh runs when the texture is ready, and RefreshSprite when the sprite is
                // ready.
                m_SpriteController = new SpriteDataController(Refresh, RefreshSprite);
            }
            
            return m_SpriteController;
        }

        protected void LoadAtlasTexture()
        {
            if (!GetSpriteController().LoadTexture(Atlas))
            {
                m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
            }
        }

        protected void LoadSprite(SpriteData aSpriteData)
        {
            // The alignment overwrites m_Pivot on every load, so an edited pivot only holds with
            // Custom alignment.
            CalculatePivotFromAlignment(m_Alignment, ref m_Pivot);
            // Pixels per unit are scaled by the resolution ratio; for example 100 with a ratio of
            // 0.5 gives 50.
            GetSpriteController().LoadSprite(aSpriteData, Texture, AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, m_Pivot);
        }
    }
}

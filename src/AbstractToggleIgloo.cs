/*
 * A uGUI toggle whose highlighted, pressed and disabled sprites are picked by name from a texture
 * atlas. Setting the atlas or enabling the component loads the atlas texture through a lazily
 * created SpriteDataController, which is given Refresh and RefreshSpriteState as callbacks.
 * Refresh and UpdateSelectionStateSprite look the three names up in the loaded AtlasData and ask
 * the controller for a SpriteState, which RefreshSpriteState writes into the toggle. State
 * transitions, enable, disable and Refresh raise StateUpdated with the selection state as an int.
 * The controller is released on destroy only in play mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelmeZa.Extension;
using BelmeZa.Logging;
using BelmeZa.Extension.Dotnet;
using BelmeZa.CommonInterface.RData;

namespace BelmeZa 
{
    /// <summary>
    /// T must be a Unity object that is also an atlas, so Atlas can be null-checked as a Unity
    /// object and compared by reference.
    /// </summary>
    public abstract class AbstractToggleIgloo<T> : Toggle, ISelectable, ISpriteSelectableOverride, ISpriteSwapOverride
        where T : UnityEngine.Object, IAtlasIgloo
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractToggleIgloo<T>).ToString());

        /// <summary>
        /// Both return null until GetSpriteController has created the controller, so every caller
        /// checks them before use.
        /// </summary>
        protected AtlasData AtlasData { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.AtlasData; } }
        protected Texture2D Texture { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.Texture; } }

        /// <summary>
        /// Controller for managing texture and sprite loading.
        /// </summary>
        private SpriteDataController m_SpriteController;

        /// <summary>
        /// Reference to the texture atlas
        /// </summary>
        public abstract T Atlas { get; protected set; }

        public abstract List<IImageOverride> ChildrenImages { get; }

        public void SetAtlas(IAtlasIgloo aAtlas)
        {
            // The explicit cast throws InvalidCastException for a non-null atlas that isn't a T.
            // Setting the same atlas again returns early, so no reload happens.
            if ((T)aAtlas == Atlas)
            {
                return;
            }
            
            Atlas = (T)aAtlas;
            OnAtlasChanged();
        }
        
        /// <summary>
        /// Get the Atlas as its IAtlasIgloo interface.
        /// </summary>
        public IAtlasIgloo GetAtlas { get { return Atlas; } }
        
        /*************************************************
        * UTILITY METHODS
        *************************************************/

        /// <summary>
        /// Name of the sprite currently associated with that the highlighted state
        /// </summary>
        public string HighlightSpriteName
        {
            get { return m_HighlightSpriteName; }
            set
            {
                // Assigning the same name does nothing. A changed name rebuilds the sprite state
                // at once, which has no effect until the atlas data and texture are loaded.
                if (m_HighlightSpriteName != value)
                {
                    m_HighlightSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }
        /// <summary>
        /// This is the serialized backing field. Writing it directly skips the rebuild that the
        /// property triggers.
        /// </summary>
        public string m_HighlightSpriteName;

        /// <summary>
        /// Name of the sprite currently associated with that the Pressed state
        /// </summary>
        public string PressedSpriteName
        {
            get { return m_PressedSpriteName; }
            set
            {
                if (m_PressedSpriteName != value)
                {
                    m_PressedSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }
        public string m_PressedSpriteName;

        /// <summary>
        /// Name of the sprite currently associated with that the Disabled state
        /// </summary>
        public string DisabledSpriteName
        {
            get { return m_DisabledSpriteName; }
            set
            {
                if (m_DisabledSpriteName != value)
                {
                    m_DisabledSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }
        public string m_DisabledSpriteName;
        
        /// <summary>
        /// The getter converts by member name, so each base Transition member needs a
        /// UGUITransitionState member with the same name.
        /// </summary>
        public UGUITransitionState transition
        {
            get
            {
                object vResult = Enum.Parse(typeof(UGUITransitionState), base.transition.ToString());
                return vResult.IsNullExt() ? UGUITransitionState.None : (UGUITransitionState)vResult;
            }
            set
            {
                // The setter casts by numeric value. A changed value reapplies the current state
                // instantly, so the new transition mode shows at once.
                if (base.transition != (Transition)value)
                {
                    base.transition = (Transition)value;
                    DoStateTransition(currentSelectionState, true);
                }
            }
        }

        /// <summary>
        /// Reports Disabled whenever the toggle isn't interactable, whatever state the base class
        /// tracks, and otherwise the base state cast to int.
        /// </summary>
        public int CurrentSelectionState 
        {
            get
            {
                if (!IsInteractable())
                {
                    return (int)UGUISelectionState.Disabled;
                }

                return (int)currentSelectionState;
            }
        }

        /*************************************************
        * SELECTABLE DELEGATES
        *************************************************/

        protected AllalorEvent<int, bool> m_StateUpdated;
        /// <summary>
        /// Listeners receive the selection state as an int and a flag saying whether the change
        /// should apply instantly.
        /// </summary>
        public event Action<int, bool> StateUpdated
        {
            add { m_StateUpdated += value; }
            remove { m_StateUpdated -= value; }
        }
        
        void ISpriteSelectableOverride.ClearStateUpdate()
        {
            m_StateUpdated.Clear();
        }

        /*************************************************
        * UNITY LIFECYCLE METHODS
        *************************************************/
        protected override void OnEnable()
        {
            // The atlas is reloaded on every enable, then listeners get the current state with the
            // instant flag false.
            base.OnEnable();
            OnAtlasChanged();
            m_StateUpdated.Invoke(CurrentSelectionState, false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_StateUpdated.Invoke(CurrentSelectionState, false);
        }

        protected override void Start()
        {
            base.Start();

            // Allow to refresh the currentState if we are in editor
            if (Application.isEditor && !Application.isPlaying)
            {
                // In the editor outside play mode, Start pushes the state instantly so listeners
                // show it without waiting for a transition.
                m_StateUpdated.Invoke(CurrentSelectionState, true);
            }
        }

        /*************************************************
        * EDITOR EXPOSED METHODS
        *************************************************/
        /// <summary>
        /// Atlas Data changed
        /// </summary>
        private void OnAtlasChanged()
        {
            // A null atlas only releases the atlas texture. The spriteState already applied to the
            // toggle is left as it was.
            if (Atlas.IsNullExt())
            {
                if (m_SpriteController.IsNotNullExt())
                {
                    m_SpriteController.ReleaseAtlasTexture();
                }
                return;
            }

            LoadAtlasTexture();
        }

        /// <summary>
        /// Only refresh without changing atlases
        /// </summary>
        public void Refresh()
        {
            // Listeners are notified before the texture check, so they update even when the early
            // return skips the sprite rebuild.
            m_StateUpdated.Invoke(CurrentSelectionState, true);

            // This uses Unity's implicit bool conversion, so a destroyed texture counts as missing
            // as well as a null one.
            if (!Texture)
            {
                return;
            }

            UpdateSelectionStateSprite();
        }

        /// <summary>
        /// Unity OnDestroy method, do some cleaning when destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            StopAllCoroutines();
            ReleaseControllers();
            base.OnDestroy();
        }

        /// <summary>
        /// Clearing the field makes a later GetSpriteController create a fresh controller.
        /// </summary>
        protected virtual void ReleaseControllers()
        {
            // In edit mode the controller is kept so that shared atlas entries stay loaded.
            if (Application.isPlaying && m_SpriteController.IsNotNullExt())
            {
                m_SpriteController.Release();
                m_SpriteController = null;
            }
        }

        /*************************************************
        * SPRITE MANAGEMENT
        *************************************************/
        /// <summary>
        /// called when something changes on the @SpriteName field so we can update the selection state accordingly.
        /// </summary>
        protected void UpdateSelectionStateSprite()
        {
            if (AtlasData.IsNullExt() || !Texture)
            {
                return;
            }

            // Names that are null, empty or absent from the atlas produce null entries here, and
            // they are passed on to the controller as they are.
            SpriteStateData lSpriteStateData = new SpriteStateData
            {
                HighlightedSpriteData = AtlasData.FindSpriteData(m_HighlightSpriteName),
                PressedSpriteData = AtlasData.FindSpriteData(m_PressedSpriteName),
                DisabledSpriteData = AtlasData.FindSpriteData(m_DisabledSpriteName),
            };
            
            // Pixels per unit is the atlas value scaled by the current resolution ratio; for
            // example, 100 with a ratio of 0.5 gives 50. Neither flip is applied.
            GetSpriteController().LoadSpriteState(lSpriteStateData, Texture, AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, false, false);
        }

        private SpriteDataController GetSpriteController()
        {
            if (m_SpriteController.IsNullExt())
            {
                // The controller is created once per component and kept until ReleaseControllers
                // clears it.
                m_SpriteController = new SpriteDataController(Refresh, RefreshSpriteState);
            }
            return m_SpriteController;
        }
        
        /// <summary>
        /// Call it in your components, once the Atlas, Index and SpriteName properties are set.
        /// </summary>
        protected void LoadAtlasTexture()
        {
            if (!GetSpriteController().LoadTexture(Atlas))
            {
                m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
            }
        }

        private void RefreshSpriteState(SpriteState aSpriteState)
        {
            // Skips the write once the component is destroyed. The controller still holds this
            // method as a callback, and in edit mode it is never released.
            if (IsDestroyed())
            {
                return;
            }
            spriteState = aSpriteState;
        }

        public override void OnPointerUp(PointerEventData aEventData)
        {
            base.OnPointerUp(aEventData);
            // Deselecting right after release drops the selected state, so the toggle doesn't stay
            // shown as selected after a click.
            OnDeselect(aEventData);
        }

        /// <summary>
        /// Do the transition to the appropriate state.
        /// </summary>
        /// <param name="aState"></param>
        /// <param name="aInstant"></param>
        protected override void DoStateTransition(SelectionState aState, bool aInstant)
        {
            // Every base transition also raises StateUpdated and passes the instant flag through
            // unchanged.
            base.DoStateTransition(aState, aInstant);
            m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
        }

        #region WRAPPING
        /// <summary>
        /// These explicit implementations expose base members through the interfaces without adding
        /// public members to the toggle.
        /// </summary>
        bool ISpriteSelectableOverride.interactable
        {
            get { return base.interactable; }
        }

        SpriteState ISpriteSwapOverride.spriteState
        {
            get { return base.spriteState; }
            set { base.spriteState = value;}
        }
        
        AnimationTriggers ISpriteSwapOverride.animationTriggers
        {
            get { return base.animationTriggers; }
            set { base.animationTriggers = value; }
        }

        ColorBlock ISelectable.colors
        {
            get { return base.colors; }
        }

        GameObject ISelectable.gameObject
        {
            get { return base.gameObject; }
        }
        #endregion
    }
}

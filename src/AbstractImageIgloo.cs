/*
 * A Unity UI Image subclass that draws a named sprite taken from an atlas of type T, using a
 * lazily created SpriteDataController to hold the atlas texture, atlas data and current sprite.
 * Enabling the component or calling SetAtlas leads to OnAtlasChanged, which loads the atlas
 * texture. Changing the sprite name or the flip flags leads to OnSpriteChanged, which looks up
 * SpriteData and asks the controller to build the sprite. The controller is given Refresh and
 * RefreshSprite as callbacks, and RefreshSprite is where the Image's sprite is set. OnPopulateMesh
 * rebuilds Simple, Sliced and Tiled geometry so that sprites stored rotated in the atlas
 * (m_IsRotated) still draw upright.
 */
namespace BelmeZa
{
using System;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <para>There are two ways to use an Igloo (Multi Atlas)</para>
/// <para>
/// The first one: 
/// In the scene hierarchy set the begining of a folder starting with AtlasIgloo_*, then all element below this level
/// will be an Atlas, so...
/// </para>
/// <para>
/// FIRST CASE :  you have a lot of Atlas to do and create only a few N for the level.
/// So you order your Igloo like that
/// Atlas_1
/// -- Atlas_1.1
/// -- Atlas_1.2
/// Atlas_2 
/// -- Atlas_2.1
/// -- Atlas_2.2
/// </para>
/// <para>
/// SECOND CASE : all your atlas are very small and you want to merge them in ONE merged Atlas you can do that too
/// AtlasIgloo_0
/// -- Atlas_1.3
/// -- Atlas_1.4
/// -- Atlas_2.3
/// -- Atlas_2.4
/// </para>
/// </summary>
public abstract class AbstractImageIgloo<T> : Image, IImageOverride where T :class, IAtlasIgloo
{
    /// <summary>
    /// Static fields of a generic class exist once per closed type T, so this flag, and the
    /// white-texture swap it guards, run once for each T rather than once in total.
    /// </summary>
    private static bool s_IsWhiteTextureSet = false;
    public bool m_FlipHorizontal;
    public bool m_FlipVertical;

    public string m_SpriteName;
    /// <summary>
    /// Set from AtlasData.FindSpriteData for m_SpriteName; it is null whenever there is no atlas,
    /// no name, or no match. The mesh code then falls back to the base Image drawing.
    /// </summary>
    protected SpriteData m_SpriteData = null;
    /// <summary>
    /// Created on first use by GetSpriteController and dropped in ReleaseControllers; AtlasData and
    /// Texture read through it and return null while it is missing.
    /// </summary>
    protected SpriteDataController m_SpriteController;
    
    public abstract T Atlas { get; protected set; }

    static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractImageIgloo<T>).ToString());

    /// <summary>
    /// This is the data you will find about the atlas you are using, the informations will be :
    /// where to find its texture, its name and all info about its sprites
    /// </summary>
    protected AtlasData AtlasData { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.AtlasData; } }
    /// <summary>
    /// The texture of the atlas you are using
    /// </summary>
    protected Texture2D Texture { get { return m_SpriteController.IsNullExt() ? null : m_SpriteController.Texture; } }
    
    public IAtlasIgloo GetAtlas { get { return Atlas; } }

    public Sprite Sprite
    {
        get { return sprite; }
        set { sprite = value; }
    }

    /// <summary>
    /// Change the Sprite in your AtlasImageIgloo, atlas remains unchanged
    /// </summary>
    public string SpriteName
    {
        get { return m_SpriteName; }
        set
        {
            // Assigning the same name is ignored, so it does not reload the sprite; any other
            // value, including null, goes through ChangeSprite.
            if (m_SpriteName == value) {
                return;
            }
            ChangeSprite(value);
        }
    }

    /// <summary>
    /// Flip the Atlas vertically
    /// </summary>
    public bool FlipVertical
    {
        get { return m_FlipVertical; }
        set
        {
            if (m_FlipVertical != value)
            {
                m_FlipVertical = value;
                // OnSpriteChanged rebuilds the sprite because LoadSprite passes the flip flags to
                // the controller; it does nothing while no atlas data is loaded.
                OnSpriteChanged();
            }
        }
    }


    /// <summary>
    /// Flip the Atlas horizontally
    /// </summary>
    public bool FlipHorizontal
    {
        get { return m_FlipHorizontal; }
        set
        {
            if (m_FlipHorizontal != value)
            {
                m_FlipHorizontal = value;
                OnSpriteChanged();
            }
        }
    }

    protected AbstractImageIgloo()
    {
    }
    

    /// <summary>
    /// Replaces the shared Graphic.s_WhiteTexture, the fallback texture used by UI graphics that
    /// have no texture of their own, with a 4x4 texture from ImageIglooUtils before the base
    /// enable. Then it starts loading the atlas, or clears the image if none is set.
    /// </summary>
    protected override void OnEnable()
    {
        if (!s_IsWhiteTextureSet)
        {
            Graphic.s_WhiteTexture = ImageIglooUtils.CreateInvisibleTexture(4, 4);
            s_IsWhiteTextureSet = true;
        }
        
        base.OnEnable();
        OnAtlasChanged();
    }

    /// <summary>
    /// Use this function when you want to change the Atlas of your ImageIgloo
    /// </summary>
    /// <param name="aAtlas"></param>
    public void SetAtlas(IAtlasIgloo aAtlas)
    {
        if (aAtlas == Atlas)
            return;

        // An atlas that is not a T becomes null through the as cast, so OnAtlasChanged takes its
        // clearing path. The old sprite data is dropped first so the mesh code does not use data
        // from the previous atlas.
        Atlas = aAtlas as T;
        m_SpriteData = null;
        OnAtlasChanged();
    }

    private void ClearSprite()
    {
        // The controller's sprite is released only when a sprite is actually assigned; the name
        // and data are cleared in every case, so a later Refresh with no name clears the image
        // again.
        if (Sprite.IsNotNullExt()) {
            if (m_SpriteController.IsNotNullExt())
                m_SpriteController.ReleaseSprite();
            Sprite = null;
        }
        m_SpriteName = null;
        m_SpriteData = null;
    }

    void OnAtlasChanged()
    {
        // With no atlas, the sprite, the name and the atlas texture are all released and the
        // graphic is marked dirty so it redraws without them.
        if (Atlas.IsNullExt())
        {
            ClearSprite();
            SetAllDirty();
            if (m_SpriteController.IsNotNullExt())
                m_SpriteController.ReleaseAtlasTexture();
            return;
        }

        LoadAtlasTexture();
    }

    void OnSpriteChanged()
    {
        // Until the controller has atlas data this does nothing, and m_SpriteName is only stored;
        // a later Refresh reads SpriteName again and applies it.
        if (AtlasData.IsNotNullExt())
        {
            m_SpriteData = AtlasData.FindSpriteData(m_SpriteName);
            // An unknown name clears the sprite, including m_SpriteName itself, so the requested
            // name is not kept.
            if (m_SpriteData.IsNullExt())
            {
                ClearSprite();
                return;
            }
            LoadSprite(m_SpriteData);
        }
        
    }

    /// <summary>
    /// Shared scratch buffers hold the four grid stops per axis for the sliced mesh; they are
    /// static and are refilled in full on every sliced build.
    /// </summary>
    static readonly Vector2[] s_VertScratch = new Vector2[4];
    static readonly Vector2[] s_UVScratch = new Vector2[4];
    

    protected override void OnPopulateMesh(VertexHelper aVertexHelper) {
        // Filled images, and images with no sprite data or override sprite, use the stock Image
        // mesh; every other case uses the rotation-aware generators below.
        if (m_SpriteData == null || overrideSprite == null || type == Type.Filled) {
            base.OnPopulateMesh(aVertexHelper);
        } else
        {
            switch (type)
            {
                case Type.Simple:
                    GenerateSimpleSprite(aVertexHelper, preserveAspect);
                    break;
                case Type.Sliced:
                    GenerateSlicedSprite(aVertexHelper);
                    break;
                case Type.Tiled:
                    GenerateTiledSprite(aVertexHelper);
                    break;
                default:
                    // Reached only for a Type value outside Simple, Sliced, Tiled and Filled.
                    throw new ArgumentOutOfRangeException();
            }
        }
        // Runs after both branches, so the finished helper always gets the sprite data, atlas
        // texture and flip flags, even when the base mesh was used.
        ImageIglooUtils.PopulateMesh(aVertexHelper, m_SpriteData, Texture, m_FlipHorizontal, m_FlipVertical);
    }

    /// <summary>
    /// Set the ImageIgloo to the native size of the sprite
    /// </summary>
    public override void SetNativeSize()
    {
        // Sprites that are not rotated use the stock native size. A rotated sprite swaps the
        // rect's width and height, so a 40x100 stored rect gives a 100x40 size at pixelsPerUnit 1.
        if (m_SpriteData == null || !m_SpriteData.m_IsRotated) {
            base.SetNativeSize();
        } else {
            if (overrideSprite != null) {
                var width = overrideSprite.rect.height / pixelsPerUnit;
                var height = overrideSprite.rect.width / pixelsPerUnit;
                // Making the anchors meet means sizeDelta becomes the absolute size instead of an
                // offset from the anchored area.
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(width, height);
                SetAllDirty();
            }
        }
    }

    /// <summary>
    /// Refresh the ImageIgloo
    /// </summary>
    public virtual void Refresh()
    {
        // Does nothing until both the atlas data and its texture are available through the
        // controller.
        if (AtlasData.IsNullExt() || Texture.IsNullExt())
            return;

        if (string.IsNullOrEmpty(SpriteName))
        {
            ClearSprite();
            SetAllDirty();
            return;
        }

        // Looks the name up again even if it is unchanged, so new atlas data picks up the matching
        // entry.
        m_SpriteData = AtlasData.FindSpriteData(SpriteName);
        if (m_SpriteData.IsNullExt())
        {
			 m_Logger.Log(string.Format("{0}::Refresh -- Couldn't load spritedata for sprite {1}", this.GetType(), SpriteName));
            ClearSprite();
            return;
        }
        LoadSprite(m_SpriteData);
    }

    /// <summary>
    /// Update the sprite drawn by the ImageIgloo
    /// </summary>
    /// <param name="aSprite">Sprite reference on atlas texture</param>
    protected virtual void RefreshSprite(Sprite aSprite)
    {
        // The controller can invoke this after the component has been destroyed; in that case the
        // sprite is not assigned.
        if (IsDestroyed())
            return;

        Sprite = aSprite;
    }

    /// <summary>
    /// Change the Atlas and the Sprite of our AtlasImageIgloo
    /// </summary>
    /// <param name="aAtlas"></param>
    /// <param name="aSpriteName"></param>
    public void ChangeAtlasAndSprite(T aAtlas, string aSpriteName)
    {
        // SetAtlas first starts loading the texture and clears the old data. ChangeSprite then
        // stores the name, which is applied at once if atlas data is already present, or otherwise
        // when Refresh runs.
        SetAtlas(aAtlas);
        ChangeSprite(aSpriteName);
    }

    /// <summary>
    /// Change sprite of the Igloo, from the current Atlas
    /// </summary>
    /// <param name="aSpriteName"></param>
    public void ChangeSprite(string aSpriteName)
    {
        m_SpriteName = aSpriteName;
        OnSpriteChanged();
    }

    /// <summary>
    /// Control the flipping on horizontal and vertical
    /// </summary>
    public void Flip(bool aHorizontal, bool aVertical)
    {
        // Rebuilds the sprite at most once for both flags, instead of once per flag as the two
        // setters would.
        if (m_FlipHorizontal == aHorizontal && m_FlipVertical == aVertical)
            return;

        m_FlipHorizontal = aHorizontal;
        m_FlipVertical = aVertical;
        OnSpriteChanged();
    }

    protected override void OnDestroy()
    {
        // Coroutines are stopped before the controller is released so none of them run against a
        // released controller.
        StopAllCoroutines();
        ReleaseControllers();
        base.OnDestroy();
    }

    protected virtual void ReleaseControllers() {
        // Release runs only in play mode; outside it, the controller reference is kept.
        if (Application.isPlaying && m_SpriteController.IsNotNullExt())
        {
            m_SpriteController.Release();
            m_SpriteController = null;
        }
    }

    SpriteDataController GetSpriteController()
    {
        // The controller is created with Refresh and RefreshSprite as its callbacks, which ties it
        // to this component.
        if (m_SpriteController.IsNullExt())
            m_SpriteController = new SpriteDataController(Refresh, RefreshSprite);

        return m_SpriteController;
    }

    protected void LoadAtlasTexture()
    {
        if (!GetSpriteController().LoadTexture(Atlas))
        {
			 m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
        }
    }

    /// <summary>
    /// The caller must make sure AtlasData is present, as OnSpriteChanged and Refresh do. Pixels
    /// per unit is the atlas value multiplied by ResolutionManager.CurrentResolutionRefRatio.
    /// </summary>
    protected void LoadSprite(SpriteData aSpriteData)
    {
        GetSpriteController().LoadSprite(aSpriteData, Texture, AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, m_FlipHorizontal, m_FlipVertical);
    }

        
    
    #region Mesh generation adapted from UnityEngine.UI.Image

    /// <summary>
    /// Appends one quad: its corners go from posMin up, across and down, and the two triangles use
    /// indices relative to the current vertex count, so repeated calls add separate quads to one
    /// mesh.
    /// </summary>
    private static void AddQuad(VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color, Vector2 uvMin, Vector2 uvMax)
    {
        int vertexCount = vertexHelper.currentVertCount;
        vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0f), color, new Vector2(uvMin.x, uvMin.y));
        vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0f), color, new Vector2(uvMin.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0f), color, new Vector2(uvMax.x, uvMax.y));
        vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0f), color, new Vector2(uvMax.x, uvMin.y));
        vertexHelper.AddTriangle(vertexCount, vertexCount + 1, vertexCount + 2);
        vertexHelper.AddTriangle(vertexCount + 2, vertexCount + 3, vertexCount);
    }

    /// <summary>
    /// Border is in Vector4 order (left, bottom, right, top). For a rotated sprite it is first
    /// rotated one step, so (1,2,3,4) becomes (4,1,2,3). Each axis is then shrunk in proportion
    /// when both borders together exceed the rect: left 30 and right 30 in a 40-wide rect scale by
    /// 40/60 to 20 and 20.
    /// </summary>
    private Vector4 GetAdjustedBorders(Vector4 border, Rect rect)
    {
        if (m_SpriteData.m_IsRotated) {
            float temp = border.x;
            border.x = border.w;
            border.w = border.z;
            border.z = border.y;
            border.y = temp;
        }
        for (int i = 0; i <= 1; i++)
        {
            float combinedBorders = border[i] + border[i + 2];
            if (rect.size[i] < combinedBorders && combinedBorders != 0f)
            {
                float shrinkFactor = rect.size[i] / combinedBorders;
                border[i] *= shrinkFactor;
                border[i + 2] *= shrinkFactor;
            }
        }
        return border;
    }

    private Vector4 GetDrawingDimensions(bool shouldPreserveAspect) {
        // Padding and size come from the override sprite and are zero without one; the rotated
        // case swaps the size so the ratios below use the on-screen orientation.
        Vector4 padding = overrideSprite == null ? Vector4.zero : UnityEngine.Sprites.DataUtility.GetPadding(overrideSprite);
        Vector2 size = overrideSprite == null ? Vector2.zero : new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);

        Rect r = GetPixelAdjustedRect();
        if (m_SpriteData.m_IsRotated) {
            float temp = size.x;
            size.x = size.y;
            size.y = temp;
        }
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);
        // The inner area is expressed as fractions of the sprite size: a 100-pixel width with left
        // padding 10 and right padding 5 gives x 0.1 and z 0.95. In a rect at x 0 that is 200
        // wide, these become 20 and 190 below.
        Vector4 v = new Vector4(
            padding.x / spriteW,
            padding.y / spriteH,
            (spriteW - padding.z) / spriteW,
            (spriteH - padding.w) / spriteH);

        if (shouldPreserveAspect && size.sqrMagnitude > 0.0f)
        {
            var spriteRatio = size.x / size.y;
            var rectRatio = r.width / r.height;

            // The rect is shrunk along its longer side and shifted by the pivot. Example: a 100x50
            // sprite (ratio 2) in a 100x100 rect becomes 50 high, and with pivot y 0.5 it moves up
            // 25 so it stays centred.
            if (spriteRatio > rectRatio)
            {
                var oldHeight = r.height;
                r.height = r.width * (1.0f / spriteRatio);
                r.y += (oldHeight - r.height) * rectTransform.pivot.y;
            }
            else
            {
                var oldWidth = r.width;
                r.width = r.height * spriteRatio;
                r.x += (oldWidth - r.width) * rectTransform.pivot.x;
            }
        }

        v = new Vector4(
                r.x + r.width * v.x,
                r.y + r.height * v.y,
                r.x + r.width * v.z,
                r.y + r.height * v.w
                );

        return v;
    }
    
    //This function will rotate a point 90 degres around a center
    static Vector2 RotatePoint(Vector2 aPoint, Vector2 aCenter, Vector2 aRatio)
    {
        aPoint.x -= aCenter.x;
        aPoint.y -= aCenter.y;

        var calcx = -aPoint.y * aRatio.x;
        var calcy = aPoint.x * aRatio.y;
        
        aPoint.x = calcx + aCenter.x;
        aPoint.y = calcy + aCenter.y;

        return aPoint;
    }

    private void GenerateSimpleSprite(VertexHelper vh, bool lPreserveAspect)
    {
        // Builds a single quad, which is why it clears the helper and uses fixed indices 0 to 3;
        // the UVs are the override sprite's outer UVs, or all zero without one.
        Vector4 v = GetDrawingDimensions(lPreserveAspect);
        Vector4 outer = overrideSprite != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite) : Vector4.zero;
        Color color = this.color;
        vh.Clear();

        vh.AddVert(new Vector3(v.x, v.y), color, new Vector2(outer.x, outer.y));
        vh.AddVert(new Vector3(v.x, v.w), color, new Vector2(outer.x, outer.w));
        vh.AddVert(new Vector3(v.z, v.w), color, new Vector2(outer.z, outer.w));
        vh.AddVert(new Vector3(v.z, v.y), color, new Vector2(outer.z, outer.y));

        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }

    void GenerateSlicedSprite(VertexHelper toFill) {
        // Without borders, a sliced image is drawn as a simple quad without aspect preservation.
        if (!hasBorder)
        {
            GenerateSimpleSprite(toFill, false);
            return;
        }

        Vector4 outer, inner, padding, border;

        if (overrideSprite != null)
        {
            outer = UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite);
            inner = UnityEngine.Sprites.DataUtility.GetInnerUV(overrideSprite);
            padding = UnityEngine.Sprites.DataUtility.GetPadding(overrideSprite);
            border = overrideSprite.border;
        }
        else
        {
            outer = Vector4.zero;
            inner = Vector4.zero;
            padding = Vector4.zero;
            border = Vector4.zero;
        }
        
        Rect rect = GetPixelAdjustedRect();
        // Borders and padding are converted from sprite pixels into rect units before any use, and
        // borders are also shrunk to fit the rect.
        border = GetAdjustedBorders(border / pixelsPerUnit, rect);
        padding = padding / pixelsPerUnit;
        // There are four stops per axis: padding edge, inner border edge, inner border edge and
        // padding edge. These give the 3x3 grid, and after the loop below they are offset to the
        // rect's origin.
        s_VertScratch[0] = new Vector2(padding.x, padding.y);
        s_VertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);
        s_VertScratch[1].x = border.x;
        s_VertScratch[1].y = border.y;
        s_VertScratch[2].x = rect.width - border.z;
        s_VertScratch[2].y = rect.height - border.w;
        for (int i = 0; i < 4; i++) {
            s_VertScratch[i].x += rect.x;
            s_VertScratch[i].y += rect.y;
        }

        Rect imgRect = m_SpriteData.UVRect;
        Vector2 spriteRatio = new Vector2(imgRect.width / imgRect.height, imgRect.height / imgRect.width);
        Vector2 rectRatio = new Vector2(rect.width / rect.height, rect.height / rect.width);

        s_UVScratch[0] = new Vector2(outer.x, outer.y);
        s_UVScratch[1] = new Vector2(inner.x, inner.y);
        s_UVScratch[2] = new Vector2(inner.z, inner.w);
        s_UVScratch[3] = new Vector2(outer.z, outer.w);

        if (m_SpriteData.m_IsRotated) {
            // Rotating the outer corners about the rect centre moves the bottom-left stop to the
            // bottom-right and the top-right stop to the top-left. The inner stops are therefore
            // rebuilt inward from them, by subtracting border.z from stop 0 and adding border.x to
            // stop 3.
            s_VertScratch[0] = RotatePoint(s_VertScratch[0], rect.center, rectRatio);
            s_VertScratch[3] = RotatePoint(s_VertScratch[3], rect.center, rectRatio);
            s_VertScratch[1].x = s_VertScratch[0].x - border.z;
            s_VertScratch[1].y = s_VertScratch[0].y + border.y;
            s_VertScratch[2].x = s_VertScratch[3].x + border.x;
            s_VertScratch[2].y = s_VertScratch[3].y - border.w;
            
            // UV stops are rotated about the centre of the outer UV rect, using the aspect of the
            // sprite's UVRect so that they stay inside the atlas region.
            Vector2 center = new Vector2(outer.x + (outer.z - outer.x) * 0.5f, outer.y + (outer.w - outer.y) * 0.5f);
            s_UVScratch[0] = RotatePoint(s_UVScratch[0], center, spriteRatio);
            s_UVScratch[1] = RotatePoint(s_UVScratch[1], center, spriteRatio);
            s_UVScratch[2] = RotatePoint(s_UVScratch[2], center, spriteRatio);
            s_UVScratch[3] = RotatePoint(s_UVScratch[3], center, spriteRatio);
        }

        toFill.Clear();
        for (int i = 0; i < 3; ++i)
        {
            int next = i + 1;
            for (int j = 0; j < 3; ++j) {
                // The middle cell is left out when fillCenter is off, so only the eight border
                // cells are drawn.
                if (!fillCenter && i == 1 && j == 1) continue;
                int nextJ = j + 1;
                AddQuad(toFill, new Vector2(s_VertScratch[i].x, s_VertScratch[j].y), new Vector2(s_VertScratch[next].x, s_VertScratch[nextJ].y), color, new Vector2(s_UVScratch[i].x, s_UVScratch[j].y), new Vector2(s_UVScratch[next].x, s_UVScratch[nextJ].y));
            }
        }
    }

    void GenerateTiledSprite(VertexHelper toFill) {

        Vector4 outer, inner, border;
        Vector2 spriteSize;
        if (overrideSprite != null)
        {
            outer = UnityEngine.Sprites.DataUtility.GetOuterUV(overrideSprite);
            inner = UnityEngine.Sprites.DataUtility.GetInnerUV(overrideSprite);
            border = overrideSprite.border;
            // For a rotated sprite the UV width and height are swapped so that spriteSize matches
            // the drawn orientation; without an override sprite a 100x100 size is used.
            if (!m_SpriteData.m_IsRotated) {
                spriteSize = new Vector2(m_SpriteData.m_UVWidth, m_SpriteData.m_UVHeight);
            }
            else {
                spriteSize = new Vector2(m_SpriteData.m_UVHeight, m_SpriteData.m_UVWidth);
            }
            
        }
        else {
            outer = Vector4.zero;
            inner = Vector4.zero;
            border = Vector4.zero;
            spriteSize = Vector2.one * 100;
        }
        Rect r = GetPixelAdjustedRect();
        // Tile size is the sprite content minus its borders, in rect units. The border components
        // are still in their original order here, since GetAdjustedBorders runs on the next line,
        // so a rotated sprite subtracts top and bottom from its width.
        var tileWidth = (!m_SpriteData.m_IsRotated) ? (spriteSize.x - border.x - border.z) / pixelsPerUnit : (spriteSize.x - border.w - border.y) / pixelsPerUnit;
        var tileHeight = (!m_SpriteData.m_IsRotated) ? (spriteSize.y - border.y - border.w) / pixelsPerUnit : (spriteSize.y - border.x - border.z) / pixelsPerUnit;
        border = GetAdjustedBorders(border / pixelsPerUnit, r);
        Vector2 uvMin = new Vector2(inner.x, inner.y);
        Vector2 uvMax = new Vector2(inner.z, inner.w);

        float minx = border.x, maxx = r.width - border.z, miny = border.y, maxy = r.height - border.w;
        
        if (m_SpriteData.m_IsRotated) {
            Rect imgRect = m_SpriteData.UVRect;
            Vector2 spriteRatio = new Vector2(imgRect.width / imgRect.height, imgRect.height / imgRect.width);
            
            Vector2 center = new Vector2(outer.x + (outer.z - outer.x) * 0.5f, outer.y + (outer.w - outer.y) * 0.5f);
            uvMin = RotatePoint(uvMin, center, spriteRatio);
            uvMax = RotatePoint(uvMax, center, spriteRatio);

            // The quarter turn negates the y offset into x, which reverses which corner has the
            // smaller x; swapping the x components makes uvMin.x the left edge again.
            float temp0 = uvMin.x;
            uvMin.x = uvMax.x;
            uvMax.x = temp0;
        }
        toFill.Clear();
        var uvEnd = uvMax;
        // A zero tile size would never advance the loops, so the whole span is used as a single
        // tile instead.
        if (tileWidth == 0) tileWidth = maxx - minx;
        if (tileHeight == 0) tileHeight = maxy - miny;
        if (fillCenter) {
            for (var y = miny; y < maxy; y += tileHeight) {
                var y2 = y + tileHeight;
                // A tile that overruns the area is cut off and its UV is scaled to match. With
                // 30-wide tiles over 0 to 70, the tile starting at 60 ends at 70 and uses one
                // third of the UV width.
                if (y2 > maxy) {
                    uvEnd.y = uvMin.y + (uvMax.y - uvMin.y) * (maxy - y) / (y2 - y);
                    y2 = maxy;
                }
                uvEnd.x = uvMax.x;
                for (var x = minx; x < maxx; x += tileWidth) {
                    var x2 = x + tileWidth;
                    if (x2 > maxx) {
                        uvEnd.x = uvMin.x + (uvMax.x - uvMin.x) * (maxx - x) / (x2 - x);
                        x2 = maxx;
                    }
                    AddQuad(toFill, new Vector2(x, y) + r.position, new Vector2(x2, y2) + r.position, color, uvMin, uvEnd);
                }
            }
        }
        // Edge strips are tiled along the same stops as the centre, with the outer UVs on the far
        // side. The four corner quads below are then drawn once each, without tiling.
        if (hasBorder)
        {
            uvEnd = uvMax;
            for (var y = miny; y < maxy; y += tileHeight) {
                var y2 = y + tileHeight;
                if (y2 > maxy) {
                    uvEnd.y = uvMin.y + (uvMax.y - uvMin.y) * (maxy - y) / (y2 - y);
                    y2 = maxy;
                }
                var uvV1 = new Vector2(outer.x, uvMin.y);
                var uvV2 = new Vector2(uvMin.x, uvEnd.y);
                AddQuad(toFill, new Vector2(0, y) + r.position, new Vector2(minx /*border left*/, y2) + r.position, color, uvV1, uvV2);
                uvV1 = new Vector2(uvMax.x, uvMin.y);
                uvV2 = new Vector2(outer.z, uvEnd.y);
                AddQuad(toFill, new Vector2(maxx, y) + r.position, new Vector2(r.width, y2) + r.position, color, uvV1, uvV2);
            }
            // uvEnd is reset because the row loop above may have shortened its y component, and
            // the column strips start from the full UV range.
            uvEnd = uvMax;
            for (var x = minx; x < maxx; x += tileWidth) {
                var x2 = x + tileWidth;
                if (x2 > maxx) {
                    uvEnd.x = uvMin.x + (uvMax.x - uvMin.x) * (maxx - x) / (x2 - x);
                    x2 = maxx;
                }
                var uvV1 = new Vector2(uvMin.x, outer.y);
                var uvV2 = new Vector2(uvEnd.x, uvMin.y);
                AddQuad(toFill, new Vector2(x, 0) + r.position, new Vector2(x2, miny) + r.position, color, uvV1, uvV2);
                uvV1 = new Vector2(uvMin.x, uvMax.y);
                uvV2 = new Vector2(uvEnd.x, outer.w);
                AddQuad(toFill, new Vector2(x, maxy) + r.position, new Vector2(x2, r.height) + r.position, color, uvV1, uvV2);
            }

            AddQuad(toFill, new Vector2(0, 0) + r.position, new Vector2(minx, miny) + r.position, color, new Vector2(outer.x, outer.y), new Vector2(uvMin.x, uvMin.y));
            AddQuad(toFill, new Vector2(maxx, 0) + r.position, new Vector2(r.width, miny) + r.position, color, new Vector2(uvMax.x, outer.y), new Vector2(outer.z, uvMin.y));
            AddQuad(toFill, new Vector2(0, maxy) + r.position, new Vector2(minx, r.height) + r.position, color, new Vector2(outer.x, uvMax.y), new Vector2(uvMin.x, outer.w));
            AddQuad(toFill, new Vector2(maxx, maxy) + r.position, new Vector2(r.width, r.height) + r.position, color, new Vector2(uvMax.x, uvMax.y), new Vector2(outer.z, outer.w));
        }
    }
#endregion
}
}

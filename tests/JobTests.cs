/*
 * Tests the atlas jobs end to end through the example's components. Most tests build a scene, call
 * GameAssets.Frames between setup and checks, then assert on the sprites, textures, colors,
 * selection states or log lines that result. Object.Destroy acts at once, so checks that follow a
 * destroy need no frame. xUnit builds a new JobTests for each test, so no test sees another test's
 * field state.
 */
using System;
using BelmeZa;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace AtlasMaker.Tests
{
    /// <summary>
    /// One test a job, in the order the example shows them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// One pointer event serves every pointer call in a test; the checks never read it back, so
        /// its default contents are enough.
        /// </summary>
        private readonly PointerEventData m_Event = new PointerEventData();

        [Fact]
        public void AtlasPicksItsDataByResolutionIndex()
        {
            GameAtlas vAtlas = Scene.Atlas();
            Scene.LoadedData(vAtlas);
            vAtlas.GetEntry(0).Load();
            GameAssets.Frames();

            // Resolution index 0 gives the "_sd" data and index 1 the "_hd" data; index 2 has no
            // data and returns null.
            Assert.Equal(vAtlas.name + "_sd", RuntimeBridge.Self.External.GetAtlasData(vAtlas, 0).name);
            Assert.Equal(vAtlas.name + "_hd", RuntimeBridge.Self.External.GetAtlasData(vAtlas, 1).name);
            Assert.Null(RuntimeBridge.Self.External.GetAtlasData(vAtlas, 2));
        }

        [Fact]
        public void SpriteDataFoundByName()
        {
            AtlasData vAtlasData = GameAssets.CreateAtlasData("names", 1);

            // The "padded" entry's UV rect is x 4, y 0, size 2 by 2; an unknown name returns null
            // rather than throwing.
            Assert.Equal(new Rect(4, 0, 2, 2), vAtlasData.FindSpriteData("padded").UVRect);
            Assert.Null(vAtlasData.FindSpriteData("missing"));
        }

        [Fact]
        public void ImagesShareTheAtlasUntilBothAreDestroyed()
        {
            GameAtlas vAtlas = Scene.Atlas();
            GameImage vFirst = Scene.Image(vAtlas, "plain");
            GameImage vSecond = Scene.Image(vAtlas, "plain");
            GameAssets.Frames();
            // Entry 1 is the one the images load; its target's texture is the one each image
            // sprite must use.
            RData vEntry = vAtlas.GetEntry(1);
            Texture2D vTexture = (Texture2D) ((AtlasData) vEntry.target).m_Texture.target;

            Assert.Same(vTexture, vFirst.sprite.texture);
            Assert.Same(vFirst.sprite, vSecond.sprite);
            // Destroying the first image leaves the entry loaded because the second still holds
            // it; only the second destroy empties the target.
            Object.Destroy(vFirst.gameObject);
            Assert.NotNull(vEntry.target);
            Object.Destroy(vSecond.gameObject);
            Assert.Null(vEntry.target);
        }

        [Fact]
        public void SpritesAreCutFromTheTexture()
        {
            GameAtlas vAtlas = Scene.Atlas();
            GameImage vPadded = Scene.Image(vAtlas, "padded");
            GameImage vBordered = Scene.Image(vAtlas, "bordered");
            vBordered.FlipHorizontal = true;
            GameImage vRotated = Scene.Image(vAtlas, "rotated");
            GameAssets.Frames();

            // The padded sprite spans the full 8 by 8 rect, with transparent padding at pixel (1,
            // 1) and green content from (2, 2).
            Assert.Equal(new Rect(0, 0, 8, 8), vPadded.sprite.rect);
            Assert.Equal(new Color32(0, 0, 0, 0), (Color32) vPadded.sprite.texture.GetPixel(1, 1));
            Assert.Equal(new Color32(0, 255, 0, 255), (Color32) vPadded.sprite.texture.GetPixel(2, 2));
            // Borders read left, bottom, right, top. The horizontal flip swaps left and right, so
            // the unflipped (2, 2, 4, 4) becomes (4, 2, 2, 4).
            Assert.Equal(new Vector4(4, 2, 2, 4), vBordered.sprite.border);
            Assert.Equal(new Vector4(0, 0, 0, 2), vRotated.sprite.border);
        }

        [Fact]
        public void PersistentAtlasStaysLoadedWithoutImages()
        {
            GameAtlas vAtlas = Scene.Atlas();
            GameImage vImage = Scene.Image(vAtlas, "plain");
            GameAssets.Frames();

            // Marking the atlas persistent before its only image is destroyed keeps entry 1 loaded
            // with no users.
            AtlasMakerCacheManager.CachePersistency.SetPersistent(vAtlas);
            Object.Destroy(vImage.gameObject);

            Assert.NotNull(vAtlas.GetEntry(1).target);
        }

        [Fact]
        public void ImageShowsChangesFlipsAndClearsItsSprite()
        {
            GameImage vImage = Scene.Image(Scene.Atlas(), "plain");
            GameAssets.Frames();
            Assert.Equal("plain (from Atlas)", vImage.sprite.name);

            vImage.SpriteName = "bordered";
            GameAssets.Frames();
            Assert.Equal(new Vector4(2, 2, 4, 4), vImage.sprite.border);
            vImage.FlipVertical = true;
            GameAssets.Frames();
            // The vertical flip swaps bottom and top: (2, 2, 4, 4) becomes (2, 4, 4, 2).
            Assert.Equal(new Vector4(2, 4, 4, 2), vImage.sprite.border);

            // An unknown name clears the sprite at once, without a frame, and SpriteName then
            // reads back null.
            vImage.SpriteName = "unknown";
            Assert.Null(vImage.sprite);
            Assert.Null(vImage.SpriteName);

            vImage.SpriteName = "rotated";
            GameAssets.Frames();
            vImage.SetNativeSize();
            GameAssets.Frames();
            // SetNativeSize gives the rotated sprite a size of 2 by 4. With the default centre
            // pivot, the rect starts at (-0.5 × 2, -0.5 × 4), which gives the first vertex's (-1,
            // -2).
            Assert.Equal(new Vector2(2, 4), vImage.rectTransform.sizeDelta);
            Assert.Equal(new Vector3(-1, -2), vImage.canvasVertices[0].position);
            Assert.Equal(new Vector2(0.25f, 0.75f), vImage.canvasVertices[0].uv0);
        }

        [Fact]
        public void ButtonTintsAndSwapsSpritesPerState()
        {
            GameButton vButton = GameAssets.Spawn<GameButton>("button", aButton =>
            {
                aButton.targetGraphic = aButton.gameObject.AddComponent<Image>();
                aButton.m_Atlas = Scene.Atlas();
                aButton.m_HighlightSpriteName = "padded";
                aButton.m_PressedSpriteName = "bordered";
                aButton.transition = UGUITransitionState.Both;
            });
            GameAssets.Frames();
            // No disabled sprite name is set, so the disabled state later shows no override
            // sprite.
            Assert.Null(vButton.spriteState.disabledSprite);

            vButton.OnPointerEnter(m_Event);
            Assert.Equal("padded (from Atlas)", vButton.image.overrideSprite.name);
            Assert.Equal(ColorBlock.defaultColorBlock.highlightedColor, vButton.image.canvasColor);
            vButton.OnPointerDown(m_Event);
            Assert.Equal("bordered (from Atlas)", vButton.image.overrideSprite.name);
            // The selection state is exposed as an int, so the enum is cast for the comparison.
            Assert.Equal((int) UGUISelectionState.Pressed, vButton.CurrentSelectionState);
            // Turning interactable off switches to Disabled straight away, clearing the override
            // sprite and tinting with the default disabled color.
            vButton.interactable = false;
            Assert.Equal((int) UGUISelectionState.Disabled, vButton.CurrentSelectionState);
            Assert.Null(vButton.image.overrideSprite);
            Assert.Equal(ColorBlock.defaultColorBlock.disabledColor, vButton.image.canvasColor);
        }

        [Fact]
        public void ToggleSwapsSpritesPerState()
        {
            GameToggle vToggle = GameAssets.Spawn<GameToggle>("toggle", aToggle =>
            {
                aToggle.targetGraphic = aToggle.gameObject.AddComponent<Image>();
                aToggle.m_Atlas = Scene.Atlas();
                aToggle.m_HighlightSpriteName = "padded";
                aToggle.m_DisabledSpriteName = "rotated";
                aToggle.transition = UGUITransitionState.SpriteSwap;
            });
            GameAssets.Frames();

            vToggle.OnPointerEnter(m_Event);
            Assert.Equal("padded (from Atlas)", vToggle.image.overrideSprite.name);
            vToggle.interactable = false;
            Assert.Equal((int) UGUISelectionState.Disabled, vToggle.CurrentSelectionState);
            // The toggle's disabled state uses its own disabled sprite name.
            Assert.Equal("rotated (from Atlas)", vToggle.image.overrideSprite.name);
        }

        [Fact]
        public void SpriteRendererShowsPlaceholderThenSpriteAtItsAlignment()
        {
            GameSpriteRenderer vRenderer = GameAssets.Spawn<GameSpriteRenderer>("renderer", aRenderer =>
            {
                aRenderer.m_Atlas = Scene.Atlas();
                aRenderer.m_SpriteName = "plain";
                aRenderer.m_Alignment = SpriteAlignment.RightCenter;
            });
            SpriteRenderer vSpriteRenderer = vRenderer.GetComponent<SpriteRenderer>();
            // Before any frame step the renderer already holds a placeholder sprite; the atlas
            // sprite replaces it only after the frames.
            Assert.Equal("InvisibleSprite (iGloo)", vSpriteRenderer.sprite.name);

            GameAssets.Frames();
            Assert.Equal("plain (from Atlas)", vSpriteRenderer.sprite.name);
            // With RightCenter alignment, the pivot in pixels sits at the right edge and the
            // vertical middle, so (8, 4).
            Assert.Equal(new Vector2(8, 4), vSpriteRenderer.sprite.pivot);
        }

        [Fact]
        public void ColorLinkFollowsTheButtonsStates()
        {
            // A color multiplier of 1 passes each state color through unchanged, so the label must
            // match the block exactly.
            ColorBlock vColors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(1, 1, 0), pressedColor = new Color(1, 0, 0), disabledColor = Color.black, colorMultiplier = 1 };
            GameButton vButton = GameAssets.Spawn<GameButton>("button", aButton => aButton.colors = vColors);
            GameColorLink vLink = GameAssets.Spawn<GameColorLink>("label", aLink =>
            {
                aLink.gameObject.AddComponent<Image>();
                aLink.m_Link = vButton.gameObject;
                aLink.m_UseLinkColors = true;
            });
            // The label color is read fresh at each check. No frames are stepped, so the link must
            // follow the button's state in the same call.
            Func<Color> vLabelColor = () => vLink.GetComponent<Graphic>().color;

            Assert.Equal(vColors.normalColor, vLabelColor());
            vButton.OnPointerEnter(m_Event);
            Assert.Equal(vColors.highlightedColor, vLabelColor());
            vButton.OnPointerDown(m_Event);
            Assert.Equal(vColors.pressedColor, vLabelColor());
            vButton.interactable = false;
            Assert.Equal(vColors.disabledColor, vLabelColor());
        }

        [Fact]
        public void LibraryLogsThroughTheBridgeLogger()
        {
            GameAtlas vAtlas = Scene.Atlas();
            RuntimeBridge.Self.External.GetAtlasData(vAtlas, 7);

            // Requesting index 7, which has no data, logs a warning whose exact text names the
            // atlas and the index; the test finds it among the captured logger lines.
            Assert.Contains("warning [BelmeZa.AtlasMaker.Bridge.External] Error retrieving the atlas data for atlas: " + vAtlas.name + ", enum index: 7", Scene.s_Logger.m_Lines);
        }
    }
}

/*
 * Exercises the atlas library through the example's game types: atlas entry lookup, the counted
 * texture and sprite cache, the sprite-building and UV helpers, the sprite data controller,
 * persistency marks and the color link. Tests that load assets call GameAssets.Frames after each
 * load so frames advance before loaded state is asserted. Each test takes a fresh atlas from
 * Scene, but the cache state is shared across tests, so a test that changes a global such as
 * Application.isPlaying sets it back in a finally block.
 */
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.CommonInterface.RData;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace AtlasMaker.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Atlas_RebuildPairsByIndexAndKeepsTheFirstOfARepeatedResolution()
        {
            // Built by hand, so the two lists can be given lengths that do not match.
            GameAtlas vAtlas = ScriptableObject.CreateInstance<GameAtlas>();
            RData vFirst = new RData();
            // Resolutions pair with datas by position: HD takes vFirst, the repeated HD takes the
            // second entry, and SD at position 2 has no data.
            vAtlas.m_Resolutions.AddRange(new[] { GameResolution.HD, GameResolution.HD, GameResolution.SD });
            vAtlas.m_AtlasDatas.AddRange(new[] { vFirst, new RData() });

            // Slot 1 is HD; the first pairing wins, so the later HD entry is ignored.
            Assert.Same(vFirst, vAtlas.GetEntry(1));
            Assert.Null(vAtlas.GetEntry(0));
            // A slot past every pairing yields null rather than throwing.
            Assert.Null(vAtlas.GetEntry(5));
        }

        [Fact]
        public void Cache_SharesOneCountedHandlePerAtlasEntryAndUnloadsAtTheLastRelease()
        {
            // Slot 1 is the HD entry of a fresh atlas, so no other test holds a handle on it.
            RData vEntry = Scene.Atlas().GetEntry(1);
            ITextureCacheHandle vHandle = AtlasMakerCache.LoadAtlas(vEntry);
            // A second load of the same entry returns the same handle, which now counts two users.
            Assert.Same(vHandle, AtlasMakerCache.LoadAtlas(vEntry));
            GameAssets.Frames();
            Assert.True(vHandle.IsLoaded);

            // One release leaves one user, so the texture stays loaded.
            vHandle.Release();
            Assert.True(vHandle.IsLoaded);
            vHandle.Release();
            // The last release unloads, leaving the handle in the Null state and clearing the
            // entry's target.
            Assert.Equal(AtlasMakerCacheState.Null, vHandle.State);
            Assert.Null(vEntry.target);
            // An entry with nothing to load gets the null handle.
            Assert.True(AtlasMakerCache.LoadAtlas(new RData()).IsNullHandle());
        }

        [Fact]
        public void Cache_ClearCacheReleasesAndForgetsItsHandles()
        {
            RData vEntry = Scene.Atlas().GetEntry(1);
            ITextureCacheHandle vHandle = AtlasMakerCache.LoadAtlas(vEntry);
            GameAssets.Frames();

            // Clearing releases every handle, even one with users left.
            AtlasMakerCache.ClearCache();

            Assert.Null(vEntry.target);
            // The cache no longer knows the old handle, so loading again creates a new one.
            Assert.NotSame(vHandle, AtlasMakerCache.LoadAtlas(vEntry));
        }

        [Fact]
        public void Cache_SpriteVariationsByBorderFlipAndPivot()
        {
            // The second argument is passed as 1, the same number Scene uses for the HD slot.
            AtlasData vAtlasData = GameAssets.CreateAtlasData("variations", 1);
            Texture2D vTexture = new Texture2D(16, 8);
            SpriteData vPlain = vAtlasData.FindSpriteData("plain");
            SpriteData vBordered = vAtlasData.FindSpriteData("bordered");

            // For the plain sprite, both flip flags still return the default handle, so flipping
            // alone does not split its cache key.
            Assert.Same(AtlasMakerCache.LoadSprite(vPlain, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT), AtlasMakerCache.LoadSprite(vPlain, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, true, true));
            IAtlasMakerCacheHandle<Sprite> vFlipped = AtlasMakerCache.LoadSprite(vBordered, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, true);
            // For the bordered sprite, a flip gives a handle separate from the unflipped one, and
            // repeating the same flip reuses it.
            Assert.NotSame(AtlasMakerCache.LoadSprite(vBordered, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT), vFlipped);
            Assert.Same(vFlipped, AtlasMakerCache.LoadSprite(vBordered, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, true));
            IAtlasMakerCacheHandle<Sprite> vTop = AtlasMakerCache.LoadSprite(vPlain, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, new Vector2(0.5f, 1f));
            // A different pivot gives a separate handle, while the same pivot again reuses the
            // first.
            Assert.NotSame(AtlasMakerCache.LoadSprite(vPlain, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, Vector2.zero), vTop);
            Assert.Same(vTop, AtlasMakerCache.LoadSprite(vPlain, vTexture, AtlasData.DEFAULT_PIXEL_PER_UNIT, new Vector2(0.5f, 1f)));
        }

        [Fact]
        public void Utils_PaddingCopiesPixelsAtItsOffsetAndFlipsSwapBorders()
        {
            Texture2D vAtlasTexture = new Texture2D(4, 4);
            Color32[] vPixels = vAtlasTexture.GetPixels32();
            // Pixels are stored row by row from the bottom, so index 1 * 4 + 1 is x 1, y 1 and the
            // next index is x 2, y 1.
            vPixels[1 * 4 + 1] = new Color32(10, 0, 0, 255);
            vPixels[1 * 4 + 2] = new Color32(20, 0, 0, 255);
            vAtlasTexture.SetPixels32(vPixels);
            // A 2 by 1 region at (1, 1), padded 2 on the left and 1 above and below.
            SpriteData vPadded = new SpriteData { m_UVPosX = 1, m_UVPosY = 1, m_UVWidth = 2, m_UVHeight = 1, m_PaddingLeft = 2, m_PaddingTop = 1, m_PaddingBottom = 1 };

            Texture2D vTexture = ImageIglooUtils.CreateSprite(vPadded, vAtlasTexture, 100).texture;
            // Width is 2 + 2 = 4 and height is 1 + 1 + 1 = 3.
            Assert.Equal(4, vTexture.width);
            Assert.Equal(3, vTexture.height);
            // Left padding 2 and bottom padding 1 move atlas pixel (1, 1) to (2, 1), and (2, 1) to
            // (3, 1).
            Assert.Equal(new Color32(10, 0, 0, 255), (Color32) vTexture.GetPixel(2, 1));
            Assert.Equal(new Color32(20, 0, 0, 255), (Color32) vTexture.GetPixel(3, 1));
            // (1, 1) lies in the left padding and (2, 2) in the top padding row, so both stay
            // transparent.
            Assert.Equal(new Color32(0, 0, 0, 0), (Color32) vTexture.GetPixel(1, 1));
            Assert.Equal(new Color32(0, 0, 0, 0), (Color32) vTexture.GetPixel(2, 2));

            SpriteData vBordered = new SpriteData { m_UVWidth = 4, m_UVHeight = 4, m_BorderLeft = 1, m_BorderTop = 2, m_IsRotated = true };
            // Sprite borders are left, bottom, right, top; with rotation and both flips, the input
            // left 1 and top 2 come out as left 2 and bottom 1.
            Assert.Equal(new Vector4(2, 1, 0, 0), ImageIglooUtils.CreateSprite(vBordered, vAtlasTexture, 100, true, true).border);
        }

        [Fact]
        public void Utils_ModifyVertexBufferMirrorsAndRotatesUVs()
        {
            // The 16 by 8 texture has different width and height, so the two UV results below
            // differ.
            Texture2D vTexture = new Texture2D(16, 8);
            SpriteData vSpriteData = new SpriteData { m_UVWidth = 4, m_UVHeight = 4 };
            UIVertex vVertex = UIVertex.simpleVert;
            vVertex.uv0 = new Vector2(0f, 0f);
            List<UIVertex> vVertices = new List<UIVertex> { vVertex };

            // Mirroring horizontally moves u 0 across the sprite's 4 pixels of a 16 pixel texture,
            // giving 4 / 16 = 0.25.
            ImageIglooUtils.ModifyVertexBuffer(vVertices, vSpriteData, vTexture, true, false);
            Assert.Equal(new Vector2(0.25f, 0f), vVertices[0].uv0);

            vSpriteData.m_IsRotated = true;
            // The original vertex is put back so the rotated case starts again from (0, 0).
            vVertices[0] = vVertex;
            ImageIglooUtils.ModifyVertexBuffer(vVertices, vSpriteData, vTexture, false, false);
            // For a rotated sprite with no flip, the expected v is 4 / 8 = 0.5, the sprite's
            // height over the texture's.
            Assert.Equal(new Vector2(0f, 0.5f), vVertices[0].uv0);
        }

        [Fact]
        public void Controller_NewLoadsReleaseWhatTheyReplaceAndSupersededOnesCallNobodyBack()
        {
            List<string> vShown = new List<string>();
            SpriteDataController vController = new SpriteDataController(() => { }, aSprite => vShown.Add(aSprite.name));
            GameAtlas vAtlas = Scene.Atlas();
            Assert.True(vController.LoadTexture(vAtlas));
            GameAssets.Frames();

            // The second load is made before any frame runs, so it supersedes the first.
            vController.LoadSprite(vController.AtlasData.FindSpriteData("plain"), vController.Texture, 100, false, false);
            vController.LoadSprite(vController.AtlasData.FindSpriteData("bordered"), vController.Texture, 100, false, false);
            GameAssets.Frames();

            // Only the second load calls back; the first, superseded load reports nothing.
            Assert.Equal(new[] { "bordered (from Atlas)" }, vShown);
            vController.LoadTexture(Scene.Atlas());
            // Loading another atlas releases the previous texture handle, and as the only user its
            // release clears the entry.
            Assert.Null(vAtlas.GetEntry(1).target);
        }

        [Fact]
        public void Controller_LoadTextureFailsWithoutDataAtTheBestResolution()
        {
            GameAtlas vAtlas = ScriptableObject.CreateInstance<GameAtlas>();
            vAtlas.m_Resolutions.Add(GameResolution.SD);
            // The only data here is the scene atlas's slot 0 entry, placed under SD, so no data
            // sits at the best resolution and loading fails.
            vAtlas.m_AtlasDatas.Add(Scene.Atlas().GetEntry(0));

            Assert.False(new SpriteDataController(() => { }, (Sprite aSprite) => { }).LoadTexture(vAtlas));
        }

        [Fact]
        public void Controller_WithoutCachingLoadsAtOnceWithNoHandles()
        {
            GameAtlas vAtlas = Scene.Atlas();
            AtlasData vAtlasData = Scene.LoadedData(vAtlas);
            Sprite vSprite = null;
            SpriteDataController vController = new SpriteDataController(() => { }, aSprite => vSprite = aSprite);
            // Outside play mode the controller loads at once, without cache handles or frames.
            UnityEngine.Application.isPlaying = false;
            try
            {
                Assert.True(vController.LoadTexture(vAtlas));
                vController.LoadSprite(vAtlasData.FindSpriteData("plain"), vController.Texture, 100, false, false);
            }
            finally
            {
                // Restored in finally because the cache state and this global are shared with the
                // other tests.
                UnityEngine.Application.isPlaying = true;
            }

            // The atlas data is the one Scene.LoadedData loaded, not a copy.
            Assert.Same(vAtlasData, vController.AtlasData);
            Assert.Equal("plain (from Atlas)", vSprite.name);
            vController.Release();
            // No handle was taken, so releasing the controller leaves the entry loaded.
            Assert.NotNull(vAtlas.GetEntry(1).target);
        }

        [Fact]
        public void Persistency_AMarkSetTwiceNeedsTwoRemovals()
        {
            CachePersistencyController vController = new CachePersistencyController();
            vController.SetPersistent("atlas", "sprite");
            // Setting the same mark twice counts it twice.
            vController.SetPersistent("atlas", "sprite");

            vController.RemovePersistency("atlas", "sprite");
            // One removal still leaves a count, so the mark stays.
            Assert.True(vController.IsPersistent("atlas", "sprite"));
            vController.RemovePersistency("atlas", "sprite");
            Assert.False(vController.IsPersistent("atlas", "sprite"));
        }

        [Fact]
        public void ColorLink_UsesItsOwnColorsAndTurnsOffWithoutASelectable()
        {
            // The button's own highlighted color is set to black so that a link copying it would
            // be caught.
            GameButton vButton = GameAssets.Spawn<GameButton>("button", aButton => aButton.colors = new ColorBlock { highlightedColor = Color.black });
            GameColorLink vLink = GameAssets.Spawn<GameColorLink>("label", aLink =>
            {
                // The Image supplies the Graphic whose color the link sets.
                aLink.gameObject.AddComponent<Image>();
                aLink.m_Link = vButton.gameObject;
            });
            vButton.OnPointerEnter(new PointerEventData());
            // The link shows the default highlighted color, not the button's black, so it uses its
            // own color block.
            Assert.Equal(ColorBlock.defaultColorBlock.highlightedColor, vLink.GetComponent<Graphic>().color);

            // A linked object with no Selectable on it turns the link off, just as having no link
            // at all does.
            GameColorLink vUnlinked = GameAssets.Spawn<GameColorLink>("label", aLink => aLink.m_Link = new GameObject("no selectable"));
            GameColorLink vNoLink = GameAssets.Spawn<GameColorLink>("label", aLink => { });
            Assert.False(vUnlinked.enabled);
            Assert.False(vNoLink.enabled);
        }
    }
}

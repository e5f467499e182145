/*
 * Runs the library's jobs one after another against a single atlas with SD and HD data. StartScene
 * first sets up the logger, the resolutions and the cache manager. Each section then spawns
 * components, steps frames with GameAssets.Frames so loads can finish, and prints what the library
 * produced. Sections share vAtlas, vAtlasData and vEntry, so their order matters: the colour link
 * reuses the button that Point left not interactable. The lines the logger collected are printed
 * last.
 */
using System;
using BelmeZa;
using BelmeZa.AtlasMaker.Bridge;
using BelmeZa.CommonInterface.RData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Plays Unity's part on the stand-in engine: makes the assets and game objects, steps frames and prints what
    /// each job of the library gave.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ListLogger vLogger = new ListLogger();
            GameAssets.StartScene(vLogger);
            GameAtlas vAtlas = GameAssets.CreateAtlas("ui");

            // The atlas data that the atlas picks for each resolution index.
            foreach (RData vData in vAtlas.AllAtlasRData)
            {
                // Every atlas data reference is loaded before the frames step, so the index
                // lookups below can print names.
                vData.Load();
            }

            GameAssets.Frames();
            // Index 0 is SD and 1 is HD; CreateAtlas adds only two data entries, so index 2 shows
            // what the lookup gives past them.
            for (int i = 0; i < 3; i++)
            {
                Console.WriteLine("atlas index {0}: {1}", i, Name(RuntimeBridge.Self.External.GetAtlasData(vAtlas, i)));
            }

            // StartScene set the screen to 1920x1080, while the main reference is the 960x540 SD
            // one.
            Console.WriteLine("atlas screen {0}x{1}: best index {2}, ratio {3}", Screen.width, Screen.height, ResolutionManager.BestResolutionIndex, ResolutionManager.CurrentResolutionRefRatio);

            // Sprites by name.
            AtlasData vAtlasData = RuntimeBridge.Self.External.GetAtlasData(vAtlas, ResolutionManager.BestResolutionIndex);
            // With SD data (scale 1) the padded rect is (4, 0, 2, 2) with 1 pixel of padding per
            // side, so TotalWidth is 1 + 2 + 1 = 4; with HD data every number doubles, giving 8.
            SpriteData vPaddedData = vAtlasData.FindSpriteData("padded");
            Console.WriteLine("sprite data 'padded': rect {0}, {1}x{2} with its padding; 'missing': {3}", vPaddedData.UVRect, vPaddedData.TotalWidth, vPaddedData.TotalHeight, vAtlasData.FindSpriteData("missing") == null ? "none" : "found");

            // Two images share the loaded atlas; it unloads when both are gone.
            GameImage vFirst = SpawnImage("image A", vAtlas, "plain");
            // Both images ask for the same sprite on the same atlas, so the next print can compare
            // their textures and sprites.
            GameImage vSecond = SpawnImage("image B", vAtlas, "plain");
            GameAssets.Frames();
            // vEntry is the reference for the best resolution; a non-null target means the atlas
            // asset is loaded.
            RData vEntry = vAtlas.GetEntry(ResolutionManager.BestResolutionIndex);
            Console.WriteLine("shared cache texture {0}, same texture: {1}, same sprite: {2}, atlas loaded: {3}", vFirst.sprite.texture.name, vFirst.sprite.texture == vSecond.sprite.texture, vFirst.sprite == vSecond.sprite, vEntry.target != null);
            // The second image still uses the atlas, so the next print checks that the atlas stays
            // loaded.
            Object.Destroy(vFirst.gameObject);
            Console.WriteLine("shared cache one image destroyed: atlas loaded: {0}", vEntry.target != null);
            Object.Destroy(vSecond.gameObject);
            Console.WriteLine("shared cache both destroyed: atlas loaded: {0}, texture loaded: {1}", vEntry.target != null, vAtlasData.m_Texture.target != null);

            // Sprites cut from the texture.
            GameImage vPadded = SpawnImage("padded", vAtlas, "padded");
            GameImage vBordered = SpawnImage("bordered", vAtlas, "bordered");
            // Set after Spawn has run Awake and OnEnable; the frames below give the flipped sprite
            // time to load.
            vBordered.FlipHorizontal = true;
            GameImage vRotated = SpawnImage("rotated", vAtlas, "rotated");
            GameAssets.Frames();
            Texture2D vPaddedTexture = vPadded.sprite.texture;
            // The padded sprite's pixels are green in the atlas texture, so the printed corner and
            // inside pixels show what its own texture holds.
            Console.WriteLine("sprite padded: {0}x{1} texture of its own: {2}, corner {3}, inside {4}", vPaddedTexture.width, vPaddedTexture.height, vPaddedTexture != vAtlasData.m_Texture.target, (Color32) vPaddedTexture.GetPixel(0, 0), (Color32) vPaddedTexture.GetPixel(3, 3));
            // The bordered data's Border is (1, 1, 2, 2) as left, bottom, right, top at SD and
            // doubled at HD, so any change made by the flip shows against it.
            Console.WriteLine("sprite bordered flipped: border {0} of {1}", vBordered.sprite.border, vAtlasData.FindSpriteData("bordered").Border);
            // The rotated data is 4x2 at SD, stored turned a quarter, with only a left border of
            // one scale unit.
            Console.WriteLine("sprite rotated: rect {0}, border {1} of {2}", vRotated.sprite.rect, vRotated.sprite.border, vAtlasData.FindSpriteData("rotated").Border);
            Object.Destroy(vPadded.gameObject);
            Object.Destroy(vBordered.gameObject);
            Object.Destroy(vRotated.gameObject);

            // A persistent atlas stays loaded without users.
            GameImage vKept = SpawnImage("kept", vAtlas, "plain");
            GameAssets.Frames();
            // Called after the frames, while the kept image still uses the loaded atlas; then that
            // last user is destroyed.
            AtlasMakerCacheManager.CachePersistency.SetPersistent(vAtlas);
            Object.Destroy(vKept.gameObject);
            Console.WriteLine("cache persistent: {0}, last image destroyed: atlas loaded: {1}", AtlasMakerCacheManager.CachePersistency.IsPersistent(vAtlas), vEntry.target != null);

            // One image through its changes.
            GameImage vImage = SpawnImage("image", vAtlas, "plain");
            GameAssets.Frames();
            Console.WriteLine("image shows {0}", Name(vImage.sprite));
            // Changing the name after spawn needs frames before the new sprite can be read.
            vImage.SpriteName = "bordered";
            GameAssets.Frames();
            Console.WriteLine("image changed to {0}, border {1}", Name(vImage.sprite), vImage.sprite.border);
            vImage.Flip(true, true);
            GameAssets.Frames();
            Console.WriteLine("image flipped both ways: border {0}", vImage.sprite.border);
            // No frames follow, and a null SpriteName prints as "none".
            vImage.SpriteName = "unknown";
            Console.WriteLine("image unknown name: sprite {0}, name {1}", Name(vImage.sprite), vImage.SpriteName ?? "none");
            vImage.SpriteName = "rotated";
            GameAssets.Frames();
            // Called once the rotated sprite has had frames to load; more frames pass before
            // sizeDelta is read.
            vImage.SetNativeSize();
            GameAssets.Frames();
            Console.WriteLine("image rotated {0}, native size {1}", Name(vImage.sprite), vImage.rectTransform.sizeDelta);
            foreach (UIVertex vVertex in vImage.canvasVertices)
            {
                Console.WriteLine("image vertex {0} uv {1}", vVertex.position, vVertex.uv0);
            }

            // A button's state sprites, tint and sprite per pointer event.
            GameButton vButton = GameAssets.Spawn<GameButton>("button", aButton =>
            {
                // Point reads the tint and sprite through vButton.image, which is this Image set
                // as the target graphic.
                aButton.targetGraphic = aButton.gameObject.AddComponent<Image>();
                aButton.m_Atlas = vAtlas;
                aButton.m_HighlightSpriteName = "padded";
                aButton.m_PressedSpriteName = "bordered";
                aButton.m_DisabledSpriteName = "rotated";
                // Both tints and swaps sprites; the ColorBlock makes highlighted yellow, pressed
                // red and disabled half grey at half alpha.
                aButton.transition = UGUITransitionState.Both;
                aButton.colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(1f, 1f, 0f), pressedColor = new Color(1f, 0f, 0f), disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f), colorMultiplier = 1f };
            });
            GameAssets.Frames();
            Console.WriteLine("button state sprites: {0}, {1}, {2}", Name(vButton.spriteState.highlightedSprite), Name(vButton.spriteState.pressedSprite), Name(vButton.spriteState.disabledSprite));
            // Point leaves the button not interactable.
            Point("button", vButton, () => string.Format("sprite {0}, tint {1}", Name(vButton.image.overrideSprite), vButton.image.canvasColor));

            // The same for a toggle, swapping sprites.
            GameToggle vToggle = GameAssets.Spawn<GameToggle>("toggle", aToggle =>
            {
                aToggle.targetGraphic = aToggle.gameObject.AddComponent<Image>();
                aToggle.m_Atlas = vAtlas;
                aToggle.m_HighlightSpriteName = "padded";
                aToggle.m_PressedSpriteName = "bordered";
                aToggle.m_DisabledSpriteName = "rotated";
                // SpriteSwap only, so no ColorBlock is set for the toggle.
                aToggle.transition = UGUITransitionState.SpriteSwap;
            });
            GameAssets.Frames();
            Point("toggle", vToggle, () => string.Format("sprite {0}", Name(vToggle.image.overrideSprite)));

            // A sprite renderer shows a placeholder until its sprite loads.
            GameSpriteRenderer vRenderer = GameAssets.Spawn<GameSpriteRenderer>("renderer", aRenderer =>
            {
                aRenderer.m_Atlas = vAtlas;
                aRenderer.m_SpriteName = "plain";
                aRenderer.m_Alignment = SpriteAlignment.TopLeft;
            });
            // Read before any frame, so this shows what the renderer displays while its sprite is
            // still loading.
            Console.WriteLine("sprite renderer placeholder: {0}", Name(vRenderer.GetComponent<SpriteRenderer>().sprite));
            GameAssets.Frames();
            Sprite vRendererSprite = vRenderer.GetComponent<SpriteRenderer>().sprite;
            // m_Pivot is printed next to sprite.pivot, which Unity gives in pixels, for the
            // TopLeft alignment.
            Console.WriteLine("sprite renderer loaded: {0}, alignment {1}, pivot {2}, in pixels {3}", Name(vRendererSprite), vRenderer.m_Alignment, vRenderer.m_Pivot, vRendererSprite.pivot);

            // A colour link follows the button's states.
            vButton.interactable = true;
            GameColorLink vLink = GameAssets.Spawn<GameColorLink>("label", aLink =>
            {
                aLink.gameObject.AddComponent<Image>();
                // The link follows the button's game object and takes its colours from that
                // selectable.
                aLink.m_Link = vButton.gameObject;
                aLink.m_UseLinkColors = true;
            });
            Point("colour link", vButton, () => string.Format("label colour {0}", vLink.GetComponent<Graphic>().color));

            // The library's tagged log lines reach the logger given to the RuntimeBridge.
            GameColorLink vOrphan = GameAssets.Spawn<GameColorLink>("orphan label", aLink => aLink.gameObject.AddComponent<Image>());
            // This label has no link set, so the print shows whether it stays enabled; the log
            // lines after it show what was reported.
            Console.WriteLine("log link without a selectable enabled: {0}", vOrphan.enabled);
            foreach (string vLine in vLogger.m_Lines)
            {
                Console.WriteLine("log {0}", vLine);
            }
        }

        /// <summary>
        /// The fields are filled inside Spawn's setup, before activation, so Awake and OnEnable
        /// already see the atlas and sprite name.
        /// </summary>
        private static GameImage SpawnImage(string aName, GameAtlas aAtlas, string aSpriteName)
        {
            return GameAssets.Spawn<GameImage>(aName, aImage =>
            {
                aImage.m_Atlas = aAtlas;
                aImage.m_SpriteName = aSpriteName;
            });
        }

        /// <summary>
        /// Moves the pointer over the selectable, presses, releases and leaves, then makes it not interactable,
        /// printing after each step.
        /// </summary>
        private static void Point(string aJob, Selectable aSelectable, Func<string> aDescribe)
        {
            // One event object is reused for every pointer call below.
            PointerEventData vEvent = new PointerEventData();
            Console.WriteLine("{0} normal: {1}", aJob, aDescribe());
            aSelectable.OnPointerEnter(vEvent);
            Console.WriteLine("{0} pointer enter: {1}", aJob, aDescribe());
            aSelectable.OnPointerDown(vEvent);
            Console.WriteLine("{0} pointer down: {1}", aJob, aDescribe());
            aSelectable.OnPointerUp(vEvent);
            Console.WriteLine("{0} pointer up: {1}", aJob, aDescribe());
            aSelectable.OnPointerExit(vEvent);
            Console.WriteLine("{0} pointer exit: {1}", aJob, aDescribe());
            // Left not interactable on return, so callers must turn it back on before using it
            // again.
            aSelectable.interactable = false;
            Console.WriteLine("{0} not interactable: {1}", aJob, aDescribe());
        }

        private static string Name(Object aObject)
        {
            // Unity's overloaded equality also treats destroyed objects as null, so they print
            // "none" too.
            return aObject == null ? "none" : aObject.name;
        }
    }
}

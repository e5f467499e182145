/*
 * Binds the library's generic atlas, image, button, toggle and sprite renderer bases to the game's
 * resolution enum and atlas type, so the scene has concrete components. Each component keeps its
 * atlas in a public field that its Atlas property reads and writes. The button and toggle also
 * return a list of child image overrides.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The game's screen resolutions, in the order of ResolutionManager.References.
    /// </summary>
    public enum GameResolution
    {
        /// <summary>
        /// SD has index 0, matching the first reference that StartScene adds (960x540), and HD has
        /// index 1 (1920x1080).
        /// </summary>
        SD,
        HD
    }

    public class GameAtlas : AbstractAtlasIgloo<GameResolution>
    {
    }

    public class GameImage : AbstractImageIgloo<GameAtlas>
    {
        /// <summary>
        /// Public so setup code can assign the atlas before the game object is turned on; the
        /// protected setter writes this same field.
        /// </summary>
        public GameAtlas m_Atlas;

        public override GameAtlas Atlas
        {
            get { return m_Atlas; }
            protected set { m_Atlas = value; }
        }
    }

    public class GameButton : AbstractButtonIgloo<GameAtlas>
    {
        public GameAtlas m_Atlas;
        /// <summary>
        /// Starts empty; ChildrenImages returns this same list, not a copy.
        /// </summary>
        public List<IImageOverride> m_ChildrenImages = new List<IImageOverride>();

        public override GameAtlas Atlas
        {
            get { return m_Atlas; }
            protected set { m_Atlas = value; }
        }

        public override List<IImageOverride> ChildrenImages
        {
            get { return m_ChildrenImages; }
        }
    }

    public class GameToggle : AbstractToggleIgloo<GameAtlas>
    {
        public GameAtlas m_Atlas;
        public List<IImageOverride> m_ChildrenImages = new List<IImageOverride>();

        public override GameAtlas Atlas
        {
            get { return m_Atlas; }
            protected set { m_Atlas = value; }
        }

        public override List<IImageOverride> ChildrenImages
        {
            get { return m_ChildrenImages; }
        }
    }

    public class GameSpriteRenderer : AbstractSpriteRendererIgloo<GameAtlas>
    {
        public GameAtlas m_Atlas;

        public override GameAtlas Atlas
        {
            get { return m_Atlas; }
            protected set { m_Atlas = value; }
        }
    }

    /// <summary>
    /// Tints the Graphic on its own game object with the colour of the linked selectable's state.
    /// </summary>
    public class GameColorLink : AbstractColorLink<Graphic>
    {
        protected override void ColorUpdated(bool aInstant)
        {
            // Target is looked up again on every call, so it is set before the colour is written.
            Target = GetComponent<Graphic>();
            // The colour is written at once, whatever aInstant says.
            Target.color = m_CurrentColor;
        }
    }
}

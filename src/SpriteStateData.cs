namespace BelmeZa
{
    /// <summary>
    /// The sprite data of a selectable's highlighted, pressed and disabled states; null for a state with none.
    /// </summary>
    public class SpriteStateData
    {
        public SpriteData HighlightedSpriteData { get; set; }

        public SpriteData PressedSpriteData { get; set; }

        public SpriteData DisabledSpriteData { get; set; }
    }
}

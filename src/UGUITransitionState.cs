namespace BelmeZa
{
    /// <summary>
    /// Numbered as Selectable.Transition, with Both for a colour tint and a sprite swap together.
    /// </summary>
    public enum UGUITransitionState
    {
        None = 0,
        ColorTint = 1,
        SpriteSwap = 2,
        Animation = 3,
        Both = 4
    }
}

namespace BelmeZa
{
    /// <summary>
    /// Numbered as Selectable.SelectionState.
    /// </summary>
    public enum UGUISelectionState
    {
        Normal = 0,
        Highlighted = 1,
        Pressed = 2,
        Disabled = 3
    }
}

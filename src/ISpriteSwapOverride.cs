namespace BelmeZa
{
    using UnityEngine.UI;

    /// <summary>
    /// Exposes the sprite swap settings of a selectable.
    /// </summary>
    public interface ISpriteSwapOverride
    {
        SpriteState spriteState { get; set; }

        AnimationTriggers animationTriggers { get; set; }
    }
}

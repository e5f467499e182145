/*
 * Declares an image whose sprite comes from an assignable atlas by name, with flip flags and a
 * refresh.
 */
namespace BelmeZa
{
    using UnityEngine;

    public interface IImageOverride
    {
        IAtlasIgloo GetAtlas { get; }

        void SetAtlas(IAtlasIgloo aAtlas);

        void Refresh();

        string SpriteName { get; set; }

        Sprite Sprite { get; set; }

        bool FlipVertical { get; set; }

        bool FlipHorizontal { get; set; }
    }
}

/*
 * Declares an internal store of cached sprite handles that are added, looked up by flip flags and
 * pivot override, and released together.
 */
namespace BelmeZa
{
    using System.Text;

    using UnityEngine;

    internal interface ICacheSpriteHandleStorage
    {
        void Add(AbstractAtlasMakerCacheHandle<Sprite> aHandle);

        AbstractAtlasMakerCacheHandle<Sprite> Find(bool aHorizontalFlip, bool aVerticalFlip, Vector2 aPivotOverride);

        void ReleaseAll();

        void DebugPrintInfos(StringBuilder aStringBuilder);
    }

}

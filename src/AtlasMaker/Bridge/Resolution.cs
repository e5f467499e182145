/*
 * Returns the main resolution reference's enum name, or an empty string when no main reference is
 * set.
 */
using BelmeZa.Extension.Dotnet;

namespace BelmeZa.AtlasMaker.Bridge
{
    public class Resolution : IResolution
    {
        public string MainResolutionReferenceName
        {
            get { return ResolutionManager.MainResolutionReference.IsNotNullExt() ? ResolutionManager.MainResolutionReference.m_ResolutionNameInEnum : string.Empty; }
        }
    }
}

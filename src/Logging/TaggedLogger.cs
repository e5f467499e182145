using BelmeZa.AtlasMaker.Bridge;

namespace BelmeZa.Logging
{
    /// <summary>
    /// Writes each line, with its tag, to the logger assigned to RuntimeBridge.Self.Logger at the time of the call.
    /// </summary>
    internal class TaggedLogger
    {
        private readonly string m_Tag;

        private TaggedLogger(string aTag)
        {
            m_Tag = aTag;
        }

        public static TaggedLogger Get(string aTag)
        {
            return new TaggedLogger(aTag);
        }

        public void Log(object aMessage)
        {
            RuntimeBridge.Self.Logger.Log(m_Tag, aMessage);
        }

        public void LogWarning(object aMessage)
        {
            RuntimeBridge.Self.Logger.LogWarning(m_Tag, aMessage);
        }

        public void LogError(object aMessage)
        {
            RuntimeBridge.Self.Logger.LogError(m_Tag, aMessage);
        }

        public void LogError(object aMessage, UnityEngine.Object aContext)
        {
            RuntimeBridge.Self.Logger.LogError(m_Tag, aMessage, aContext);
        }
    }
}

using UnityEngine;
using BelmeZa.Extension.Dotnet;
using Debug = BelmeZa.Logging.Debug;

namespace BelmeZa.AtlasMaker.Bridge
{
    /// <summary>
    /// Holds the wrappers AtlasMaker uses to reach the engine; they can be replaced as a whole or
    /// one at a time.
    /// </summary>
    public class RuntimeBridge : IRuntimeBridge
    {
        private static IRuntimeBridge s_Self;
        
        protected RuntimeBridge()
        {
            Logger = Debug.logger;
            Application = new Application();
            Resolution = new Resolution();
            External = new External();
        }

        public static void Init(IRuntimeBridge aInstance)
        {
            // Passing null makes the next Self call build the default bridge.
            s_Self = aInstance;
        }

        public static IRuntimeBridge Self
        {
            // A default bridge is created lazily when Init has not been called.
            get { return s_Self.IsNullExt() ? (s_Self = new RuntimeBridge()) : s_Self; }
        }
        
        /// <summary>
        /// Every logs in AtlasMaker uses the TaggedLogger wrapper internally, to remove them completely in a build not containing the Debug flag.
        /// Assign an instance of a logger to enable logging within AtlasMaker.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Application wrapper.
        /// </summary>
        public IApplication Application { get; set; }

        /// <summary>
        /// Resolution wrapper.
        /// </summary>
        public IResolution Resolution { get; set; }
        
        /// <summary>
        /// External wrapper.
        /// </summary>
        public IExternal External { get; set; }
    }
}

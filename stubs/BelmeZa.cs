// Stand-in for the maker's framework libraries (BelmeZa core, BelmeZa.Extension, BelmeZa.Logging,
// BelmeZa.CommonInterface.RData): not the maker's code. Only the members that src/ calls, written from their callers;
// RData loads the assets that the host hands it, and ResolutionManager reads the stand-in engine's screen.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeZa
{
    public static class ObjectExtension
    {
        /// <summary>
        /// True for null and for a destroyed engine object.
        /// </summary>
        public static bool IsNullExt(this object aObject)
        {
            return aObject == null || (aObject is UnityEngine.Object vObject && vObject == null);
        }

        public static bool IsNotNullExt(this object aObject)
        {
            return !aObject.IsNullExt();
        }

        public static void Destroy(this UnityEngine.Object aObject)
        {
            UnityEngine.Object.Destroy(aObject);
        }
    }

    /// <summary>
    /// Marks a manager of the framework.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllalorManagerAttribute : Attribute
    {
    }

    /// <summary>
    /// The one instance of T is the last that woke; Init runs when it wakes.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_Instance;

        public static bool IsInstantiated
        {
            get { return s_Instance != null; }
        }

        private void Awake()
        {
            s_Instance = (T) this;
            Init();
        }

        protected virtual void Init()
        {
        }
    }

    public abstract class UnityBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// An event held by value: a field of it needs no initialisation, and invoking it with no handler does nothing.
    /// </summary>
    public struct AllalorEvent<T1, T2>
    {
        private Action<T1, T2> m_Handlers;

        public static AllalorEvent<T1, T2> operator +(AllalorEvent<T1, T2> aEvent, Action<T1, T2> aHandler)
        {
            aEvent.m_Handlers += aHandler;
            return aEvent;
        }

        public static AllalorEvent<T1, T2> operator -(AllalorEvent<T1, T2> aEvent, Action<T1, T2> aHandler)
        {
            aEvent.m_Handlers -= aHandler;
            return aEvent;
        }

        public void Invoke(T1 aArg1, T2 aArg2)
        {
            if (m_Handlers != null)
            {
                m_Handlers(aArg1, aArg2);
            }
        }

        public void Clear()
        {
            m_Handlers = null;
        }
    }

    /// <summary>
    /// A screen size that the game's assets are made for, at the index of its name in the game's resolution enum.
    /// </summary>
    [Serializable]
    public class ResolutionReference
    {
        public string m_ResolutionNameInEnum;
        public int m_Width;
        public int m_Height;
    }

    /// <summary>
    /// Picks the resolution reference nearest to the screen. The host fills References, in the order of the game's
    /// resolution enum, and names the main one.
    /// </summary>
    public static class ResolutionManager
    {
        public static List<ResolutionReference> References { get; } = new List<ResolutionReference>();

        public static ResolutionReference MainResolutionReference { get; set; }

        /// <summary>
        /// The index of the reference nearest to the screen size; 0 with no references.
        /// </summary>
        public static int BestResolutionIndex
        {
            get
            {
                int vBest = 0;
                for (int i = 1; i < References.Count; i++)
                {
                    if (Distance(References[i]) < Distance(References[vBest]))
                    {
                        vBest = i;
                    }
                }

                return vBest;
            }
        }

        /// <summary>
        /// The best reference's height over the main reference's; 1 with no references.
        /// </summary>
        public static float CurrentResolutionRefRatio
        {
            get
            {
                if (References.Count == 0 || MainResolutionReference == null)
                {
                    return 1f;
                }

                return (float) References[BestResolutionIndex].m_Height / MainResolutionReference.m_Height;
            }
        }

        private static long Distance(ResolutionReference aReference)
        {
            long vWidth = aReference.m_Width - Screen.width;
            long vHeight = aReference.m_Height - Screen.height;
            return vWidth * vWidth + vHeight * vHeight;
        }
    }
}

namespace BelmeZa.Extension.Dotnet
{
    public static class ActionExtension
    {
        public static void SafeInvokeExt(this Action aAction)
        {
            if (aAction != null)
            {
                aAction();
            }
        }
    }
}

namespace BelmeZa.Extension.Unity
{
    public static class UnityObjectExtension
    {
        /// <summary>
        /// True for an engine object that was destroyed while a reference to it is still held.
        /// </summary>
        public static bool IsDestroyedExt(this UnityEngine.Object aObject)
        {
            return !ReferenceEquals(aObject, null) && aObject == null;
        }
    }
}

namespace BelmeZa.Logging
{
    public static class Debug
    {
        /// <summary>
        /// The default logger: the stand-in engine's console logger.
        /// </summary>
        public static ILogger logger { get; } = new UnityEngine.Logger();
    }
}

namespace BelmeZa.CommonInterface.RData
{
    /// <summary>
    /// A reference to one asset: Load brings it in as target, Dispose lets it go.
    /// </summary>
    public interface IRData : IDisposable
    {
        UnityEngine.Object target { get; }

        Coroutine Load();
    }

    /// <summary>
    /// The stand-in keeps the referenced asset as its source; loading takes one frame step.
    /// </summary>
    [Serializable]
    public class RData : IRData
    {
        [SerializeField] private UnityEngine.Object m_Asset;

        public RData()
        {
        }

        public RData(UnityEngine.Object aAsset)
        {
            m_Asset = aAsset;
        }

        /// <summary>
        /// The asset once loaded; null before and after Dispose.
        /// </summary>
        public UnityEngine.Object target { get; private set; }

        /// <summary>
        /// Whether the reference names an asset.
        /// </summary>
        public bool IsAvailable
        {
            get { return m_Asset != null; }
        }

        public static bool IsNullOrEmpty(IRData aData)
        {
            return aData == null || (aData is RData vData && !vData.IsAvailable);
        }

        public Coroutine Load()
        {
            return Engine.StartCoroutine(LoadAsset(), null);
        }

        public void Dispose()
        {
            target = null;
        }

        private IEnumerator LoadAsset()
        {
            yield return null;
            target = m_Asset;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): not Unity, and no renderer. It holds only the parts that src/, the
// example and the tests call, written from those callers: objects and components with the lifecycle methods called
// by name, coroutines, and Engine.Step, the frame step that the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; } = string.Empty;

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Destroys at once: a component gets OnDisable then OnDestroy, a game object destroys its components.
        /// </summary>
        public static void Destroy(Object aObject)
        {
            if (aObject != null)
            {
                aObject.DestroyObject();
            }
        }

        internal virtual void DestroyObject()
        {
            m_Destroyed = true;
        }

        public static implicit operator bool(Object aObject)
        {
            return aObject != null;
        }

        public static bool operator ==(Object aLeft, Object aRight)
        {
            bool vLeftNull = ReferenceEquals(aLeft, null) || aLeft.m_Destroyed;
            bool vRightNull = ReferenceEquals(aRight, null) || aRight.m_Destroyed;
            return vLeftNull || vRightNull ? vLeftNull == vRightNull : ReferenceEquals(aLeft, aRight);
        }

        public static bool operator !=(Object aLeft, Object aRight)
        {
            return !(aLeft == aRight);
        }

        public override bool Equals(object aOther)
        {
            return this == aOther as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T) Activator.CreateInstance(typeof(T), true);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string aName)
        {
            name = aName;
        }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// The components of an inactive game object wait for it to turn active before their Awake, as when the
        /// engine loads a scene: the host sets their fields in between.
        /// </summary>
        public void SetActive(bool aValue)
        {
            activeSelf = aValue;
            foreach (Component vComponent in m_Components.ToArray())
            {
                vComponent.Wake();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components that the type requires first, then wakes it; Start waits for the next frame step.
        /// </summary>
        public Component AddComponent(Type aType)
        {
            foreach (RequireComponent vRequire in aType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(vRequire.m_Type0) == null)
                {
                    AddComponent(vRequire.m_Type0);
                }
            }

            Component vComponent = (Component) Activator.CreateInstance(aType, true);
            vComponent.m_GameObject = this;
            vComponent.name = name;
            m_Components.Add(vComponent);
            vComponent.Wake();
            if (vComponent is MonoBehaviour)
            {
                Engine.s_Starting.Add((MonoBehaviour) vComponent);
            }

            return vComponent;
        }

        public T GetComponent<T>()
        {
            return (T) (object) GetComponent(typeof(T));
        }

        /// <summary>
        /// The first live component that is of the type or implements it.
        /// </summary>
        public Component GetComponent(Type aType)
        {
            return m_Components.Find(aX => aType.IsInstanceOfType(aX) && aX != null);
        }

        internal override void DestroyObject()
        {
            foreach (Component vComponent in m_Components.ToArray())
            {
                vComponent.DestroyObject();
            }

            base.DestroyObject();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        /// <summary>
        /// Calls the named lifecycle method, whatever its visibility, as the engine does.
        /// </summary>
        internal void Send(string aMessage)
        {
            for (Type vType = GetType(); vType != null; vType = vType.BaseType)
            {
                MethodInfo vMethod = vType.GetMethod(aMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (vMethod != null)
                {
                    vMethod.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        /// <summary>
        /// On an active game object: Awake once, then OnEnable when enabled.
        /// </summary>
        internal void Wake()
        {
            if (m_GameObject.activeSelf && !m_Awoken)
            {
                m_Awoken = true;
                Send("Awake");
            }

            Behaviour vBehaviour = this as Behaviour;
            if (vBehaviour != null && !m_Destroyed)
            {
                vBehaviour.Activate(vBehaviour.enabled && m_Awoken && m_GameObject.activeSelf);
            }
        }

        internal override void DestroyObject()
        {
            Behaviour vBehaviour = this as Behaviour;
            if (vBehaviour != null)
            {
                vBehaviour.Activate(false);
            }

            if (m_Awoken)
            {
                Send("OnDestroy");
            }

            Engine.StopCoroutines(this);
            m_GameObject.m_Components.Remove(this);
            base.DestroyObject();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        private bool m_Active;

        /// <summary>
        /// Turning it on or off calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (m_Awoken && !m_Destroyed)
                {
                    Activate(value && m_GameObject.activeSelf);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Active; }
        }

        internal void Activate(bool aActive)
        {
            if (m_Active != aActive)
            {
                m_Active = aActive;
                Send(aActive ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield at once; Engine.Step goes on with it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator aRoutine)
        {
            return Engine.StartCoroutine(aRoutine, this);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator m_Routine;
        internal readonly Component m_Owner;
        internal Coroutine m_Waiting;
        internal bool m_Done;

        internal Coroutine(IEnumerator aRoutine, Component aOwner)
        {
            m_Routine = aRoutine;
            m_Owner = aOwner;
        }

        internal void MoveNext()
        {
            if (m_Routine.MoveNext())
            {
                m_Waiting = m_Routine.Current as Coroutine;
            }
            else
            {
                m_Done = true;
            }
        }
    }

    /// <summary>
    /// Stand-in for the engine's player loop: the host calls Step once a frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> s_Starting = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Graphic> s_DirtyGraphics = new List<Graphic>();

        /// <summary>
        /// One frame: Start on the behaviours that are new and enabled, then every coroutine that is not waiting
        /// (a yielded null waits one frame, a yielded Coroutine waits for it to end), then the dirty graphics are
        /// rebuilt.
        /// </summary>
        public static void Step()
        {
            foreach (MonoBehaviour vBehaviour in s_Starting.ToArray())
            {
                if (vBehaviour.m_Destroyed)
                {
                    s_Starting.Remove(vBehaviour);
                }
                else if (vBehaviour.isActiveAndEnabled)
                {
                    s_Starting.Remove(vBehaviour);
                    vBehaviour.Send("Start");
                }
            }

            foreach (Coroutine vCoroutine in s_Coroutines.ToArray())
            {
                if (!vCoroutine.m_Done && (vCoroutine.m_Waiting == null || vCoroutine.m_Waiting.m_Done))
                {
                    vCoroutine.MoveNext();
                }
            }

            s_Coroutines.RemoveAll(aX => aX.m_Done);
            foreach (Graphic vGraphic in s_DirtyGraphics.ToArray())
            {
                s_DirtyGraphics.Remove(vGraphic);
                if (vGraphic.isActiveAndEnabled)
                {
                    vGraphic.Rebuild();
                }
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator aRoutine, Component aOwner)
        {
            Coroutine vCoroutine = new Coroutine(aRoutine, aOwner);
            s_Coroutines.Add(vCoroutine);
            vCoroutine.MoveNext();
            return vCoroutine;
        }

        internal static void StopCoroutines(Component aOwner)
        {
            foreach (Coroutine vCoroutine in s_Coroutines)
            {
                vCoroutine.m_Done |= ReferenceEquals(vCoroutine.m_Owner, aOwner);
            }
        }

        internal static void SetDirty(Graphic aGraphic)
        {
            if (!s_DirtyGraphics.Contains(aGraphic))
            {
                s_DirtyGraphics.Add(aGraphic);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type aRequiredComponent)
        {
            m_Type0 = aRequiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    /// <summary>
    /// A player, not the editor. isPlaying is true; the host may turn it off to act as the editor outside play mode.
    /// </summary>
    public static class Application
    {
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying { get; set; } = true;

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The stand-in keeps every asset in memory, where its RData finds it again, so only the engine's own check
        /// is left: game objects and components are not assets.
        /// </summary>
        public static void UnloadAsset(Object aAssetToUnload)
        {
            if (aAssetToUnload is GameObject || aAssetToUnload is Component)
            {
                throw new ArgumentException("UnloadAsset may only be used on individual assets");
            }
        }
    }

    /// <summary>
    /// The host sets the screen size.
    /// </summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static void SetResolution(int aWidth, int aHeight, bool aFullscreen)
        {
            width = aWidth;
            height = aHeight;
        }
    }

    public interface ILogger
    {
        void Log(string aTag, object aMessage);

        void LogWarning(string aTag, object aMessage);

        void LogError(string aTag, object aMessage);

        void LogError(string aTag, object aMessage, Object aContext);
    }

    /// <summary>
    /// Writes each line to the console as "tag: message".
    /// </summary>
    public class Logger : ILogger
    {
        public void Log(string aTag, object aMessage)
        {
            Console.WriteLine("{0}: {1}", aTag, aMessage);
        }

        public void LogWarning(string aTag, object aMessage)
        {
            Console.WriteLine("Warning {0}: {1}", aTag, aMessage);
        }

        public void LogError(string aTag, object aMessage)
        {
            Console.Error.WriteLine("Error {0}: {1}", aTag, aMessage);
        }

        public void LogError(string aTag, object aMessage, Object aContext)
        {
            LogError(aTag, string.Format("{0} ({1})", aMessage, aContext.name));
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Keeps the triggers that are set; plays nothing.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string aName)
        {
            m_Triggers.Add(aName);
        }

        public void ResetTrigger(string aName)
        {
            m_Triggers.Remove(aName);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>
    /// No parent: the rect is the size delta around the pivot.
    /// </summary>
    public class RectTransform : Component
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }
}

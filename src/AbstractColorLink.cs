/*
 * Follows the selection state of an ISelectable on another GameObject and turns it into a color
 * for a target that subclasses define. Awake looks up the ISelectable on m_Link, disables this
 * component if either is missing, starts from the normal color, calls ColorUpdated once with
 * instant set, and then subscribes to StateUpdated. Each update maps the state to a color through
 * the virtual state hooks and then calls ColorUpdated.
 */
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeZa
{
    public abstract class AbstractColorLink<T> : UnityBehaviour
    {
        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractColorLink<T>).ToString());
        public GameObject m_Link;

        /// <summary>
        /// When true, colors come from the link's ColorBlock; otherwise from m_Colors.
        /// </summary>
        public bool m_UseLinkColors;

        protected T Target { get; set; }

        /// <summary>
        /// Last color chosen by a state hook, for subclasses to use in ColorUpdated.
        /// </summary>
        protected Color m_CurrentColor;

        [SerializeField] protected ColorBlock m_Colors = ColorBlock.defaultColorBlock;

        protected ISelectable Link { get; set; }

        protected void Awake()
        {
            if (m_Link == null)
            {
                m_Logger.LogError(string.Format("{0} :: Link needs a ISelectable component", typeof(AbstractColorLink<T>)), gameObject);
                // Disabling leaves the component without a subscription, so it never reacts to
                // states.
                enabled = false;
                return;
            }

            // Takes the first component on the link object that implements ISelectable.
            Link = m_Link.GetComponent(typeof(ISelectable)) as ISelectable;

            if (Link == null)
            {
                m_Logger.LogError(string.Format("{0} :: Link needs a ISelectable component", typeof(AbstractColorLink<T>)), gameObject);
                enabled = false;
                return;
            }

            // Uses the normal color instantly before any state event arrives.
            m_CurrentColor = CurrenColorBlock.normalColor;
            ColorUpdated(true);

            Link.StateUpdated += LinkOnStateUpdated;
        }

        private void LinkOnStateUpdated(int aState, bool aInstant)
        {
            // The int is cast by number; a value outside the four cases keeps the current color,
            // but ColorUpdated still runs.
            switch ((UGUISelectionState)aState)
            {
                case UGUISelectionState.Normal:
                    Normal(CurrenColorBlock.normalColor, aInstant);
                    break;
                case UGUISelectionState.Highlighted:
                    Highlighted(CurrenColorBlock.highlightedColor, aInstant);
                    break;
                case UGUISelectionState.Pressed:
                    Pressed(CurrenColorBlock.pressedColor, aInstant);
                    break;
                case UGUISelectionState.Disabled:
                    Disabled(CurrenColorBlock.disabledColor, aInstant);
                    break;
            }
            ColorUpdated(aInstant);
        }
        
        protected virtual void Normal(Color aColor, bool aInstant)
        {
            m_CurrentColor = aColor;
        }

        protected virtual void Highlighted(Color aColor, bool aInstant)
        {
            m_CurrentColor = aColor;
        }

        protected virtual void Pressed(Color aColor, bool aInstant)
        {
            m_CurrentColor = aColor;
        }

        protected virtual void Disabled(Color aColor, bool aInstant)
        {
            m_CurrentColor = aColor;
        }

        /// <summary>
        /// Empty by default; subclasses apply m_CurrentColor here.
        /// </summary>
        protected virtual void ColorUpdated(bool aInstant)
        {
        }

        protected ColorBlock CurrenColorBlock
        {
            // Read on each call, so changes to the link's colors apply at the next state update.
            get { return m_UseLinkColors ? Link.colors : m_Colors; }
        }
    }
}

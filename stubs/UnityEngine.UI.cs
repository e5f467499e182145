// Stand-in for Unity's UI (UnityEngine.EventSystems, UnityEngine.UI): not Unity, and no renderer. A graphic keeps the
// vertices of its last rebuild and the tint of its last cross fade where the host reads them. Only the members that
// src/, the example and the tests call.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture;

        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            // Always marks the graphic dirty, even for the same colour; Unity's Graphic marks only
            // its vertices dirty, and only when the colour changes.
            set
            {
                m_Color = value;
                SetAllDirty();
            }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        /// <summary>
        /// Stand-in: the tint that the last CrossFadeColor reached (Unity keeps it on the canvas renderer).
        /// </summary>
        public Color canvasColor { get; private set; } = Color.white;

        /// <summary>
        /// Stand-in: the vertices of the last rebuild (Unity hands them to the canvas renderer).
        /// </summary>
        public List<UIVertex> canvasVertices { get; private set; } = new List<UIVertex>();

        /// <summary>
        /// The mesh is rebuilt at the end of the next frame step.
        /// </summary>
        public virtual void SetAllDirty()
        {
            Engine.SetDirty(this);
        }

        protected override void OnEnable()
        {
            SetAllDirty();
        }

        /// <summary>
        /// A quad over the rect with the whole texture.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            FillQuad(aVertexHelper, new Vector4(0f, 0f, 1f, 1f));
        }

        public Rect GetPixelAdjustedRect()
        {
            // Returns the rect unchanged; Unity snaps it to whole pixels when the canvas is pixel
            // perfect.
            return rectTransform.rect;
        }

        /// <summary>
        /// The stand-in has no time: the tint reaches the target at once, whatever the duration.
        /// </summary>
        public void CrossFadeColor(Color aTargetColor, float aDuration, bool aIgnoreTimeScale, bool aUseAlpha)
        {
            canvasColor = aUseAlpha ? aTargetColor : new Color(aTargetColor.r, aTargetColor.g, aTargetColor.b, canvasColor.a);
        }

        internal void Rebuild()
        {
            VertexHelper vVertexHelper = new VertexHelper();
            OnPopulateMesh(vVertexHelper);
            canvasVertices = vVertexHelper.m_Vertices;
        }

        internal void FillQuad(VertexHelper aVertexHelper, Vector4 aUV)
        {
            Rect vRect = GetPixelAdjustedRect();
            aVertexHelper.Clear();
            aVertexHelper.AddVert(new Vector3(vRect.x, vRect.y), color, new Vector2(aUV.x, aUV.y));
            aVertexHelper.AddVert(new Vector3(vRect.x, vRect.y + vRect.height), color, new Vector2(aUV.x, aUV.w));
            aVertexHelper.AddVert(new Vector3(vRect.x + vRect.width, vRect.y + vRect.height), color, new Vector2(aUV.z, aUV.w));
            aVertexHelper.AddVert(new Vector3(vRect.x + vRect.width, vRect.y), color, new Vector2(aUV.z, aUV.y));
            aVertexHelper.AddTriangle(0, 1, 2);
            aVertexHelper.AddTriangle(2, 3, 0);
        }
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount
        {
            get { return m_Vertices.Count; }
        }

        public void AddVert(Vector3 aPosition, Color32 aColor, Vector2 aUV0)
        {
            // Normal and tangent stay zero in this stub; Unity's simple vertex has a normal of (0,
            // 0, -1) and a tangent of (1, 0, 0, -1).
            UIVertex vVertex = UIVertex.simpleVert;
            vVertex.position = aPosition;
            vVertex.color = aColor;
            vVertex.uv0 = aUV0;
            m_Vertices.Add(vVertex);
        }

        public void AddTriangle(int aIndex0, int aIndex1, int aIndex2)
        {
            m_Indices.AddRange(new[] { aIndex0, aIndex1, aIndex2 });
        }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex aVertex, int aIndex)
        {
            aVertex = m_Vertices[aIndex];
        }

        public void SetUIVertex(UIVertex aVertex, int aIndex)
        {
            m_Vertices[aIndex] = aVertex;
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private Sprite m_Sprite;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// The sprite shown: the override when there is one, else the sprite.
        /// </summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type { get; set; }

        /// <summary>
        /// Only stored, since the stub's mesh ignores it; Unity shrinks a Simple image's quad to
        /// the sprite's aspect ratio.
        /// </summary>
        public bool preserveAspect { get; set; }

        /// <summary>
        /// Only stored; Unity leaves the centre of a Sliced or Tiled image empty when this is
        /// false.
        /// </summary>
        public bool fillCenter { get; set; } = true;

        public bool hasBorder
        {
            get
            {
                Vector4 vBorder = overrideSprite != null ? overrideSprite.border : Vector4.zero;
                return vBorder.x != 0f || vBorder.y != 0f || vBorder.z != 0f || vBorder.w != 0f;
            }
        }

        /// <summary>
        /// The sprite's pixels per unit over the canvas's reference pixels per unit, which is 100 here.
        /// </summary>
        public float pixelsPerUnit
        {
            get { return overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f; }
        }

        public virtual void SetNativeSize()
        {
            if (overrideSprite != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = new Vector2(overrideSprite.rect.width / pixelsPerUnit, overrideSprite.rect.height / pixelsPerUnit);
                SetAllDirty();
            }
        }

        /// <summary>
        /// Plain: one quad with the sprite's outer UVs, whatever the type.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            if (overrideSprite == null)
            {
                base.OnPopulateMesh(aVertexHelper);
                return;
            }

            FillQuad(aVertexHelper, DataUtility.GetOuterUV(overrideSprite));
        }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }

        public Sprite pressedSprite { get; set; }

        public Sprite disabledSprite { get; set; }
    }

    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";

        public string highlightedTrigger { get; set; } = "Highlighted";

        public string pressedTrigger { get; set; } = "Pressed";

        public string disabledTrigger { get; set; } = "Disabled";
    }

    /// <summary>
    /// The state follows the pointer and the selection: pressed while the pointer is down inside, highlighted while
    /// it is inside or the selectable is selected, else normal. A selectable that is not interactable shows as
    /// disabled.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }

        private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        private SpriteState m_SpriteState;
        private Transition m_Transition = Transition.ColorTint;
        private bool m_Interactable = true;
        private bool m_IsPointerInside;
        private bool m_IsPointerDown;
        private bool m_HasSelection;

        public ColorBlock colors
        {
            get { return m_Colors; }
            set
            {
                m_Colors = value;
                ApplyState(false);
            }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set
            {
                m_SpriteState = value;
                ApplyState(false);
            }
        }

        public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();

        public Transition transition
        {
            get { return m_Transition; }
            set
            {
                m_Transition = value;
                ApplyState(false);
            }
        }

        public Graphic targetGraphic { get; set; }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                ApplyState(false);
            }
        }

        protected SelectionState currentSelectionState { get; private set; }

        public bool IsInteractable()
        {
            // Only the flag; Unity also gives false when a parent CanvasGroup forbids interaction.
            return m_Interactable;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            currentSelectionState = m_HasSelection ? SelectionState.Highlighted : SelectionState.Normal;
            ApplyState(true);
        }

        protected override void OnDisable()
        {
            // Clears the flags only, so the last tint, override sprite or trigger stays; on
            // disable Unity at once sets the tint back to white, clears the override sprite or
            // fires the normal trigger.
            m_IsPointerInside = m_IsPointerDown = m_HasSelection = false;
            base.OnDisable();
        }

        public virtual void OnPointerDown(PointerEventData aEventData)
        {
            // Every button counts here, and the selection is set directly; Unity ignores all but
            // the left button and selects through the event system.
            m_HasSelection |= IsInteractable();
            m_IsPointerDown = true;
            UpdateState();
        }

        public virtual void OnPointerUp(PointerEventData aEventData)
        {
            m_IsPointerDown = false;
            UpdateState();
        }

        public virtual void OnPointerEnter(PointerEventData aEventData)
        {
            m_IsPointerInside = true;
            UpdateState();
        }

        public virtual void OnPointerExit(PointerEventData aEventData)
        {
            m_IsPointerInside = false;
            UpdateState();
        }

        public virtual void OnSelect(BaseEventData aEventData)
        {
            m_HasSelection = true;
            UpdateState();
        }

        public virtual void OnDeselect(BaseEventData aEventData)
        {
            m_HasSelection = false;
            UpdateState();
        }

        /// <summary>
        /// Tints the target graphic, swaps the image's override sprite or sets the animator's trigger for the state,
        /// as the transition says.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState aState, bool aInstant)
        {
            Color[] vColors = { m_Colors.normalColor, m_Colors.highlightedColor, m_Colors.pressedColor, m_Colors.disabledColor };
            Sprite[] vSprites = { null, m_SpriteState.highlightedSprite, m_SpriteState.pressedSprite, m_SpriteState.disabledSprite };
            string[] vTriggers = { animationTriggers.normalTrigger, animationTriggers.highlightedTrigger, animationTriggers.pressedTrigger, animationTriggers.disabledTrigger };
            if (m_Transition == Transition.ColorTint && targetGraphic != null)
            {
                targetGraphic.CrossFadeColor(vColors[(int) aState] * m_Colors.colorMultiplier, aInstant ? 0f : m_Colors.fadeDuration, true, true);
            }
            else if (m_Transition == Transition.SpriteSwap && image != null)
            {
                image.overrideSprite = vSprites[(int) aState];
            }
            else if (m_Transition == Transition.Animation && animator != null && animator.isActiveAndEnabled)
            {
                // The other triggers are left set; Unity resets each state's trigger before
                // setting the new one.
                animator.SetTrigger(vTriggers[(int) aState]);
            }
        }

        private void UpdateState()
        {
            currentSelectionState = m_IsPointerDown && m_IsPointerInside ? SelectionState.Pressed
                : m_IsPointerInside || m_HasSelection ? SelectionState.Highlighted : SelectionState.Normal;
            ApplyState(false);
        }

        private void ApplyState(bool aInstant)
        {
            if (IsActive())
            {
                DoStateTransition(IsInteractable() ? currentSelectionState : SelectionState.Disabled, aInstant);
            }
        }
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
    }
}

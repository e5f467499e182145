/*
 * A uGUI Button subclass that takes its highlighted, pressed and disabled sprites by name from an
 * atlas of type T and reports every state change to listeners. OnEnable and SetAtlas go through
 * OnAtlasChanged to LoadAtlasTexture on a lazily built SpriteDataController, which is handed
 * Refresh and RefreshSpriteState as callbacks. Refresh reports the state and, once a texture
 * exists, looks up the three names in AtlasData and passes them to the controller, whose
 * SpriteState lands in spriteState. DoStateTransition picks a tint, sprite and trigger for the
 * state and applies them according to m_TransitionOverride, which adds a Both mode. The
 * serialization callbacks keep base.transition and the override in step.
 */
using System;
using System.Collections.Generic;
using BelmeZa.Extension.Dotnet;
using BelmeZa.Logging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelmeZa
{
    /// <summary>
    /// Button that supports atlas integration for selection states
    /// </summary>
    public abstract class AbstractButtonIgloo<T> : Button, ISelectable, ISpriteSelectableOverride,
        ISpriteSwapOverride, ISerializationCallbackReceiver
        where T : UnityEngine.Object, IAtlasIgloo
    {
        /// <summary>
        /// The sprite name on the current atlas to use for the Highlighted state.
        /// </summary>
        public string m_HighlightSpriteName;

        /// <summary>
        /// The sprite name on the current atlas to use for the Pressed state.
        /// </summary>
        public string m_PressedSpriteName;

        /// <summary>
        /// The sprite name on the current atlas to use for the Disabled state.
        /// </summary>
        public string m_DisabledSpriteName;


        /// <summary>
        /// Built on first use by GetSpriteController with Refresh and RefreshSpriteState as
        /// callbacks; it supplies AtlasData and Texture, and in play mode ReleaseControllers
        /// releases it and sets it back to null.
        /// </summary>
        private SpriteDataController m_SpriteController;


        private static readonly TaggedLogger m_Logger = TaggedLogger.Get(typeof(AbstractButtonIgloo<T>).ToString());

        /// <summary>
        /// DoStateTransition uses this mode, not the base transition; unlike the base enum it has a
        /// Both value that applies the tint and the sprite swap together.
        /// </summary>
        [SerializeField] 
        protected UGUITransitionState m_TransitionOverride = UGUITransitionState.ColorTint;

        /// <summary>
        /// Once true, OnAfterDeserialize stops copying base.transition into the override; the
        /// transition setter and OnBeforeSerialize both set it.
        /// </summary>
        [SerializeField] protected bool m_TransitionOverridden;

        /// <summary>
        /// Backing store for StateUpdated, raised with the state as an int plus the instant flag on
        /// enable, on disable, in Refresh and in every DoStateTransition, even when the button is
        /// inactive.
        /// </summary>
        protected AllalorEvent<int, bool> m_StateUpdated;

        public abstract T Atlas { get; protected set; }

        void ISpriteSelectableOverride.ClearStateUpdate()
        {
            m_StateUpdated.Clear();
        }


        /// <summary>
        /// Assign a new atlas to the button and update the visuals.
        /// The name of the highlighted, pressed and disabled sprite should be
        /// valid in the new atlas.
        /// </summary>
        /// <param name="aAtlas">The new atlas</param>
        public void SetAtlas(IAtlasIgloo aAtlas)
        {
            // aAtlas must be a T or null, or the cast throws; assigning the atlas already held
            // returns early, so the texture is not reloaded.
            if ((T) aAtlas == this.Atlas)
            {
                return;
            }

            this.Atlas = (T) aAtlas;
            // Loads the new atlas texture, or only releases the current one when the new atlas is
            // null.
            OnAtlasChanged();
        }

        /// <summary>
        /// Declares its own transition with the override enum; the base transition is written only
        /// from OnBeforeSerialize.
        /// </summary>
        public UGUITransitionState transition
        {
            get { return m_TransitionOverride; }
            set
            {
                if (m_TransitionOverride == value)
                {
                    return;
                }

                m_TransitionOverride = value;
                m_TransitionOverridden = true;
                // Reapplies the current state instantly so the new mode shows without waiting for
                // the next pointer event.
                DoStateTransition(currentSelectionState, true);
            }
        }
       

        /// <summary>
        /// Retrieves the atlas of the button
        /// </summary>
        public IAtlasIgloo GetAtlas
        {
            get { return this.Atlas; }
        }


        /// <summary>
        /// The name of the selected state
        /// </summary>
        public string HighlightSpriteName
        {
            get { return m_HighlightSpriteName; }
            set
            {
                if (m_HighlightSpriteName != value)
                {
                    m_HighlightSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }

        /// <summary>
        /// The name of the pressed state
        /// </summary>
        public string PressedSpriteName
        {
            get { return m_PressedSpriteName; }
            set
            {
                if (m_PressedSpriteName != value)
                {
                    m_PressedSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }

        /// <summary>
        /// The name of the disabled state
        /// </summary>
        public string DisabledSpriteName
        {
            get { return m_DisabledSpriteName; }
            set
            {
                if (m_DisabledSpriteName != value)
                {
                    m_DisabledSpriteName = value;
                    UpdateSelectionStateSprite();
                }
            }
        }

        /// <summary>
        /// The current selection state, reported as disabled when the button is not interactable
        /// </summary>
        public int CurrentSelectionState
        {
            get
            {
                // A non-interactable button always reports Disabled, whatever its base selection
                // state.
                return IsInteractable()? (int) currentSelectionState:(int) SelectionState.Disabled;
            }
        }

        /// <summary>
        /// Raised when the selection state is updated
        /// </summary>
        public event Action<int, bool> StateUpdated
        {
            add { m_StateUpdated += value; }
            remove { m_StateUpdated -= value; }
        }

        /// <summary>
        /// Reload the atlas and notify the current state
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // Reloads the atlas texture on every enable, then reports the current state so
            // listeners match the button.
            OnAtlasChanged();
            m_StateUpdated.Invoke(CurrentSelectionState, false);
        }

        protected AtlasData AtlasData
        {
            get { return m_SpriteController.IsNotNullExt() ? m_SpriteController.AtlasData : null; }
        }

        protected Texture2D Texture
        {
            get { return m_SpriteController.IsNotNullExt() ? m_SpriteController.Texture : null; }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Listeners are told on disable too, so they get the state in effect while the button
            // is off.
            m_StateUpdated.Invoke(CurrentSelectionState, false);
        }

        /// <summary>
        /// Update the texture atlas if the atlas changes
        /// </summary>
        private void OnAtlasChanged()
        {
            if (this.Atlas.IsNullExt())
            {
                if (m_SpriteController.IsNotNullExt())
                {
                    // Only the texture is released; the controller object stays for a later atlas.
                    m_SpriteController.ReleaseAtlasTexture();
                }

                return;
            }

            LoadAtlasTexture();
        }

        public void Refresh()
        {   
            // Listeners are told before the texture check, so a refresh is reported even while the
            // atlas texture is not loaded yet.
            m_StateUpdated.Invoke(CurrentSelectionState, true);

            // Uses UnityEngine.Object's bool conversion, so a null or destroyed texture skips the
            // sprite update.
            if (!Texture)
            {
                return;
            }

            UpdateSelectionStateSprite();
        }

        /// <summary>
        /// Release the previously loaded handles and stop all the loading coroutines
        /// </summary>
        protected override void OnDestroy()
        {
            // Coroutines on this component are stopped before the controller is released.
            StopAllCoroutines();
            ReleaseControllers();

            base.OnDestroy();
        }

        protected void ReleaseControllers()
        {
            // In edit mode the controller is kept and never released here.
            if (!Application.isPlaying)
            {
                return;
            }

            // The field is cleared after Release so that the next GetSpriteController call builds
            // a fresh controller.
            if (m_SpriteController.IsNotNullExt())
            {
                m_SpriteController.Release();
                m_SpriteController = null;
            }
        }

        /// <summary>
        /// Refresh the state sprites from the atlas
        /// </summary>
        protected void UpdateSelectionStateSprite()
        {
            // Both the atlas data and its texture are needed; otherwise the current sprite state
            // is left unchanged.
            if (this.AtlasData.IsNullExt() || !Texture)
            {
                return;
            }

            // Each stored name is looked up in the atlas data; the result for a name missing from
            // the atlas is decided by FindSpriteData.
            SpriteStateData lSpriteStateData = new SpriteStateData
            {
                HighlightedSpriteData = AtlasData.FindSpriteData(m_HighlightSpriteName),
                PressedSpriteData = AtlasData.FindSpriteData(m_PressedSpriteName),
                DisabledSpriteData = AtlasData.FindSpriteData(m_DisabledSpriteName)
            };
            // The atlas pixel units are scaled by the current resolution ratio, e.g. 100 pixel
            // units at ratio 0.5 give 50.
            GetSpriteController().LoadSpriteState(lSpriteStateData, Texture, AtlasData.m_PixelUnits * ResolutionManager.CurrentResolutionRefRatio, false, false);
        }
        
        private SpriteDataController GetSpriteController()
        {
            if (m_SpriteController.IsNullExt())
            {
                m_SpriteController = new SpriteDataController(Refresh, RefreshSpriteState);
            }
            return m_SpriteController;
        }

        /// <summary>
        /// Refresh the current control texture to the latest version after a <see cref="Atlas"/> change.
        /// </summary>
        protected void LoadAtlasTexture()
        {
            // A false result means the texture did not load; the message points to earlier logs
            // for the cause.
            if (!GetSpriteController().LoadTexture(Atlas))
            {
                m_Logger.LogError("Unable to load atlas texture, see previous error logs.");
            }
        }

        /// <summary>
        /// Set the new state sprites
        /// </summary>
        /// <param name="aSpriteState">The new state</param>
        private void RefreshSpriteState(SpriteState aSpriteState)
        {
            // The controller may call back after this component is destroyed; the assignment is
            // skipped then.
            if (this.IsDestroyed())
            {
                return;
            }

            // Stored in the base spriteState, which DoSpriteSwap reads on the next transition.
            spriteState = aSpriteState;
        }

        public override void OnPointerUp(PointerEventData aEventData)
        {
            
            base.OnPointerUp(aEventData);
            // Deselecting after every pointer release keeps the button from staying in the
            // selected state until another object takes selection.
            OnDeselect(aEventData);
        }

        /// <summary>
        /// Do the state transition and set the new selection sprite
        /// </summary>
        /// <param name="aState">The new state</param>
        /// <param name="aInstant">Whether the transition should be instant</param>
        protected override void DoStateTransition(SelectionState aState, bool aInstant)
        {
            if (this.IsDestroyed() || !IsActive())
            {
                
                // An inactive or destroyed button changes no visuals but still reports the state.
                m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
                return;
            }

            Color  lTintColor;
            Sprite lStateSprite;
            string lTriggerName;

            switch (aState)
            {
                case SelectionState.Normal:
                    lTintColor = colors.normalColor;
                    // Normal sets no override sprite, so the image shows its own sprite again.
                    lStateSprite = null;
                    lTriggerName = animationTriggers.normalTrigger;
                    break;
                case SelectionState.Highlighted:
                    lTintColor = colors.highlightedColor;
                    lStateSprite = spriteState.highlightedSprite;
                    lTriggerName = animationTriggers.highlightedTrigger;
                    break;
                case SelectionState.Pressed:
                    lTintColor = colors.pressedColor;
                    lStateSprite = spriteState.pressedSprite;
                    lTriggerName = animationTriggers.pressedTrigger;
                    break;
                case SelectionState.Disabled:
                    lTintColor = colors.disabledColor;
                    lStateSprite = spriteState.disabledSprite;
                    lTriggerName = animationTriggers.disabledTrigger;
                    break;
                default:
                    // Any other state gets a black tint, no sprite and an empty trigger, which
                    // TriggerAnimation ignores.
                    lTintColor = Color.black;
                    lStateSprite = null;
                    lTriggerName = string.Empty;
                    break;
            }

            switch (m_TransitionOverride)
            {
                case UGUITransitionState.ColorTint:
                    // The tint is scaled by colorMultiplier on all four channels, e.g. a 0.5 grey
                    // with multiplier 2 becomes 1.0.
                    StartColorTween(lTintColor*colors.colorMultiplier, aInstant);
                    break;
                case UGUITransitionState.SpriteSwap:
                    DoSpriteSwap(lStateSprite);
                    break;
                case UGUITransitionState.Animation:
                    TriggerAnimation(lTriggerName);
                    break;
                case UGUITransitionState.Both:
                    // Both applies the tint and the sprite but fires no animation trigger.
                    StartColorTween(lTintColor*colors.colorMultiplier, aInstant);
                    DoSpriteSwap(lStateSprite);
                    break;
            }

            m_StateUpdated.Invoke(CurrentSelectionState, aInstant);
        }

        private void StartColorTween(Color aTargetColor, bool aInstant)
        {
            if (!targetGraphic)
            {
                return;
            }

            // An instant transition uses a zero duration; the two trues ignore time scale and
            // include alpha in the fade.
            targetGraphic.CrossFadeColor(aTargetColor, aInstant ? 0f : colors.fadeDuration, true, true);
        }

        private void DoSpriteSwap(Sprite aNewSprite)
        {
            if (!image)
            {
                return;
            }

            // The override sprite is drawn instead of the image's own sprite; null brings the own
            // sprite back.
            image.overrideSprite = aNewSprite;
        }

        private void TriggerAnimation(string aTriggername)
        {
            // Nothing fires without a trigger name or an active animator that has a controller.
            if (string.IsNullOrEmpty(aTriggername) || !animator ||
                !animator.isActiveAndEnabled ||
                !animator.runtimeAnimatorController)
            {
                return;
            }

            // All four triggers are reset first so a trigger set earlier cannot fire after the new
            // one.
            animator.ResetTrigger(animationTriggers.normalTrigger);
            animator.ResetTrigger(animationTriggers.pressedTrigger);
            animator.ResetTrigger(animationTriggers.highlightedTrigger);
            animator.ResetTrigger(animationTriggers.disabledTrigger);

            animator.SetTrigger(aTriggername);
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Both has no base Transition value and leaves base.transition unchanged; other values
            // are cast by their number.
            if (m_TransitionOverride != UGUITransitionState.Both)
            {
                base.transition = (Transition) m_TransitionOverride;
            }
            // After the first serialization the override is the source of truth.
            m_TransitionOverridden = true;
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // The base transition is copied into the override only before any override exists and
            // when it isn't ColorTint, e.g. a serialized SpriteSwap becomes the SpriteSwap
            // override.
            if (base.transition == Transition.ColorTint || m_TransitionOverridden)
            {
                return;
            }
            m_TransitionOverride = (UGUITransitionState) base.transition;
        }

        
        /// <summary>
        /// These explicit interface members forward to the Selectable members of the same name.
        /// </summary>
        bool ISpriteSelectableOverride.interactable { get { return interactable; } }
        SpriteState ISpriteSwapOverride.spriteState { get { return spriteState;} set{spriteState = value;}}
        AnimationTriggers ISpriteSwapOverride.animationTriggers { get { return animationTriggers;} set{animationTriggers = value;}}
        ColorBlock ISelectable.colors { get { return this.colors; } }
        GameObject ISelectable.gameObject { get { return gameObject; } }
        
        public abstract List<IImageOverride> ChildrenImages { get; }
    }
}

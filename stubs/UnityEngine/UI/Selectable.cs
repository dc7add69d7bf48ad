// Stand-in for Unity's UnityEngine.UI selectables: Selectable, Button, Toggle, ToggleGroup and their settings
// structs (not Unity's code). Pointer events drive the state; the colour tint goes to the target graphic.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	[Serializable]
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

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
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

		private bool _interactable = true;
		private Graphic _targetGraphic;
		private bool _pointerInside;
		private bool _pointerDown;
		private bool _selected;

		public Navigation navigation { get; set; } = Navigation.defaultNavigation;
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		public Graphic targetGraphic
		{
			get { return _targetGraphic; }
			set
			{
				_targetGraphic = value;
				DoStateTransition(currentSelectionState, true);
			}
		}

		public Image image
		{
			get { return _targetGraphic as Image; }
			set { _targetGraphic = value; }
		}

		public bool interactable
		{
			get { return _interactable; }
			set
			{
				if (_interactable == value)
				{
					return;
				}
				_interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
				DoStateTransition(currentSelectionState, true);
			}
		}

		protected bool isPointerInside { get { return _pointerInside; } }
		protected bool isPointerDown { get { return _pointerDown; } }
		protected bool hasSelection { get { return _selected; } }

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
				{
					return SelectionState.Disabled;
				}
				if (_pointerDown)
				{
					return SelectionState.Pressed;
				}
				return _selected || _pointerInside ? SelectionState.Highlighted : SelectionState.Normal;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (_targetGraphic == null)
			{
				_targetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		/// <summary>
		/// This clears the pointer flags but leaves _selected as it was, so a re-enabled selectable
		/// can come back Highlighted. Unity also clears the selection flag when the component is
		/// disabled.
		/// </summary>
		protected override void OnDisable()
		{
			_pointerDown = false;
			_pointerInside = false;
			DoStateTransition(SelectionState.Normal, true);
			base.OnDisable();
		}

		// Interactable only while every CanvasGroup above allows interaction.
		public virtual bool IsInteractable()
		{
			if (!_interactable)
			{
				return false;
			}
			foreach (CanvasGroup g in CanvasGroup.GroupsAbove(gameObject))
			{
				if (!g.interactable)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only the ColorTint transition does anything in this stub. SpriteSwap and Animation leave
		/// the target unchanged, whereas Unity swaps the sprite on the Image or fires the state's
		/// Animator trigger.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!isActiveAndEnabled || _targetGraphic == null)
			{
				return;
			}
			ColorBlock c = colors;
			switch (transition)
			{
				case Transition.ColorTint:
					Color tint = state == SelectionState.Disabled ? c.disabledColor : state == SelectionState.Pressed ? c.pressedColor : state == SelectionState.Highlighted ? c.highlightedColor : c.normalColor;
					_targetGraphic.CrossFadeColor(tint * c.colorMultiplier, instant ? 0f : c.fadeDuration, true, true);
					break;
			}
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			_pointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			_pointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			_pointerInside = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			_pointerInside = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			_selected = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			_selected = false;
			DoStateTransition(currentSelectionState, false);
		}
	}

	/// <summary>
	/// This stub handles only left-button clicks. It has no submit handling, unlike Unity's Button,
	/// which also presses on a submit event and briefly shows the pressed tint.
	/// </summary>
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return _onClick; }
			set { _onClick = value; }
		}

		private void Press()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			_onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			Press();
		}

	}

	/// <summary>
	/// Like Button here, this toggles on a left click only. It has no submit handling, unlike
	/// Unity's Toggle, which also flips on a submit event.
	/// </summary>
	public class Toggle : Selectable, IPointerClickHandler
	{
		public enum ToggleTransition
		{
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool _isOn;
		private ToggleGroup _group;
		private Graphic _graphic;

		public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public Graphic graphic
		{
			get { return _graphic; }
			set
			{
				_graphic = value;
				PlayEffect(true);
			}
		}

		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null)
				{
					_group.UnregisterToggle(this);
				}
				_group = value;
				if (_group != null && IsActive())
				{
					_group.RegisterToggle(this);
					if (_isOn)
					{
						_group.NotifyToggleOn(this);
					}
				}
			}
		}

		public bool isOn
		{
			get { return _isOn; }
			set { Set(value, true); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (_group != null)
			{
				_group.RegisterToggle(this);
				if (_isOn)
				{
					_group.NotifyToggleOn(this);
				}
			}
			PlayEffect(true);
		}

		protected override void OnDisable()
		{
			if (_group != null)
			{
				_group.UnregisterToggle(this);
			}
			base.OnDisable();
		}

		internal void Set(bool value, bool sendCallback)
		{
			if (_isOn == value)
			{
				return;
			}
			_isOn = value;
			if (_group != null && IsActive())
			{
				if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
				{
					_isOn = true;
					_group.NotifyToggleOn(this);
				}
			}
			PlayEffect(toggleTransition == ToggleTransition.None);
			if (sendCallback)
			{
				onValueChanged.Invoke(_isOn);
			}
		}

		private void PlayEffect(bool instant)
		{
			if (_graphic != null)
			{
				_graphic.CrossFadeAlpha(_isOn ? 1f : 0f, instant ? 0f : 0.1f, true);
			}
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			InternalToggle();
		}

	}

	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		public void NotifyToggleOn(Toggle toggle)
		{
			if (!_toggles.Contains(toggle))
			{
				throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
			}
			foreach (Toggle t in _toggles.ToArray())
			{
				if (t != toggle)
				{
					t.isOn = false;
				}
			}
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!_toggles.Contains(toggle))
			{
				_toggles.Add(toggle);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		public bool AnyTogglesOn()
		{
			return _toggles.Any(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return _toggles.Where(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in _toggles.ToArray())
			{
				t.isOn = false;
			}
			allowSwitchOff = old;
		}
	}
}

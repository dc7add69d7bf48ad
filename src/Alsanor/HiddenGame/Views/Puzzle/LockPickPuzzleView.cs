using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	/// <summary>
	/// A lock with a row of pins between its container and cover layers. Pressed pins are reported
	/// by index; the mediator decides whether a pin goes up or the lock springs back. Presses are
	/// ignored while paused, while a pin animates and once the lock is open.
	/// </summary>
	public class LockPickPuzzleView : BasePuzzleView<LockPickPuzzleConfig>
	{
		private const float DEFAULT_PIN_WIDTH = 100f;

		[SerializeField]
		private float _autoCompletePinDelay = 0.4f;

		[SerializeField]
		private Transform _containerLayerParent;

		[SerializeField]
		private Transform _coverLayerParent;

		[SerializeField]
		private LockPinSlotView[] _pins;

		public Signal<int> PinClickedSignal = new Signal<int>();
		public Signal LockPickPuzzleCompletedSignal = new Signal();

		private readonly List<LockPinSlotView> _activePins = new List<LockPinSlotView>();
		private readonly HashSet<int> _pinsUp = new HashSet<int>();
		private bool _paused = true;
		private bool _animating;
		private bool _unlocked;

		public override void SetupPuzzleView(LockPickPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
		{
			this.scaleFactor = scaleFactor;

			SetBackground(config, sprites);

			// The container is drawn below the pins and the cover above them.
			if (config.ContainerLayer != null)
			{
				CreateGameObjectAndAttachImage(config.ContainerLayer, sprites, _containerLayerParent);
			}
			if (config.CoverLayer != null)
			{
				CreateGameObjectAndAttachImage(config.CoverLayer, sprites, _coverLayerParent);
			}
		}

		/// <summary>
		/// Uses the first numberOfPins pins, copying the last one at the same spacing when there are
		/// too few; the others are hidden.
		/// </summary>
		public void SetupPins(int numberOfPins)
		{
			var pins = new List<LockPinSlotView>();
			foreach (var pin in _pins)
			{
				if (pin != null)
				{
					pins.Add(pin);
				}
			}

			while (pins.Count > 0 && pins.Count < numberOfPins)
			{
				var last = pins[pins.Count - 1];
				var spacing = pins.Count > 1 ? last.transform.localPosition - pins[pins.Count - 2].transform.localPosition : Vector3.right * PinWidth(last);

				var copy = ((GameObject)Instantiate(last.gameObject)).GetComponent<LockPinSlotView>();
				copy.transform.SetParent(last.transform.parent, false);
				copy.transform.localPosition = last.transform.localPosition + spacing;
				copy.name = last.name + pins.Count;
				pins.Add(copy);
			}

			_activePins.Clear();
			for (var i = 0; i < pins.Count; i++)
			{
				pins[i].gameObject.SetActive(i < numberOfPins);
				if (i < numberOfPins)
				{
					pins[i].PinButtonClickedSignal.AddListener(HandlePinButtonClicked);
					_activePins.Add(pins[i]);
				}
			}
		}

		private static float PinWidth(LockPinSlotView pin)
		{
			var rectTransform = pin.transform as RectTransform;
			return rectTransform != null && rectTransform.rect.width > 0 ? rectTransform.rect.width : DEFAULT_PIN_WIDTH;
		}

		public override void StartPuzzle()
		{
			_paused = false;
		}

		public void Pause(bool pause)
		{
			_paused = pause;
		}

		private void HandlePinButtonClicked(LockPinSlotView pin)
		{
			var index = _activePins.IndexOf(pin);
			if (_paused || _animating || _unlocked || index < 0 || _pinsUp.Contains(index))
			{
				return;
			}

			PinClickedSignal.Dispatch(index);
		}

		/// <summary>
		/// Raises the pin; when it was the last one the lock opens and completion is dispatched.
		/// </summary>
		public void ShowPinCorrect(int index, bool unlocks)
		{
			_pinsUp.Add(index);
			if (unlocks)
			{
				_unlocked = true;
			}
			StartCoroutine(PinCorrectCoroutine(_activePins[index], unlocks));
		}

		private IEnumerator PinCorrectCoroutine(LockPinSlotView pin, bool unlocks)
		{
			_animating = true;
			pin.ShowClicked();
			yield return StartCoroutine(pin.MoveCoroutine(true));
			_animating = false;

			if (unlocks)
			{
				Unlock();
			}
		}

		/// <summary>
		/// Plays the misclick on the pin, then every raised pin drops back down.
		/// </summary>
		public void ShowPinWrong(int index)
		{
			_pinsUp.Clear();
			StartCoroutine(PinWrongCoroutine(_activePins[index]));
		}

		private IEnumerator PinWrongCoroutine(LockPinSlotView pin)
		{
			_animating = true;
			yield return StartCoroutine(pin.ShowMisclickCoroutine());

			var drops = new List<Coroutine>();
			foreach (var activePin in _activePins)
			{
				drops.Add(StartCoroutine(activePin.MoveCoroutine(false)));
			}
			foreach (var drop in drops)
			{
				yield return drop;
			}
			_animating = false;
		}

		/// <summary>
		/// Raises the pins in the given order one after another, then opens the lock.
		/// </summary>
		public void AutoComplete(IList<int> sequence)
		{
			_unlocked = true;
			StartCoroutine(AutoCompleteCoroutine(sequence));
		}

		private IEnumerator AutoCompleteCoroutine(IList<int> sequence)
		{
			// A running animation, such as pins dropping after a misclick, ends first.
			while (_animating)
			{
				yield return null;
			}

			foreach (var index in sequence)
			{
				if (index < 0 || index >= _activePins.Count || _pinsUp.Contains(index))
				{
					continue;
				}

				_pinsUp.Add(index);
				_activePins[index].ShowClicked();
				yield return StartCoroutine(_activePins[index].MoveCoroutine(true));
				yield return new WaitForSeconds(_autoCompletePinDelay);
			}

			Unlock();
		}

		private void Unlock()
		{
			foreach (var pin in _activePins)
			{
				pin.ShowWave();
			}
			LockPickPuzzleCompletedSignal.Dispatch();
		}
	}
}

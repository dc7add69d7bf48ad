using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	/// <summary>
	/// Comparison puzzle: the file holds the correct prints mixed with decoys. A print is dragged
	/// by its thumbnail; dropped within DistanceBuffer of the place of a correct print with the same
	/// sprite it is placed there, dropped on the mask or on another place it plays the incorrect
	/// effect, and dropped anywhere else it just goes back. Complete once every place is filled.
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class FingerprintsPuzzleView : BasePuzzleView<FingerprintsPuzzleConfig>
	{
		[SerializeField]
		private FingerprintFileView _fingerprintFile;

		[SerializeField]
		private Transform _alphaMaskContainer;

		[SerializeField]
		private Transform _correctFingerprintsContainer;

		[SerializeField]
		private float _autoCompleteStepDelay = 0.4f;

		/// <summary>
		/// True when a dropped print was placed, false when it was wrong.
		/// </summary>
		public Signal<bool> FingerprintDroppedSignal = new Signal<bool>();
		public Signal FingerprintsPuzzleCompletedSignal = new Signal();

		/// <summary>
		/// Largest distance, in layout pixels, between a drop and the place of its print.
		/// </summary>
		public float DistanceBuffer { get; set; }

		private readonly List<FingerprintPlace> _places = new List<FingerprintPlace>();
		private readonly List<FingerprintPartView> _placedParts = new List<FingerprintPartView>();
		private List<Sprite> _dealtSprites = new List<Sprite>();
		private LayerLayout _alphaMask;
		private FingerprintPartView _draggedPart;
		private bool _paused = true;
		private bool _finished;
		private bool _autoCompleting;

		public override void SetupPuzzleView(FingerprintsPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
		{
			this.scaleFactor = scaleFactor;

			SetBackground(config, sprites);

			_alphaMask = config.AlphaMask;
			if (_alphaMask != null && sprites.ContainsKey(_alphaMask.Id))
			{
				CreateGameObjectAndAttachImage(_alphaMask, sprites, _alphaMaskContainer);
			}

			// Each correct print is laid out at its place and shown once the print is placed.
			foreach (var layout in config.CorrectFingerprints.Where(l => sprites.ContainsKey(l.Id)))
			{
				var image = CreateGameObjectAndAttachImage(layout, sprites, _correctFingerprintsContainer);
				image.gameObject.SetActive(false);
				_places.Add(new FingerprintPlace { Layout = layout, Image = image });
			}

			var parts = _fingerprintFile.GetComponentsInChildren<FingerprintPartView>(true);
			foreach (var part in parts)
			{
				// Parts take presses through a PointerListener and dim through a CanvasGroup.
				if (part.GetComponent<PointerListener>() == null)
				{
					part.gameObject.AddComponent<PointerListener>();
				}
				if (part.GetComponent<CanvasGroup>() == null)
				{
					part.gameObject.AddComponent<CanvasGroup>();
				}
			}

			_dealtSprites = DealFingerprints(config, sprites, parts.Length);
			if (_dealtSprites.Count == parts.Length)
			{
				_fingerprintFile.SetupFingerprintFile(_dealtSprites);
			}
			_fingerprintFile.OnDown += HandlePartDown;
			_fingerprintFile.Blocked = true;
		}

		/// <summary>
		/// Part i gets sprite i: every correct print once, the rest filled with the puzzle's other
		/// sprites (the decoys), shuffled.
		/// </summary>
		private static List<Sprite> DealFingerprints(FingerprintsPuzzleConfig config, Dictionary<string, Sprite> sprites, int count)
		{
			var layoutIds = new HashSet<string>(config.Backgrounds.Select(b => b.Id));
			if (config.AlphaMask != null)
			{
				layoutIds.Add(config.AlphaMask.Id);
			}

			var correct = config.CorrectFingerprints.Where(l => sprites.ContainsKey(l.Id)).Select(l => sprites[l.Id]).ToList();
			layoutIds.UnionWith(config.CorrectFingerprints.Select(l => l.Id));

			var decoys = sprites.Where(s => !layoutIds.Contains(s.Key)).Select(s => s.Value).ToList();
			// Without decoys the correct prints are dealt again, so the file is still full.
			var fill = decoys.Count > 0 ? decoys : correct;

			var dealt = correct.Take(count).ToList();
			for (var i = 0; dealt.Count < count && fill.Count > 0; i++)
			{
				dealt.Add(fill[i % fill.Count]);
			}

			for (var i = dealt.Count - 1; i > 0; i--)
			{
				var j = UnityEngine.Random.Range(0, i + 1);
				var swap = dealt[i];
				dealt[i] = dealt[j];
				dealt[j] = swap;
			}
			return dealt;
		}

		public override void StartPuzzle()
		{
			Pause(false);
		}

		public void Pause(bool pause)
		{
			_paused = pause;
			if (pause)
			{
				ReturnDraggedPart();
			}
			UpdateBlocked();
		}

		private void UpdateBlocked()
		{
			_fingerprintFile.Blocked = _paused || _finished || _autoCompleting;
			// Placed prints stay out of play whatever the file's state.
			foreach (var part in _placedParts)
			{
				part.Active = false;
				part.ToggleActive(false);
			}
		}

		protected override void Update()
		{
			base.Update();

			if (_draggedPart != null)
			{
				_draggedPart.SetThumbGlobalPosition(Input.mousePosition);
			}
		}

		/// <summary>
		/// A part reports its press, and null for a release.
		/// </summary>
		private void HandlePartDown(FingerprintPartView part)
		{
			if (part == null)
			{
				DropDraggedPart(Input.mousePosition);
				return;
			}

			if (_paused || _finished || _autoCompleting || _draggedPart != null || _placedParts.Contains(part))
			{
				return;
			}

			_draggedPart = part;
			part.SwitchThumbnail(true);
			part.SetThumbGlobalPosition(Input.mousePosition);
			_fingerprintFile.HighlightPart(part, true);
		}

		private void DropDraggedPart(Vector3 dropPosition)
		{
			var part = _draggedPart;
			if (part == null)
			{
				return;
			}

			// Drop position in layout pixels, the units of the config.
			var layoutPosition = (Vector2)_correctFingerprintsContainer.InverseTransformPoint(dropPosition) / scaleFactor;
			var place = _places
				.Where(p => p.Part == null && Vector2.Distance(p.Layout.Origin, layoutPosition) <= DistanceBuffer)
				.OrderBy(p => Vector2.Distance(p.Layout.Origin, layoutPosition))
				.FirstOrDefault();

			if (place != null && place.Layout.Id == SpriteName(part))
			{
				Place(part, place);
				FingerprintDroppedSignal.Dispatch(true);
				return;
			}

			ReturnDraggedPart();

			var maskPosition = (Vector2)_alphaMaskContainer.InverseTransformPoint(dropPosition) / scaleFactor;
			if (place != null || (_alphaMask != null && _alphaMask.Rect.Contains(maskPosition)))
			{
				part.PlayIncorrectEffect();
				FingerprintDroppedSignal.Dispatch(false);
			}
		}

		private void ReturnDraggedPart()
		{
			var part = _draggedPart;
			if (part == null)
			{
				return;
			}

			_draggedPart = null;
			part.ResetThumbnailPosition();
			part.SwitchThumbnail(false);
			_fingerprintFile.HighlightPart(part, false);
			UpdateBlocked();
		}

		private string SpriteName(FingerprintPartView part)
		{
			return part.Id < _dealtSprites.Count ? _dealtSprites[part.Id].name : null;
		}

		private void Place(FingerprintPartView part, FingerprintPlace place)
		{
			if (_draggedPart == part)
			{
				_draggedPart = null;
				_fingerprintFile.HighlightPart(part, false);
			}

			place.Part = part;
			_placedParts.Add(part);
			part.Snapping = true;
			part.ResetThumbnailPosition();
			part.SwitchThumbnail(false);
			place.Image.gameObject.SetActive(true);

			if (_places.All(p => p.Part != null))
			{
				_finished = true;
			}
			UpdateBlocked();

			if (_finished)
			{
				FingerprintsPuzzleCompletedSignal.Dispatch();
			}
		}

		/// <summary>
		/// Places the missing prints one after another.
		/// </summary>
		public void AutoComplete()
		{
			ReturnDraggedPart();
			_autoCompleting = true;
			UpdateBlocked();
			StartCoroutine(AutoCompleteCoroutine());
		}

		private IEnumerator AutoCompleteCoroutine()
		{
			foreach (var place in _places.Where(p => p.Part == null).ToList())
			{
				yield return new WaitForSeconds(_autoCompleteStepDelay);

				var part = _fingerprintFile.GetComponentsInChildren<FingerprintPartView>(true)
					.FirstOrDefault(p => !_placedParts.Contains(p) && SpriteName(p) == place.Layout.Id);

				if (part != null)
				{
					Place(part, place);
				}
				else
				{
					// A print that was never dealt still shows at its place.
					place.Image.gameObject.SetActive(true);
				}
			}

			if (!_finished)
			{
				_finished = true;
				UpdateBlocked();
				FingerprintsPuzzleCompletedSignal.Dispatch();
			}
		}

		private class FingerprintPlace
		{
			public LayerLayout Layout;
			public Image Image;
			public FingerprintPartView Part;
		}
	}
}

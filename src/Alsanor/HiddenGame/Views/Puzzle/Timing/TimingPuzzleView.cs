/*
 * Builds the timing puzzle from its config and runs its targets in sequence. SetupPuzzleView
 * creates one target view per configured target, each with hidden start and final image groups,
 * and queues them in config order; ActivateNextTarget hands the next one to the crosshair. A
 * pointer press fires the crosshair unless paused. When TargetDestroyedSignal arrives, the view
 * hides the crosshair, completes the puzzle if the queue is empty, then reveals the final images
 * before activating the next target. Background copies pulse in scale and alpha through looping
 * DOTween sequences, staggered across containers and played or paused by ToggleEffect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;
using strange.extensions.signal.impl;

using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	public class TimingPuzzleView : BasePuzzleView<TimingPuzzleConfig> {

		[SerializeField] private float _effectTweenLength = 0.5f;
		[SerializeField] private float  _delayShowFinalImage = 0f;

		[SerializeField] private TimingPuzzleCrosshair _crosshair;
		[SerializeField] private Transform _targetsContainer;

		[SerializeField] private RectTransform[] _effectBackgroundContainer;
		[SerializeField] private Vector3 _effectScaleTo = new Vector3(1.2f,1.2f,1.2f);
		[SerializeField] private float _effectAlphaTo;
		/// <summary>
		/// Set by Pause; while true, pointer presses do not fire.
		/// </summary>
		private bool _paused;

		/// <summary>
		/// Filled as each TweenContainer coroutine starts, so ToggleEffect only reaches sequences
		/// created by then.
		/// </summary>
		private List<Sequence> _tweenSequences = new List<Sequence>();

		public Signal TimingPuzzleCompletedSignal = new Signal();
		
		private Queue<TimingPuzzleTargetView> _targets = new Queue<TimingPuzzleTargetView>();

		public bool ToggleEffect{
			set {
				foreach (var tweenSequence in _tweenSequences.Where(t=>t!=null)) {
					if (value)
						tweenSequence.Play();
					else
						tweenSequence.Pause();
				}
			}
		}

		protected override void Start(){
			base.Start();
			_crosshair.TargetDestroyedSignal.AddListener(TargetDestroyed);

			gameObject.AddComponent<PointerListener>().onDown.AddListener(a =>{
				if (!_paused) {
					_crosshair.FireOnTarget();
				}
			});

			// Crosshairs and effect stay off until the mediator's StartGame turns them on.
			ToggleCrosshairs(false);
			ToggleEffect = false;
		}

		private void TargetDestroyed(TimingPuzzleTargetView target){
            _crosshair.gameObject.SetActive(false);

			// An empty queue here means the destroyed target was the last one, so completion is
			// signalled before its final images appear and ActivateNextTarget then does nothing.
			if (_targets.IsNullOrEmptyCollection()) {
				CompletePuzzle();
			}
			target.Complete(_delayShowFinalImage, ActivateNextTarget);
		}

		public override void SetupPuzzleView(TimingPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor){
			this.scaleFactor = scaleFactor;

			SetBackground(config, sprites, null);
			foreach (RectTransform backGroundTransform in _effectBackgroundContainer) {
				SetBackground(config, sprites, backGroundTransform);
			}
			SetupBackgroundEffect();

			config.PuzzleTargets.ForEach(puzzleTarget =>{
				CreatePuzzleTarget(puzzleTarget, sprites);
			});
		}

		private void CreatePuzzleTarget(TimingPuzzleTargetLayout puzzleTarget, Dictionary<string, Sprite> sprites){
			TimingPuzzleTargetView targetView = _targetsContainer.CreateChildGameObjectWithComponent<TimingPuzzleTargetView>();

			targetView.StartImagesContainer = CreateTargetImages(puzzleTarget.TargetLayoutsStart, sprites, targetView.transform);
			targetView.FinalImagesContainer = CreateTargetImages(puzzleTarget.TargetLayoutsFinal, sprites, targetView.transform);
			// The layout origin is scaled by the same factor as the images so the crosshair lands
			// on the scaled target.
			targetView.CrosshairTarget = puzzleTarget.Target.Origin * scaleFactor;
				
            _targets.Enqueue(targetView);
		}
		
		private CanvasGroup CreateTargetImages(List<LayerLayout> targetLayouts, Dictionary<string, Sprite> sprites, Transform parent){
			CanvasGroup targetImagesContainer = parent.CreateChildGameObjectWithComponent<CanvasGroup>();

			foreach (var targetLayout in targetLayouts) {
				CreateGameObjectAndAttachImage(targetLayout, sprites, targetImagesContainer.transform);
			}
			// Both groups start hidden; ActivateNextTarget shows the start group and the target's
			// Complete shows the final group.
			targetImagesContainer.gameObject.SetActive(false);

			return targetImagesContainer;
		}
		
		public void ToggleCrosshairs(bool status){
			_crosshair.EnableCrosshairs(status);
		}

		public void Pause(bool status, bool hideTimingPuzzleCrosshair){
			_paused = status;
			_crosshair.PausAnimations(status, hideTimingPuzzleCrosshair);
		}

		public void ActivateNextTarget(){
			if (!_targets.IsNullOrEmptyCollection()) {
				_crosshair.gameObject.SetActive(true);
				_crosshair.Target = _targets.Dequeue();
				_crosshair.Target.StartImagesContainer.gameObject.SetActive(true);
			}
		}

		private void SetupBackgroundEffect(){
			for (int i = 0; i < _effectBackgroundContainer.Length; i++) {
				var effectImage = _effectBackgroundContainer[i];
				// Staggers containers evenly over one pulse: with four containers and length 0.5,
				// delays are 0, 0.125, 0.25 and 0.375 seconds.
				var delay = i*(_effectTweenLength/_effectBackgroundContainer.Length);
				Job.make(TweenContainer(effectImage, delay), null, true, -1f);
			}
		}

		private IEnumerator TweenContainer(RectTransform effectContainer, float delay){
			yield return new WaitForSeconds(delay);
			while (true){
				// Scale and alpha tweens are joined so they run together, each taking half the
				// pulse length.
				Tweener scaleTween = effectContainer.DOScale(_effectScaleTo, _effectTweenLength/2).SetEase(Ease.Linear).SetAutoKill(false);
				var group = effectContainer.gameObject.GetComponent<CanvasGroup>();
				Tweener alphaTween = DOTween.To(x => group.alpha = x, 1, _effectAlphaTo, _effectTweenLength/2).SetEase(Ease.Linear).SetAutoKill(false);
				Sequence feedbackSequence = DOTween.Sequence();
				feedbackSequence.Append(scaleTween);
				feedbackSequence.Join(alphaTween);
				_tweenSequences.Add(feedbackSequence);
				while(true) {
					feedbackSequence.SetLoops(-1);  
					yield return null;
				}
			}
		}

		private void CompletePuzzle(){
			_finished = true;
			TimingPuzzleCompletedSignal.Dispatch();
		}

		public void AutoComplete(){
			StartCoroutine(AutocompleteCoroutine());
		}

		/// <summary>
		/// Set by CompletePuzzle; it ends the autocomplete loop.
		/// </summary>
		bool _finished ;

		private IEnumerator AutocompleteCoroutine(){
			// Blocking interaction makes CanFire false, so taps and the on-target slowdown stop
			// while AutoShootCoroutine drives the stages.
			_crosshair.InteractionBlocked = true;
			while (!_finished) {
				// Outside End, shoots the current target until it is destroyed; at End, waits a
				// frame for the next target to be assigned.
				if (!_crosshair.IsEndStage) {
					yield return StartCoroutine(_crosshair.AutoShootCoroutine());
				} else{
					yield return null;
				}
			}
		}

	}
}

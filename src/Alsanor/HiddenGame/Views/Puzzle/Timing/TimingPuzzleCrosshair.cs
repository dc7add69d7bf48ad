/*
 * Drives a two-step aiming crosshair over one target through the Stage setter, which moves Start,
 * Hit, End and resets both crosshair colliders on every step. In Start and Hit one collider sweeps
 * across the target, and its Collision signal, wired up through ActiveCrosshair, sets OnTarget,
 * which tints the image and lets Update slow the sweep. FireOnTarget advances the stage when on
 * target; otherwise it plays the miss animation, fades and restarts the active crosshair, and
 * speeds up the grow animation. End plays the bullet animation and dispatches
 * TargetDestroyedSignal, and assigning Target starts again at Start. PausAnimations and
 * _animationPaused freeze the animation states and the coroutines that wait on them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	public class TimingPuzzleCrosshair : BaseView{
		/// <summary>
		/// Member order matters: FireOnTarget and AutoShootCoroutine advance with Stage + 1, so
		/// Start goes to Hit and Hit goes to End.
		/// </summary>
		private enum CrosshairStage{
			Start,
			Hit,
			End
		}

		[SerializeField]
		private Color _onTargetColor = Color.green;
		[SerializeField] private RectTransform _crosshairHit;

		[SerializeField]
		private TimingPuzzleCrosshairCollider _crosshair1;
		[SerializeField]
		private TimingPuzzleCrosshairCollider _crosshair2;

		[SerializeField]
		private float _growSpeed = 0.01f;
		[SerializeField]
		private float _growSpeedAcceleration = 1.5f;
		[SerializeField]
		private float _crosshairSpeed = 1.5f;
		[SerializeField]
		private float _slowdownFactorInTargetArea = 0.5f;
		/// <summary>
		/// Base sweep speed stored by RunCrosshairAnimation; Update rescales the active crosshair's
		/// states from it every frame.
		/// </summary>
		private float _currentSpeed = 0;

		[SerializeField]
		private Animation _crosshairAnimation;
		[SerializeField]
		private AnimationClip _crosshairHitAnimation;
		[SerializeField]
		private AnimationClip _crosshairMissclickAnimation;
		[SerializeField]
		private AnimationClip _crosshairFadingAnimation;
		[SerializeField]
		private Animation _crosshairGrowOverTime;
		[SerializeField]
		private Animation _bulletAnimation;
		/// <summary>
		/// While true, ProcessStageHit and ResetActiveCrosshairCoroutine keep waiting even after
		/// their clip has stopped.
		/// </summary>
		private bool _animationPaused = false;
		/// <summary>
		/// Raised during the fade after a miss so CanFire is false until the crosshair restarts.
		/// </summary>
		private bool _fireDisabled = false;
		/// <summary>
		/// Set at End and cleared when a new Target is assigned; it ends the AutoShootCoroutine
		/// loop.
		/// </summary>
		private bool _targetDestroyed;

		public Signal<TimingPuzzleTargetView> TargetDestroyedSignal = new Signal<TimingPuzzleTargetView>();
		
		private TimingPuzzleCrosshairCollider _activeCrosshair;

		/// <summary>
		/// Moving the Collision listener here means only the current collider can change OnTarget;
		/// assigning null just unsubscribes the old one.
		/// </summary>
		private TimingPuzzleCrosshairCollider ActiveCrosshair{
			get { return _activeCrosshair; }
			set {
				if (_activeCrosshair != null) {
					_activeCrosshair.Collision.RemoveListener(HandleCrosshairCollision);
				}

				_activeCrosshair = value;

				if (_activeCrosshair != null) {
					_activeCrosshair.Collision.AddListener(HandleCrosshairCollision);
				}
			}
		}

		private TimingPuzzleTargetView _target;
		public TimingPuzzleTargetView Target{
			get { return _target; }
			set{
				_target = value;
				// The value must be non-null; the crosshair is moved onto the target's point
				// before the Start stage runs.
				transform.localPosition = _target.CrosshairTarget ;
				Stage = CrosshairStage.Start;
				_targetDestroyed = false;
			}
		}

		private CrosshairStage _stage;
		/// <summary>
		/// The setter runs the stage handler even when the value is unchanged, which
		/// EnableCrosshairs relies on to replay the current stage.
		/// </summary>
		private CrosshairStage Stage{
			get { return _stage; }
			set{
				_stage = value;
				switch (_stage) {
				case CrosshairStage.Start:
					ProcessStageStart();
					break;
				case CrosshairStage.Hit:
					// Hit runs as a coroutine because it must wait for the hit animation before
					// switching to the second crosshair.
					StartCoroutine(ProcessStageHit());
					break;
				case CrosshairStage.End:
					ProcessStageEnd();
					break;
				}
			}
		}

		public bool IsEndStage{
			get { return Stage == CrosshairStage.End; }
		}

		private void ProcessStageStart(){
			ResetCrosshairs();
			_crosshairHit.gameObject.SetActive(true);
			
			// Restores the base grow speed, dropping any acceleration from misses on the previous
			// target.
			_crosshairGrowOverTime[_crosshairGrowOverTime.clip.name].speed = _growSpeed;
			_crosshairGrowOverTime.Play();

			SetActiveCrosshair(_crosshair1);
		}

		private IEnumerator ProcessStageHit(){
			ResetCrosshairs();

			_crosshair1.gameObject.SetActive(true);
			_crosshair1.animation.Stop();
			_crosshairHit.gameObject.SetActive(true);
			
			_crosshairAnimation.clip = _crosshairHitAnimation;
			_crosshairAnimation.Rewind();
			_crosshairAnimation.Play();

			// Waits while the hit clip plays and also while paused, because a paused state is
			// disabled rather than stopped.
			while (_animationPaused || _crosshairAnimation.isPlaying) {
				yield return null;
			}

			// Rewinding restarts the grow animation for the second crosshair instead of continuing
			// from where the first left off.
			_crosshairGrowOverTime.Rewind();
			_crosshairGrowOverTime[_crosshairGrowOverTime.clip.name].speed = _growSpeed;
			_crosshairGrowOverTime.Play();

			SetActiveCrosshair(_crosshair2);
		}
		
		private void ProcessStageEnd(){
			ResetCrosshairs();

			_bulletAnimation.Play();
			TargetDestroyedSignal.Dispatch(Target);
			_targetDestroyed = true;

		}

		private void SetActiveCrosshair(TimingPuzzleCrosshairCollider crosshair){
			ActiveCrosshair = crosshair;
			ActiveCrosshair.gameObject.SetActive(true);
			RunCrosshairAnimation(ActiveCrosshair, true, _crosshairSpeed);
		}
		
		private void RunCrosshairAnimation(TimingPuzzleCrosshairCollider crosshair, bool playAnimate, float speed){
			if (crosshair != null) {
				_currentSpeed = speed;
				// Clearing OnTarget after ActiveCrosshair is set resets the tint on the new
				// crosshair, so each sweep starts white.
				OnTarget = false;
				Animation crosshairAnim = crosshair.animation;
				SetSpeedOfAnimation(crosshairAnim, speed);
				crosshairAnim.Play(crosshairAnim.clip.name);
			}
		}

		private void SetSpeedOfAnimation(Animation animation, float speed){
			// Applies the speed to every state in the Animation, the fading clip included, not
			// just the default clip.
			foreach (AnimationState state in animation){
				state.speed = speed;
			}
		}
		
		private void ResetCrosshairs(){
			ResetCrosshairAnimations();
			_crosshair1.gameObject.SetActive(false);
			_crosshair2.gameObject.SetActive(false);
			_crosshairHit.gameObject.SetActive(false);

			// Also unsubscribes the previous collider, so a stopped crosshair can no longer toggle
			// OnTarget.
			ActiveCrosshair = null;
		}

		private void ResetCrosshairAnimations(){
			_crosshair1.animation.Stop();
			_crosshair2.animation.Stop();
		}
		
		/// <summary>
		/// Pausing disables the animation states so they hold their pose; alpha drops to 0 only
		/// when both status and hide are true, and unpausing always restores 1.
		/// </summary>
		public void PausAnimations(bool status, bool hide = false){
			_animationPaused = status;
			if (ActiveCrosshair != null) {
				ActiveCrosshair.animation[ActiveCrosshair.animation.clip.name].enabled = !status;
				ActiveCrosshair.animation[_crosshairFadingAnimation.name].enabled = !status;
			}
			_crosshairAnimation[_crosshairMissclickAnimation.name].enabled = !status;
			_crosshairAnimation[_crosshairHitAnimation.name].enabled = !status;
			_crosshairGrowOverTime[_crosshairGrowOverTime.clip.name].enabled = !status;
			GetComponent<CanvasGroup>().alpha = status && hide ? 0f : 1f;
		}

		public void EnableCrosshairs(bool status){
			if (!status) {
				ResetCrosshairs();
			} else{
				// Re-enabling replays the current stage from its beginning; in Hit, for example,
				// the hit animation runs again before the second crosshair starts.
				Stage = _stage;
			}
		}

		protected override void Update(){
			if (CanFire) {
				Animation crosshairAnim = ActiveCrosshair.animation;
				var speedSlowdown = 1f;
				if (OnTarget) {
					speedSlowdown = _slowdownFactorInTargetArea;
				}
				// With _currentSpeed 1.5 and a slowdown factor of 0.5, the sweep runs at 0.75
				// while on target and at 1.5 elsewhere.
				SetSpeedOfAnimation(crosshairAnim, _currentSpeed * speedSlowdown);
			}
		}

		private void HandleCrosshairCollision(bool enter){
			OnTarget = enter;
		}

		public bool InteractionBlocked { get; set; }

		private bool CanFire{
			// Firing needs no fade in progress, a stage before End, a crosshair in use and
			// interaction not blocked.
			get { return !_fireDisabled && Stage != CrosshairStage.End && ActiveCrosshair != null && !InteractionBlocked; }
		}

		private bool _onTarget;

		private bool OnTarget{
			get { return _onTarget; }
			set{
				// The colour is only rewritten on a real change, green while on target and white
				// otherwise.
				if (_onTarget != value) {
					_onTarget = value;
					if (ActiveCrosshair != null) {
						ActiveCrosshair.CrosshairImage.color = _onTarget ? _onTargetColor : Color.white;
					}
				}
			}
		}

		private IEnumerator ResetActiveCrosshairCoroutine(){
			_fireDisabled = true;
			ActiveCrosshair.animation.Stop();
			// Blending the fade clip to full weight over zero seconds shows it at once after Stop.
			ActiveCrosshair.animation.Blend(_crosshairFadingAnimation.name, 1, 0f);
			while (_animationPaused || ActiveCrosshair.animation.IsPlaying(_crosshairFadingAnimation.name)) {
				yield return null;
			}
			_fireDisabled = false;
			// Play with no name restarts the crosshair's default clip once the fade has finished.
			ActiveCrosshair.animation.Play();
		}

		public void FireOnTarget(){
			if (!CanFire) {
				return;
			}
			if (OnTarget) {
				Stage = Stage + 1;
			} else {
				StartCoroutine(ResetActiveCrosshairCoroutine());
				// Each miss compounds the grow speed: 0.01 becomes 0.015, then 0.0225 with the
				// default factor of 1.5.
				_crosshairGrowOverTime[_crosshairGrowOverTime.clip.name].speed *= _growSpeedAcceleration;
				_crosshairAnimation.clip = _crosshairMissclickAnimation;
				_crosshairAnimation.Rewind();
				_crosshairAnimation.Play();
			}
			// On a hit, the new stage's RunCrosshairAnimation has already cleared it; on a miss
			// this resets the tint.
			OnTarget = false;
		}

		/// <summary>
		/// Fires automatically whenever the crosshair touches the target, ignoring CanFire, until
		/// End sets _targetDestroyed.
		/// </summary>
		public IEnumerator AutoShootCoroutine(){
			while (!_targetDestroyed) {
				while (!OnTarget) {
					yield return null;
				}
				Stage = Stage + 1;
				OnTarget = false;
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Model.HOGame
{
	/// <summary>
	/// State of one hidden-object round: the objects to find, the score with its combo multiplier
	/// and the values before the round that the end screen and the map animate from. The commands
	/// decide the scoring; the model keeps the time and lets the combo run out.
	/// </summary>
	public class HOGameModel
	{
		private readonly List<HOContainer> _foundObjects = new List<HOContainer>();
		private readonly List<Reward> _rewards = new List<Reward>();

		public HOGameModel()
		{
			HiddenObjectsToFind = new List<HOContainer>();
			HiddenObjectsToShow = new List<HOContainer>();
			Clues = new List<ClueContainer>();
		}

		public Scene Scene { get; set; }

		/// <summary>
		/// The task the round was started for; null in free play.
		/// </summary>
		public ITask Task { get; set; }

		/// <summary>
		/// The badge task the player plays towards, shown on the end screen.
		/// </summary>
		public ITask TaskToGrindFor { get; set; }

		public bool HasTaskToGrindFor
		{
			get { return TaskToGrindFor != null; }
		}

		public int MissingGrindForNextTask
		{
			get { return HasTaskToGrindFor ? TaskToGrindFor.MissingGrind : 0; }
		}

		public bool CanDoTaskGrindedFor
		{
			get { return HasTaskToGrindFor && TaskToGrindFor.MissingGrind <= 0; }
		}

		/// <summary>
		/// The slots of the HUD; an empty slot is null.
		/// </summary>
		public HOContainer[] ActiveObjects { get; set; }

		public List<HOContainer> HiddenObjectsToFind { get; set; }

		public List<HOContainer> HiddenObjectsToShow { get; set; }

		public List<ClueContainer> Clues { get; set; }

		public List<HOContainer> FoundObjects
		{
			get { return _foundObjects; }
		}

		/// <summary>
		/// Objects still waiting for a free slot, in the order they are to be found. An object
		/// listed twice is found once.
		/// </summary>
		public IEnumerable<HOContainer> HiddenObjectsToActivate
		{
			get
			{
				return HiddenObjectsToFind.Distinct()
					.Where(ho => !_foundObjects.Contains(ho) && (ActiveObjects == null || !ActiveObjects.Contains(ho)));
			}
		}

		public bool AllObjectsFound
		{
			get { return HiddenObjectsToFind.All(ho => _foundObjects.Contains(ho)); }
		}

		public bool Paused { get; set; }

		public float ElapsedTimeInSeconds { get; private set; }

		/// <summary>
		/// 0 before the first find and after a combo ran out; each find raises it up to 6.
		/// </summary>
		public int ScoreMultiplier { get; set; }

		public float ScoreMultiplierRemainingTime { get; set; }

		/// <summary>
		/// Share of the current multiplier's time already used, from 0 to 1.
		/// </summary>
		public float ScoreMultiplierRemainingProgress
		{
			get
			{
				float duration = MultiplierDuration;
				return duration > 0 ? 1f - ScoreMultiplierRemainingTime / duration : 1f;
			}
		}

		public int BaseScore { get; set; }

		public int TimeScore { get; set; }

		public int AccuracyScore { get; set; }

		public int LastPlayScore
		{
			get { return BaseScore + TimeScore + AccuracyScore; }
		}

		public bool IsHighScore { get; set; }

		public int MissedClicks { get; set; }

		public int HintsUsed { get; set; }

		public int SuperHintsUsed { get; set; }

		public int StartingMastery { get; set; }

		public float StartingMasteryProgress { get; set; }

		public int StartingBadges { get; set; }

		public int PreviousTotalScore { get; set; }

		/// <summary>
		/// True once a finished round added points to a scene that was not yet mastered.
		/// </summary>
		public bool MasteryProgressIncreased
		{
			get
			{
				return Scene != null && StartingMastery < Scene.MaxPossibleMastery &&
					   Scene.Progress.TotalScore > PreviousTotalScore;
			}
		}

		/// <summary>
		/// Random drops of the round, granted when it is finished.
		/// </summary>
		public List<Reward> Rewards
		{
			get { return _rewards; }
		}

		public string randomRewardObjectId { get; set; }

		public string puzzlePieceRewardObjectId { get; set; }

		/// <summary>
		/// Listens to the frame tick. Time runs only while the round is not paused, and a combo
		/// whose time is used up ends.
		/// </summary>
		public void UpdateElapsedTime(float deltaTime)
		{
			if (Paused)
			{
				return;
			}

			ElapsedTimeInSeconds += deltaTime;

			if (ScoreMultiplier > 0)
			{
				ScoreMultiplierRemainingTime -= deltaTime;
				if (ScoreMultiplierRemainingTime <= 0)
				{
					ScoreMultiplierRemainingTime = 0;
					ScoreMultiplier = 0;
				}
			}
		}

		private float MultiplierDuration
		{
			get
			{
				float[] durations = HOConstants.DEFAULT_MULTIPLIER_DURATIONS;
				if (ScoreMultiplier < 1 || durations == null || durations.Length == 0)
				{
					return 0;
				}

				return durations[System.Math.Min(ScoreMultiplier, durations.Length) - 1];
			}
		}
	}
}

/*
 * Keeps a per-task count of found puzzle pieces in the episode progress's PuzzlePiecesFound list,
 * at the slot given by the task's Index. It completes the task once that count reaches
 * PuzzlePiecesToFind, and setting the count writes the slot before trying a normal completion.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using System.Collections.Generic;
    using LitJson;
    using Setting;

    public class FindPuzzlePiecesTaskProgress : TaskProgress<FindPuzzlePiecesTask>
    {
        public FindPuzzlePiecesTaskProgress() {}

        public int PuzzlePiecesFound
        {
            get
            {
                // Without a linked task or episode, or when the list is shorter than Index + 1,
                // the count reads as 0.
                if (Task == null || Task.Episode == null || Task.Episode.Progress.PuzzlePiecesFound.Count <= Task.Index)
                {
                    return 0;
                }

                return Task.Episode.Progress.PuzzlePiecesFound[Task.Index];
            }

            set
            {
                UpdatePuzzlePiecesFoundOnEpisodeProgress(value);
                Complete(false);
            }
        }

        public override bool CanBeCompleted
        {
            get
            {
                return PuzzlePiecesFound >= Task.PuzzlePiecesToFind;
            }
        }

        public override void Reset()
        {
            base.Reset();
            UpdatePuzzlePiecesFoundOnEpisodeProgress(-PuzzlePiecesFound);
            // Leaves the slot at 0 and makes a fresh completion attempt, which only succeeds when
            // PuzzlePiecesToFind is 0 or less.
            PuzzlePiecesFound = 0;
        }

        private void UpdatePuzzlePiecesFoundOnEpisodeProgress(int value)
        {
            if (Task == null || Task.Episode == null)
            {
                return;
            }

            List<int> list = Task.Episode.Progress.PuzzlePiecesFound;
            // Pads with zeros so that Index is valid: Index 3 on a list of length 1 appends three
            // zeros first.
            while (list.Count <= Task.Index)
            {
                list.Add(0);
            }

            list[Task.Index] = value;
        }
    }
}

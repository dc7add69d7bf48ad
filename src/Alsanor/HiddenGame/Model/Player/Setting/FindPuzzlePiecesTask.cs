/*
 * A bonus-category task on a Scene that counts puzzle pieces found against a target. Its Id
 * appends Index to the base id, so several such tasks can share one base id. The name and button
 * keys are fixed strings, and the category setter ignores writes.
 */
using System;
using LitJson;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class FindPuzzlePiecesTask : BaseTask<FindPuzzlePiecesTaskProgress, Scene>
    {
        public int Index;
        public int PuzzlePiecesToFind;

        public FindPuzzlePiecesTask()
            : base()
        {
        }

        public override string Id
        {
            get
            {
                // Example: base id "scene1" with Index 2 reads back as "scene1.2"; the setter
                // stores the raw value, so a read differs from what was written.
                return string.Format("{0}.{1}", base.Id, Index);
            }
            set
            {
                base.Id = value;
            }
        }

        [NotLocalized]
        public override int MissingGrind
        {
            get
            {
                // Example: 5 to find with 3 found gives 2; once the task is completed the result
                // is 0 whatever the counts are.
                return Progress.Completed ? 0 : PuzzlePiecesToFind - Progress.PuzzlePiecesFound;
            }
        }

        [NotLocalized]
        public override string ButtonKey
        {
            get
            {
                return string.Format("{0}.Button", NameKey);
            }
        }

        [NotLocalized]
        public override string NameKey
        {
            get
            {
                return "bonusmission.journal.puzzlemission.findpiece";
            }
        }

        [NotLocalized]
        public override TaskCategory TaskCategory
        {
            get
            {
                return TaskCategory.Bonus;
            }
            set
            {
            }
        }
    }
}

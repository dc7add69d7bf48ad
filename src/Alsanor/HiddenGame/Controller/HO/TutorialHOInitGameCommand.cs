/*
 * Sets up the tutorial hidden-object round. ProcessObjectsToFind pulls the koala and redrose
 * containers out of the scene's candidate set, tops the list up with random picks and then appends
 * the clues. ProcessObjectsToActivate later picks four of those objects to show, again putting
 * koala and redrose first. Both go through SelectAndMoveItemFromSrcToDestList, which lowers the
 * shared counter only when it finds the id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Controller.HO
{
    public class TutorialHOInitGameCommand : HOInitGameCommand
    {
        protected override void ProcessObjectsToFind(List<HOContainer> hiddenObjectsSet)
        {
            // Slots left for plain objects once the clues are reserved. For example, 10 to find
            // with 2 clues gives 8; koala and redrose take one each, leaving 6 random picks.
            int amountToActive = Scene.HiddenObjectsToFind - HOGameModel.Clues.Count;
            HOGameModel.HiddenObjectsToFind = new List<HOContainer>();
            SelectAndMoveItemFromSrcToDestList(hiddenObjectsSet, HOGameModel.HiddenObjectsToFind, "koala", ref amountToActive);
            SelectAndMoveItemFromSrcToDestList(hiddenObjectsSet, HOGameModel.HiddenObjectsToFind, "redrose", ref amountToActive);

            while (amountToActive > 0 && hiddenObjectsSet.Count > 0)
            {
                HOGameModel.HiddenObjectsToFind.Add(hiddenObjectsSet.RandomElement(true));
                --amountToActive;
            }

            // Clues go last and are not counted against amountToActive; Cast throws if a clue is
            // not an HOContainer.
            HOGameModel.HiddenObjectsToFind.AddRange(HOGameModel.Clues.Cast<HOContainer>());
        }

        protected override void ProcessObjectsToActivate()
        {
            const int ArrowsToShow = 4;
            int amountToActive = ArrowsToShow;

            List<HOContainer> activeObjects = new List<HOContainer>();
            SelectAndMoveItemFromSrcToDestList(HOGameModel.HiddenObjectsToFind, activeObjects, "koala", ref amountToActive, false);
            SelectAndMoveItemFromSrcToDestList(HOGameModel.HiddenObjectsToFind, activeObjects, "redrose", ref amountToActive, false);

            // Fills the remaining slots from objects not already chosen; if koala and redrose used
            // up all four, Take gets zero and adds nothing.
            activeObjects.AddRange(HOGameModel.HiddenObjectsToFind.Where(hoc => !activeObjects.Contains(hoc)).Take(amountToActive));
            activeObjects.Shuffle();
            HOGameModel.ActiveObjects = activeObjects.ToArray();
        }

        private void SelectAndMoveItemFromSrcToDestList(List<HOContainer> srcList, List<HOContainer> destList, string itemId, ref int amountToActivate, bool removeFromOldList = true)
        {
            // Matches Id exactly and takes only the first match; when there is none, nothing is
            // added and the counter is unchanged.
            var selectedItem = srcList.Find(hoc => hoc.Id == itemId);
            if (selectedItem != null)
            {
                destList.Add(selectedItem);
                if (removeFromOldList)
                    srcList.Remove(selectedItem);

                --amountToActivate;
            }
        }   
    }
}

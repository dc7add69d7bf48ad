using System;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// A clue placed in the scene. While CoveredBy names an item, that item lies on top of the
    /// clue; finding the item clears it.
    /// </summary>
    [Serializable]
    public class ClueContainer : HOContainer
    {
        public string CoveredBy;
    }
}

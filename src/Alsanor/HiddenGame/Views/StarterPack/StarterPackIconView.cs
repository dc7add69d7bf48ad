/*
 * Shows the starter pack's remaining time on an icon by formatting the given span with
 * ToSimpleString.
 */
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using System;

namespace Alsanor.HiddenGame.Views.StarterPack
{
    public class StarterPackIconView : View
    {
        public Text labelTime;
        public Button button;

        public void SetTime(TimeSpan timeSpan)
        {
            labelTime.text = timeSpan.ToSimpleString();
        }
    }
}

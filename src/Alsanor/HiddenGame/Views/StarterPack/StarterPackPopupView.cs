/*
 * Holds the starter pack popup's buy and nag panels, which the mediator drives, and toggles the
 * loading overlay while a purchase is pending.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.StarterPack
{
    public class StarterPackPopupView : View
    {
        public AStarterPackView panelBuy;
        public AStarterPackView panelNag;
        public GameObject panelLoadingAnimation;

        public void ShowLoadingAnimation(bool state)
        {
            panelLoadingAnimation.SetActive(state);
        }
    }
}

/*
 * Holds the free gift texts that the mediator fills in and turns the single button's clicks into
 * ButtonClickedSignal.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

namespace Alsanor.HiddenGame.Views
{
    public class FreeGiftView : View
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        public Text TextDescription;

        [SerializeField]
        public Text TextAmount;

        public Signal ButtonClickedSignal = new Signal();

        protected override void Start()
        {
            // Wired in Start, so clicks are sent only after the component has started.
            button.onClick.AddListener(() => {
                ButtonClickedSignal.Dispatch();
            });
        }
    }
}

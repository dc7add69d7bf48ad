/*
 * Test view that raises the injected player's Energy by one every two seconds, starting one second
 * after Start, so top bar updates can be watched.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.mediation.impl;
using strange.extensions.injector;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestTopBarUpdating : View
    {

        [Inject]
        public Player Player { get; set; }

        protected override void Start()
        {
            base.Start();
            InvokeRepeating("UpdateEnergy", 1, 2);
        }

        private void UpdateEnergy()
        {
            Player.Energy ++;
        }

    }
}

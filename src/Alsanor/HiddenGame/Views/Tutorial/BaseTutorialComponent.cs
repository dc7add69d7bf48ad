/*
 * Base for tutorial UI parts. Subclasses set themselves up for a given tutorial step and reset,
 * and they expose TutorialPerformedSignal for listeners.
 */
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

using Alsanor.HiddenGame.Model.Tutorial;

namespace Alsanor.HiddenGame.Views.Tutorial
{
    public abstract class BaseTutorialComponent : View
    {
        public abstract void SetupTutorialUI(TutorialStep tutorialType);
        public abstract void ResetTutorialUI();

        public Signal TutorialPerformedSignal = new Signal();
    }
}

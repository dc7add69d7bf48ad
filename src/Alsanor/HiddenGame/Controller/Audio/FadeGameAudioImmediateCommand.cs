/*
 * Same fade as FadeGameAudioCommand, but a FadeTime of zero switches the volume at once.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class FadeGameAudioImmediateCommand : FadeGameAudioCommand
    {
        protected override float FadeTime
        {
            get { return 0f; }
        }
    }
}

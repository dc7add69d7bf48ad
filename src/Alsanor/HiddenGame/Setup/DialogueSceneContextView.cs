/*
 * Unity component that, on Awake, creates the dialogue scene context with auto-start enabled and
 * starts it.
 */
using Alsanor.HiddenGame.Setup;

using strange.extensions.context.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
    public class DialogueSceneContextView : ContextView
    {
        void Awake ()
        {
            context = new DialogueSceneContext (this, true);
            context.Start ();
        }

    }
}

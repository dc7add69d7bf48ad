/*
 * Switches the Android app into or out of immersive mode through static calls on a Java class. A
 * MonoBehaviour turns it back on in each frame where a touch ends, or where the on-screen keyboard
 * is absent after having been seen.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
    public class AndroidImmersive
    {
        static public void EnableImmersiveMode()
        {
			AndroidJavaClass unityClass = new AndroidJavaClass ("com.cyvelio.game.immersivemode.ImmersiveModeEnabler");
			unityClass.CallStatic ("EnableImmersiveMode");
		}

        static public void DisableImmersiveMode()
        {
			AndroidJavaClass unityClass = new AndroidJavaClass ("com.cyvelio.game.immersivemode.ImmersiveModeEnabler");
			unityClass.CallStatic ("DisableImmersiveMode");
        }
    }

    public class MaintainImmersiveMode : MonoBehaviour
    {
        bool keyBoardWasShown = false;

        void CheckKeyboardWasShown ()
        {
            bool isShowingKeyboard = TouchScreenKeyboard.visible;
            // The flag only ever goes from false to true here, and nothing in this class clears
            // it.
            if(isShowingKeyboard && !keyBoardWasShown)
            {
                keyBoardWasShown = true;
            }

            // Once the keyboard has been visible, every later frame without it calls
            // EnableImmersiveMode again.
            if(keyBoardWasShown && !isShowingKeyboard)
            {
                AndroidImmersive.EnableImmersiveMode();
            }
        }

        void CheckTapped ()
        {
            Touch[] touches = Input.touches;
            foreach(Touch touchEvent in touches)
            {
                if(touchEvent.phase == TouchPhase.Ended)
                {
                    AndroidImmersive.EnableImmersiveMode();
                }
            }
        }

        // Update is called once per frame
        void Update ()
        {
            CheckKeyboardWasShown ();
            CheckTapped ();
        }
    }
}

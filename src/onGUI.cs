/*
 * Draws a 100x30 button at top left that switches the movie's audio between muted and full volume,
 * starting with muted.
 */
using UnityEngine;
using System.Timers;

public class onGUI: MonoBehaviour {

  bool toggle;
  Rect r;

  public  PlayHardwareMovieClassPro movie;



  void Start() {
   r = new Rect(0, 0, 100, 30);
toggle = false;

  }
 void OnGUI() 
  {
if (GUI.Button(r, "toggle Audio"))
{
if(toggle)
{
  movie.AudioLevel(1.0f);
}
else
{
  movie.AudioLevel(0.0f);
}
toggle = !toggle;
  }
}
}

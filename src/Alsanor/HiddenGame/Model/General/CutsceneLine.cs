namespace Alsanor.HiddenGame.Model.General
{
    /// <summary>
    /// A subtitle shown from the given second of the video on.
    /// </summary>
    public class CutsceneLine
    {
        public float time;
    }
}

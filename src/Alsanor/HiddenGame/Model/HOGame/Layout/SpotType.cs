/*
 * Two spot kinds. Hidden is value 0, so it is the default.
 */
namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    public enum SpotType
    {
        Hidden,
        Blocked,
    }
}

/*
 * On Awake, sets AlsanorDebug's debug-build flag from Unity, sets the Info level for debug builds
 * and turns on playing mode, then traces a marker.
 */
using UnityEngine;
namespace Alsanor.HiddenGame.Service
{
	public class InitAlsanorDebug : MonoBehaviour
	{
		private void Awake()
		{
			AlsanorDebug.IsDebugBuild = UnityEngine.Debug.isDebugBuild;
			AlsanorDebug.LogLevelInDebugBuild = AlsanorDebug.LogLevels.Info;
			AlsanorDebug.IsPlaying = true;
			AlsanorDebug.Trace(new object[]
			{
				"InitAA"
			});
		}
	}
}

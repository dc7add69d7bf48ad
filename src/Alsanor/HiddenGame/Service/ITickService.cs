/*
 * Signals fired once per frame and once per second, each carrying a float.
 */
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Service
{
	public interface ITickService
	{
		Signal<float> FrameUpdateSignal { get; }

		Signal<float> SecondsUpdateSignal { get; }
	}
}

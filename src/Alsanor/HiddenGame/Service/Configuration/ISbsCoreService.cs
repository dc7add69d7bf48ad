/*
 * Exposes the authentication state and accepts a signal used to force syncing of the save state.
 */
using Alsanor.HiddenGame.Controller;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public interface ISbsCoreService
	{
		AuthState state { get; }

		ForceSyncCurrentSaveStateSignal ForceSyncCurrentSaveStateSignal { set; }
	}
}

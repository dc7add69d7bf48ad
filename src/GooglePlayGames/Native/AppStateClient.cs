/*
 * Internal interface that loads or updates saved state by slot number and reports through an
 * OnStateLoadedListener.
 */
namespace GooglePlayGames.Native
{
	internal interface AppStateClient
	{
		void LoadState(int slot, GooglePlayGames.BasicApi.OnStateLoadedListener listener);

		void UpdateState(int slot, byte[] data, GooglePlayGames.BasicApi.OnStateLoadedListener listener);
	}
}

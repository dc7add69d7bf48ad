// Stand-in for the Google Play Games plug-in types that its fragments in src/GooglePlayGames name (not its code).
// Nothing in the game calls them: the fragments are the listener, invitation and match delegates only.
namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
		void OnStateLoaded(bool success, int slot, byte[] data);

		byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);

		void OnStateSaved(bool success, int slot);
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
}

/*
 * Binding key for the command pool; it is the only key.
 */
namespace strange.extensions.command.api
{
	public enum CommandKeys
	{
		COMMAND_POOL = 0
	}
}

/*
 * Anything that can be refreshed from a configuration JSON string.
 */
namespace Alsanor.HiddenGame.Service.Configuration
{
	public interface IConfigHolder
	{
		void UpdateConfig(string json);
	}
}

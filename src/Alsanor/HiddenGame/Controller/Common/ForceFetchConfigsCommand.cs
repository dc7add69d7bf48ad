/*
 * Runs the same config fetch with FetchMode set to true.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
    public class ForceFetchConfigsCommand : FetchConfigsCommand
    {
		protected override bool FetchMode {
			get {
				return true;
			}
		}
    }
}

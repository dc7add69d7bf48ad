/*
 * Empty TryDoTaskSignal subtype, told apart from the other task signals only by its type.
 */
using Alsanor.HiddenGame.Controller.Task;

namespace Alsanor.HiddenGame.Controller
{
	public class TryDoFindFilePartInSceneTaskSignal : TryDoTaskSignal
	{
	}
}

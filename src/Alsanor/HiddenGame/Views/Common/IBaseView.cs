/*
 * A StrangeIoC view that adds an Init call.
 */
using strange.extensions.mediation.api;

namespace Alsanor.HiddenGame.Views.Common
{
	public interface IBaseView : IView
	{
		void Init();
	}
}

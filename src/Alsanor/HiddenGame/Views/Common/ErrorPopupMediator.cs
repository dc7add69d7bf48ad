/*
 * Forwards every ExceptionCaughtSignal dispatch, unchanged, to the injected ErrorPopup. The
 * listener is added in OnRegister and removed in OnRemove, so a removed mediator no longer
 * receives or forwards exceptions.
 */
namespace Alsanor.HiddenGame.Views.Common {

	using strange.extensions.mediation.impl;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Controller;
    using Alsanor.Services.ErrorAnalytics;

    public class ErrorPopupMediator : Mediator {

        [Inject]
        public ExceptionCaughtSignal ExceptionCaughtSignal { get; set; }

        [Inject]
        public ErrorPopup ErrorPopup { get; set; }

        public override void OnRegister() {
            ExceptionCaughtSignal.AddListener(HandleExceptionCaught);
        }

        public override void OnRemove() {
            ExceptionCaughtSignal.RemoveListener(HandleExceptionCaught);
        }

        private void HandleExceptionCaught(ParsedException ex) {
            ErrorPopup.HandleExceptionCaught(ex);
        }

    }
}

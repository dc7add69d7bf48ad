/*
 * Shows a debug overlay with a caught exception's class, message and stack trace, plus the device
 * id and local time. Awake keeps one instance alive across scene loads and destroys any later
 * copy, or itself in production builds. Start hides it, and HandleExceptionCaught, called by
 * ErrorPopupMediator, turns it back on and fills the labels.
 */
namespace Alsanor.HiddenGame.Views.Common {

    using System;
	using strange.extensions.mediation.impl;
    using UnityEngine;
    using UnityEngine.UI;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Controller;
    using Alsanor.Services.ErrorAnalytics;

    public class ErrorPopup : View {

        [Inject]
        public ExceptionCaughtSignal ExceptionCaughtSignal { get; set; }

        public Button closeButton;

        public Text labelText;
        public Text labelSbsInfo;

        private static ErrorPopup _instance;

        protected override void Awake() {

            // A later copy is destroyed before base.Awake runs, so only the first instance stays
            // registered.
            if (_instance != null || SbsConstants.PRODUCTION_BUILD) {
                Destroy(gameObject);
                return;
            }

            _instance = this;

            closeButton.onClick.AddListener(() => gameObject.SetActive(false));
            DontDestroyOnLoad(gameObject);

            base.Awake();
        }

        public bool IsValid{
            get{
                return _instance == null || _instance == this;
            }
        }

	    protected override void Start ()
	    {
            base.Start();
	        gameObject.SetActive(false);
	    }

	    public void HandleExceptionCaught(ParsedException ex){
	        gameObject.SetActive(true);
	        transform.GetChild(0).gameObject.SetActive(true);
            labelText.text = ex.errorClass + "\n" + ex.errorMessage + "\n" + ex.stackTrace;
            labelSbsInfo.text = (string.Format("user: {0}\nTime:{1}", Services.SBS.Credentials.device_id, DateTime.Now));
	    }
	}
}

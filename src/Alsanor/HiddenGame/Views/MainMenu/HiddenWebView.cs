using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	/// <summary>
	/// In-game web page (support and feedback forms). The page is shown once it has loaded; closing
	/// it by button, back key or a uniwebview://close link dispatches DismissSignal.
	/// </summary>
	public class HiddenWebView : View
	{
		private const string CLOSE_MESSAGE_PATH = "close";

		[SerializeField]
		private UniWebView _webView;

		[SerializeField]
		private Button _closeButton;

		public Signal DismissSignal = new Signal();

		private bool _showWhenLoaded;
		private bool _shown;

		protected override void Awake()
		{
			base.Awake();

			_webView.OnLoadComplete += HandleLoadComplete;
			_webView.OnReceivedMessage += HandleReceivedMessage;
			_webView.OnWebViewShouldClose += HandleWebViewShouldClose;
			_closeButton.onClick.AddListener(Dismiss);
			_closeButton.gameObject.SetActive(false);
		}

		protected override void OnDestroy()
		{
			_webView.OnLoadComplete -= HandleLoadComplete;
			_webView.OnReceivedMessage -= HandleReceivedMessage;
			_webView.OnWebViewShouldClose -= HandleWebViewShouldClose;
			BackButtonView.PopBackButtonHandler(Dismiss);

			base.OnDestroy();
		}

		public void LoadPageAndShowWhenDone(string url)
		{
			_showWhenLoaded = true;
			_webView.SetShowSpinnerWhenLoading(true);
			_webView.url = url;
			_webView.Load();
		}

		/// <summary>
		/// A page that fails to load is dismissed as if the player had closed it.
		/// </summary>
		private void HandleLoadComplete(UniWebView webView, bool success, string errorMessage)
		{
			if (!_showWhenLoaded)
			{
				return;
			}
			_showWhenLoaded = false;

			if (!success)
			{
				AlsanorDebug.LogWarning("HiddenWebView could not load " + webView.url + ": " + errorMessage);
				Dismiss();
				return;
			}

			_webView.Show();
			_closeButton.gameObject.SetActive(true);
			if (!_shown)
			{
				_shown = true;
				BackButtonView.PushBackButtonHandler(Dismiss);
			}
		}

		private void HandleReceivedMessage(UniWebView webView, UniWebViewMessage message)
		{
			if (string.Equals(message.path, CLOSE_MESSAGE_PATH))
			{
				Dismiss();
			}
		}

		/// <summary>
		/// The web view's own close request is answered by dismissing, which hides it.
		/// </summary>
		private bool HandleWebViewShouldClose(UniWebView webView)
		{
			Dismiss();
			return false;
		}

		public void Dismiss()
		{
			_showWhenLoaded = false;
			_shown = false;
			BackButtonView.PopBackButtonHandler(Dismiss);
			_webView.Hide();
			_closeButton.gameObject.SetActive(false);
			DismissSignal.Dispatch();
		}
	}
}

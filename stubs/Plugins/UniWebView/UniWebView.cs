// Stand-in for the UniWebView plug-in (not its code). There is no browser: Load records the URL and fetches the
// page with the engine's WWW, then raises OnLoadComplete with whether that worked; Show and Hide set Visible. A page talks to the game by opening a uniwebview:// link: ReceiveMessage plays that part.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct UniWebViewMessage
{
	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		int schemeEnd = rawMessage.IndexOf("://", StringComparison.Ordinal);
		scheme = schemeEnd < 0 ? "" : rawMessage.Substring(0, schemeEnd);
		string rest = schemeEnd < 0 ? rawMessage : rawMessage.Substring(schemeEnd + 3);
		int query = rest.IndexOf('?');
		path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query));
		if (query < 0)
			return;
		foreach (string pair in rest.Substring(query + 1).Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
			args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
		}
	}

	public string rawMessage { get; private set; }

	public string scheme { get; private set; }

	public string path { get; private set; }

	public Dictionary<string, string> args { get; private set; }
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);

	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;

	public event LoadBeginDelegate OnLoadBegin;

	public event ReceivedMessageDelegate OnReceivedMessage;

	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public string url;
	public bool loadOnStart;
	public bool autoShowWhenLoadComplete;

	private readonly List<string> _loadedUrls = new List<string>();
	private WWW _loading;

	public bool Visible { get; private set; }

	public bool UseWideViewPort { get; private set; }

	public bool ShowSpinnerWhenLoading { get; private set; }

	public string PageText { get; private set; }

	public List<string> LoadedUrls
	{
		get { return _loadedUrls; }
	}

	private void Start()
	{
		if (loadOnStart)
			Load();
	}

	public void SetUseWideViewPort(bool use)
	{
		UseWideViewPort = use;
	}

	public void SetShowSpinnerWhenLoading(bool show)
	{
		ShowSpinnerWhenLoading = show;
	}

	public void Load()
	{
		Load(url);
	}

	public void Load(string aUrl)
	{
		url = aUrl;
		_loadedUrls.Add(aUrl);
		PageText = null;
		if (OnLoadBegin != null)
			OnLoadBegin(this, aUrl);
		_loading = new WWW(aUrl ?? "");
	}

	public void Stop()
	{
		_loading = null;
	}

	public void Show()
	{
		Visible = true;
	}

	public void Hide()
	{
		Visible = false;
	}

	// The page opened a link; uniwebview:// links reach the game as messages, others load as pages.
	public void ReceiveMessage(string rawUrl)
	{
		if (rawUrl.StartsWith("uniwebview://", StringComparison.OrdinalIgnoreCase))
		{
			if (OnReceivedMessage != null)
				OnReceivedMessage(this, new UniWebViewMessage(rawUrl));
		}
		else
		{
			Load(rawUrl);
		}
	}

	// The back button or close gesture: the view is hidden unless a handler says no.
	public void Close()
	{
		if (OnWebViewShouldClose == null || OnWebViewShouldClose(this))
			Hide();
	}

	private void Update()
	{
		WWW loading = _loading;
		if (loading == null || !loading.isDone)
			return;
		_loading = null;
		string error = loading.error;
		bool success = string.IsNullOrEmpty(error);
		if (success)
			PageText = loading.text;
		else
			Debug.LogWarning("UniWebView: could not load " + loading.url + ": " + error);
		if (success && autoShowWhenLoadComplete)
			Show();
		if (OnLoadComplete != null)
			OnLoadComplete(this, success, error);
	}
}

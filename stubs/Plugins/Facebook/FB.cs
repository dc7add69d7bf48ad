// Stand-in for the Facebook Unity SDK's old FB API (not its code). Nobody is ever signed in: Init makes the SDK
// initialized, ActivateApp records nothing, Login answers cancelled and API calls answer with an error, unless a
// test's own call to FB.TestSignIn says who is signed in.
using System.Collections.Generic;

namespace Facebook
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate(FBResult result);

	public class FBResult
	{
		public FBResult(string text, string error)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }

		public string Error { get; private set; }
	}
}

public static class FB
{
	private static string _appId;
	private static string _userId = "";
	private static string _accessToken = "";
	private static int _activations;

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn
	{
		get { return _userId != ""; }
	}

	public static string AppId
	{
		get { return _appId; }
	}

	public static string UserId
	{
		get { return _userId; }
	}

	public static string AccessToken
	{
		get { return _accessToken; }
	}

	public static int ActivateAppCount
	{
		get { return _activations; }
	}

	public static void Init(Facebook.InitDelegate onInitComplete, string appId = null, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		_appId = appId;
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void ActivateApp()
	{
		_activations++;
	}

	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
		if (callback == null)
			return;
		if (IsLoggedIn)
			callback(new Facebook.FBResult("{\"user_id\":\"" + _userId + "\",\"access_token\":\"" + _accessToken + "\"}", null));
		else
			callback(new Facebook.FBResult("{\"is_logged_in\":false,\"cancelled\":true}", "cancelled"));
	}

	public static void Logout()
	{
		_userId = "";
		_accessToken = "";
	}

	public static void API(string query, string method, Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		if (callback != null)
			callback(new Facebook.FBResult("", IsLoggedIn ? "no Facebook server here" : "not logged in"));
	}

	// Test hook: the only way anybody becomes signed in.
	public static void TestSignIn(string userId, string accessToken)
	{
		_userId = userId ?? "";
		_accessToken = accessToken ?? "";
	}
}

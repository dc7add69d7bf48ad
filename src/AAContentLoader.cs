using System;
using System.Collections;
using Promises;
using UnityEngine;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Util;
public class AAContentLoader : BaseLoader, ILoaderService
{
	public const string FILE_URL_PREFIX = "file://";
	private WWWLoader wwwLoader = new WWWLoader(false);
	public override void LoadTextAsync(string url, Action<string> callback)
	{
		this.wwwLoader.LoadTextAsync(this.GetLocalPath(url), callback);
	}
	public override IEnumerator LoadAssetBundle(string url, Action<AssetBundle> callback)
	{
		return this.wwwLoader.LoadAssetBundle(this.GetLocalPath(url), callback);
	}
	public override void LoadAudioClip(string url, Action<AudioClip> callback)
	{
		this.wwwLoader.LoadAudioClip(this.GetLocalPath(url), callback);
	}
	private string GetLocalPath(string url)
	{
		return "file://" + DownloadHelper.LocalRoot + "/" + url;
	}
}

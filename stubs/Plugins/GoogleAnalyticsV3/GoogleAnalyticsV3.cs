// Stand-in for Google Analytics' Unity plug-in GoogleAnalyticsV3 (not its code): hits are recorded on the
// component, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;

	private readonly List<string> _hits = new List<string>();

	public List<string> Hits
	{
		get { return _hits; }
	}

	public void LogScreen(string title)
	{
		_hits.Add(string.Format("t=screenview&tid={0}&an={1}&aid={2}&av={3}&cd={4}", androidTrackingCode, productName, bundleIdentifier, bundleVersion, title));
	}
}

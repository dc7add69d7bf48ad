/*
 * Plays cutscene videos through a native Android movie player, keeps its own play clock and clears
 * each subtitle a few seconds after it appears. Play always takes the Android path. Videos under
 * streaming assets are first copied to a local path with WWW, and a file URL is handed to the
 * native player. Native completion arrives through OnMovieFinished, and clicks on child
 * PointerListeners raise OnVideoClicked.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenContent;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.Services.Utilities;
using Application = UnityEngine.Application;

public class HiddenVideoPlayer : MonoBehaviour {

  /// <summary>
  /// Time in seconds till the subtitle fades out to
  /// give a bad reader a chance to read the cutscene text.
  /// </summary>
  private const int TIME_TILL_SUBTITLE_FADEOUT = 3;

  [SerializeField]
  private Text _labelText;

  private float _time;
  private float _lastSubtitleShownTime;
  private bool _playing;

  /// <summary>
  /// Initialized with empty delegates, so Invoke works even when nothing has subscribed.
  /// </summary>
  public event Action OnVideoStarted = () => { };
  public event Action OnVideoFinished = () => { };
  public event Action<float> OnFrameUpdated = a => { };
  public event Action OnVideoClicked = () => { };

  [DllImport("__Internal", EntryPoint = "IOSPlayMovie")]
  protected static extern void IOSPlayMovie(string path, bool showControls);

  private bool isIPad { get { return false; } }

  public float Position { get { return _time; } }

  private void Awake() {
    Init();
  }

  private void Init() {
    _labelText.text = string.Empty;
    // Includes inactive children.
    foreach (var pointerListener in GetComponentsInChildren<PointerListener>(true)) {
      pointerListener.onClick.AddListener(HandlePointerListener);
    }
  }

  private void Update() {
    if (_playing) {
      _time += Time.deltaTime;
      OnFrameUpdated.Invoke(_time);

      // Example: a subtitle set at 10 s is cleared on the first frame after 13 s.
      if ((_time - _lastSubtitleShownTime) > TIME_TILL_SUBTITLE_FADEOUT) {
        _labelText.text = String.Empty;
      }
    }
  }

  private void AndroidPlayMovie(string path, bool muted) {
    using (AndroidJavaClass cls = new AndroidJavaClass("com.alsanor.agentalice.movieplayer.MoviePlayer")) {
      if (cls != null) {
        cls.CallStatic("PlayMovie", path, muted);
      }
    }
  }

  /// <summary>
  /// The argument is ignored; this call only raises OnVideoFinished.
  /// </summary>
  public void OnMovieFinished(string ignored) {
    OnVideoFinished.Invoke();
  }

  private IEnumerator DelayedOnFinish() {
    yield return new WaitForSeconds(0.1f);
    OnVideoFinished.Invoke();
  }

  private void AndroidPlay(string path, Action<Exception> errorCallback, bool muted) {
    if (path.Contains(Application.streamingAssetsPath)) {
      // The copy runs as a coroutine, so StartPlayer below runs before the copy finishes and the
      // clock counts from the request.
      StartCoroutine(CopyStreamingAssetVideoAndLoad(path, destination => {
        if (destination != null) {
          AndroidPlayMovie(destination, muted);
        } else {
          // A failed download still raises OnVideoFinished, after a 0.1 s delay.
          StartCoroutine(DelayedOnFinish());
        }
      }, errorCallback));
    } else {
      AndroidPlayMovie(path, muted);
    }

    StartPlayer();
  }

  public void IOSPlay(string path, Action<Exception> errorCallback, bool absolutePath) {
    bool showControls = !SbsConstants.PRODUCTION_BUILD;
    IOSPlayMovie(path, showControls);
  }

  public void Play(string path, Action<Exception> errorCallback, bool isAbsolutePath, bool muted) {
    AndroidPlay(path, errorCallback, muted);
  }

  public void Stop() {
    ResetPlayer();
  }

  IEnumerator CopyStreamingAssetVideoAndLoad(string strURL, Action<string> successCallback, Action<Exception> errorCallback) {
	  strURL = strURL.Trim();
    // Maps the source path to the same relative path under DownloadHelper.LocalRoot.
    string write_path = strURL.Replace(Application.streamingAssetsPath, DownloadHelper.LocalRoot);

    AlsanorDebug.Trace("CopyStreamingAssetVideoAndLoad : " + strURL);
    AlsanorDebug.Trace("Copying to " + write_path);

    System.IO.Directory.CreateDirectory(System.IO.Directory.GetParent(write_path).FullName);

    WWW www = new WWW(strURL);

    yield return www;

    if (string.IsNullOrEmpty(www.error)) {
      AlsanorDebug.Trace(write_path);
      try {
        RetryIO.WriteAllBytes(write_path, www.bytes);
      }
      catch (Exception e) {
        // A write failure reports to errorCallback and ends the coroutine, so neither the success
        // callback nor the finish event runs.
        errorCallback.Invoke(e);
        yield break;
      }

      successCallback.Invoke("file://" + write_path);
    } else {
      AlsanorDebug.LogError("Error on CopyStreamingAssetVideo " + www.error);
      // Null tells the caller the download failed.
      successCallback.Invoke(null);
    }

    www.Dispose();
    www = null;
  }

  public void SetLocaKey(string key) {
    _labelText.Localize(key);
    // Marks the time from which the subtitle fade-out delay is measured.
    _lastSubtitleShownTime = _time;
  }

  private void StartPlayer() {
    OnVideoStarted.Invoke();
    _playing = true;
  }

  private void ResetPlayer() {
    _playing = false;
    // Only stops and zeroes the internal clock; nothing is sent to the native player.
    _time = 0;
  }

  private void HandlePointerListener(PointerListener listener) {
    OnVideoClicked.Invoke();
  }
}

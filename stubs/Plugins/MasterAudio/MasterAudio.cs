// Stand-in for Dark Tonic's Master Audio (not its code): named playlists of clips and the playlist controllers
// that play them, with mute, stop, fades and ducking over game time. No sound is output: an AudioSource only
// holds the clip, its volume and whether it is playing (the engine stand-in stops a clip that does not loop at
// its end).
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	// The game names this namespace in a few files; the classes are global, as in Master Audio's old layout.
}

public class MusicSetting
{
	public string songName;
	public AudioClip clip;
	public float volume = 1f;
	public bool isLoop;
}

public class MasterAudio : MonoBehaviour
{
	public class Playlist
	{
		public string playlistName;
		public List<MusicSetting> MusicSettings = new List<MusicSetting>();
	}

	private static readonly Dictionary<string, Playlist> _playlists = new Dictionary<string, Playlist>();
	private static GameObject _root;

	internal static GameObject Root
	{
		get
		{
			if (_root == null)
			{
				// Playlists destroyed with their MasterAudio object (e.g. an engine reset) are gone.
				if (!ReferenceEquals(_root, null))
					_playlists.Clear();
				_root = new GameObject("MasterAudio");
				_root.hideFlags = HideFlags.HideInHierarchy;
				Object.DontDestroyOnLoad(_root);
				_root.AddComponent<MasterAudio>();
			}
			return _root;
		}
	}

	// Playlists are made on first use under the name asked for; the game uses "Music", "SFX" and "Jingle".
	public static Playlist GrabPlaylist(string playlistName, bool logErrorIfNotFound = true)
	{
		GameObject root = Root;
		Playlist playlist;
		if (!_playlists.TryGetValue(playlistName, out playlist))
		{
			playlist = new Playlist { playlistName = playlistName };
			_playlists[playlistName] = playlist;
		}
		return playlist;
	}

	public static void AddSongToPlaylist(string playlistName, AudioClip song, bool loopSong = false, float songVolume = 1f)
	{
		if (song == null)
		{
			Debug.LogWarning("MasterAudio: no clip to add to playlist " + playlistName);
			return;
		}
		GrabPlaylist(playlistName).MusicSettings.Add(new MusicSetting { songName = song.name, clip = song, isLoop = loopSong, volume = songVolume });
	}

	public static void TriggerPlaylistClip(string playlistControllerName, string clipName)
	{
		PlaylistController.InstanceByName(playlistControllerName).TriggerPlaylistClip(clipName);
	}

	public static void MutePlaylist(string playlistControllerName)
	{
		PlaylistController.InstanceByName(playlistControllerName).MutePlaylist();
	}

	public static void UnmutePlaylist(string playlistControllerName)
	{
		PlaylistController.InstanceByName(playlistControllerName).UnmutePlaylist();
	}

	public static void StopPlaylist(string playlistControllerName)
	{
		PlaylistController.InstanceByName(playlistControllerName).StopPlaylist();
	}

	public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
	{
		foreach (PlaylistController controller in PlaylistController.Instances)
			controller.FadeToVolume(targetVolume, fadeTime);
	}
}

public class PlaylistController : MonoBehaviour
{
	private static readonly Dictionary<string, PlaylistController> _instances = new Dictionary<string, PlaylistController>();

	private string _playlistName;
	private AudioSource _source;
	private MusicSetting _current;
	private bool _muted;
	private float _playlistVolume = 1f;
	private float _fadeFrom;
	private float _fadeTo;
	private float _fadeTime;
	private float _fadeElapsed;
	private float _duckTime;
	private float _duckElapsed;
	private float _duckRiseAt;

	public float duckedVolumeMultiplier = 0.4f;

	internal static List<PlaylistController> Instances
	{
		get
		{
			List<PlaylistController> list = new List<PlaylistController>();
			foreach (PlaylistController controller in _instances.Values)
			{
				if (controller != null)
					list.Add(controller);
			}
			return list;
		}
	}

	// A controller is made on first use under the name asked for, and plays the playlist of the same name.
	public static PlaylistController InstanceByName(string playlistControllerName)
	{
		PlaylistController controller;
		if (_instances.TryGetValue(playlistControllerName, out controller) && controller != null)
			return controller;
		GameObject go = new GameObject(playlistControllerName);
		go.transform.SetParent(MasterAudio.Root.transform);
		controller = go.AddComponent<PlaylistController>();
		controller._playlistName = playlistControllerName;
		_instances[playlistControllerName] = controller;
		return controller;
	}

	public string PlaylistName
	{
		get { return _playlistName; }
	}

	public bool isMuted
	{
		get { return _muted; }
	}

	public float PlaylistVolume
	{
		get { return _playlistVolume; }
	}

	public AudioSource CurrentPlaylistSource
	{
		get { return Source; }
	}

	public AudioSource ActiveAudioSource
	{
		get { return Source; }
	}

	public AudioClip CurrentPlaylistClip
	{
		get { return _current != null ? _current.clip : null; }
	}

	private AudioSource Source
	{
		get
		{
			if (_source == null)
				_source = gameObject.AddComponent<AudioSource>();
			return _source;
		}
	}

	public void TriggerPlaylistClip(string clipName)
	{
		MusicSetting setting = MasterAudio.GrabPlaylist(_playlistName).MusicSettings.Find(s => s.clip != null && (s.songName == clipName || s.clip.name == clipName));
		if (setting == null)
		{
			Debug.LogWarning("MasterAudio: playlist " + _playlistName + " has no clip named " + clipName);
			return;
		}
		_current = setting;
		AudioSource source = Source;
		source.Stop();
		source.clip = setting.clip;
		source.loop = setting.isLoop;
		ApplyVolume();
		source.Play();
	}

	public void MutePlaylist()
	{
		_muted = true;
		ApplyVolume();
	}

	public void UnmutePlaylist()
	{
		_muted = false;
		ApplyVolume();
	}

	public void StopPlaylist()
	{
		Source.Stop();
		_current = null;
	}

	public void FadeToVolume(float targetVolume, float fadeTime)
	{
		_fadeTime = 0f;
		if (fadeTime <= 0f)
		{
			_playlistVolume = targetVolume;
			ApplyVolume();
			return;
		}
		_fadeFrom = _playlistVolume;
		_fadeTo = targetVolume;
		_fadeTime = fadeTime;
		_fadeElapsed = 0f;
	}

	// Lowers the volume for duckLength / pitch seconds; it stays fully lowered for the first
	// duckedTimePercentage of that time and rises back over the rest.
	public void DuckMusicForTime(float duckLength, float pitch, float duckedTimePercentage)
	{
		_duckTime = pitch > 0f ? duckLength / pitch : duckLength;
		_duckElapsed = 0f;
		_duckRiseAt = _duckTime * Mathf.Clamp01(duckedTimePercentage);
		ApplyVolume();
	}

	private float DuckMultiplier
	{
		get
		{
			if (_duckElapsed >= _duckTime)
				return 1f;
			if (_duckElapsed <= _duckRiseAt)
				return duckedVolumeMultiplier;
			float rise = (_duckElapsed - _duckRiseAt) / (_duckTime - _duckRiseAt);
			return duckedVolumeMultiplier + (1f - duckedVolumeMultiplier) * rise;
		}
	}

	private void ApplyVolume()
	{
		AudioSource source = Source;
		source.mute = _muted;
		source.volume = _playlistVolume * DuckMultiplier * (_current != null ? _current.volume : 1f);
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		if (_fadeTime > 0f)
		{
			_fadeElapsed += dt;
			float f = Mathf.Clamp01(_fadeElapsed / _fadeTime);
			_playlistVolume = _fadeFrom + (_fadeTo - _fadeFrom) * f;
			if (f >= 1f)
				_fadeTime = 0f;
		}
		if (_duckElapsed < _duckTime)
			_duckElapsed += dt;
		ApplyVolume();
	}
}

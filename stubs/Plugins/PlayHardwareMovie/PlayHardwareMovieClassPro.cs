// Stand-in for the PlayHardwareMovieClassPro video plug-in component (not its code). There is no video decoder:
// PlayMovie records the movie and marks it playing; the native side's ReadyMovie and FinishedMovie callbacks come
// only from a caller (a test) that plays that part. Only the game's unused fragments onGUI and
// PlayFileBasedMovieDefault name it.
using UnityEngine;

public class PlayHardwareMovieClassPro : MonoBehaviour
{
	public int movieIndex;

	public string CurrentMovie { get; private set; }

	public bool IsReady { get; private set; }

	public bool IsPlaying { get; private set; }

	public float Volume { get; private set; }

	protected virtual void Awake()
	{
		Volume = 1f;
	}

	protected virtual void Start()
	{
	}

	public virtual void PlayMovie(string movie)
	{
		CurrentMovie = movie;
		IsReady = false;
		IsPlaying = true;
	}

	public virtual void ReadyMovie(string str)
	{
		IsReady = true;
	}

	public virtual void FinishedMovie(string str)
	{
		IsPlaying = false;
	}

	public void AudioLevel(float level)
	{
		Volume = Mathf.Clamp01(level);
	}

	// Rewinds the movie at that index to its start, where it waits to be played again.
	protected void OpenGLMovieRewindIndex(int index)
	{
		if (index == movieIndex)
		{
			IsPlaying = false;
			IsReady = CurrentMovie != null;
		}
	}
}

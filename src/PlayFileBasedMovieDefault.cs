/*
 * Movie player that rewinds the movie at movieIndex when a finish is reported; every other
 * override just calls the base class.
 */
using UnityEngine;

public class PlayFileBasedMovieDefault : PlayHardwareMovieClassPro
{
    public override void FinishedMovie(string str)
    {
        OpenGLMovieRewindIndex(this.movieIndex);
    }

    public override void PlayMovie(string movie)
    {
        base.PlayMovie(movie);
    }

    public override void ReadyMovie(string str)
    {
        base.ReadyMovie(str);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    } 
}

/*
 * Release-list record for one episode: its id, release date and the minimum app version it needs.
 */
using System;
using LitJson;

public class EpisodeReleaseListEntry
{
    public string id;
    public DateTime releaseDate;
    public string minAppVersion = "0.0.0";
}

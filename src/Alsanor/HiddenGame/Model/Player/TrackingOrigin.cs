namespace Alsanor.HiddenGame.Model.Player
{
	/// <summary>
	/// Where the user started the current Episode.
	/// Map: User clicked the "Play" button on the Map.
	/// Continue: User activated Episode via Continue
	/// </summary>
	public enum TrackingOrigin
	{
		/// <summary>
		/// Implicit values 0 to 3 follow declaration order.
		/// </summary>
		Map,
		Journal,
		Replay,
		Continue
	}
}

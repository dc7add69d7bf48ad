namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// Unity tags set on objects in scenes and bundles; each value is the tag name itself.
	/// </summary>
	public static class Tags
	{
		public const string HO_SCENE_ROOT = "HO_SCENE_ROOT";
	}
}

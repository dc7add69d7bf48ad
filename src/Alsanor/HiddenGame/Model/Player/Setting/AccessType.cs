/*
 * Kinds of scene access change, plus one deprecated mastery lock value.
 */
namespace Alsanor.HiddenGame.Model.Player.Setting {
	public enum AccessType
	{
		DeprecatedMasteryLock,
		SceneExpansion,
		SceneLock,
		SceneUnlock,
		SceneContraction
	}
}

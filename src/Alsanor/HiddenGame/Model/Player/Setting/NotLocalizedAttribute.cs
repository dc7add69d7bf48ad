using System;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	/// <summary>
	/// Marks a setting member whose text is not shown to the player, so it gets no localization
	/// key of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class NotLocalizedAttribute : Attribute
	{
	}
}

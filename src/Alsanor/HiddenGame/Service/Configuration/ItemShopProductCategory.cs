/*
 * Item shop product groups: hint, energy or cash.
 */
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public enum ItemShopProductCategory
	{
		Hint,
		Energy,
		Cash
	}
}

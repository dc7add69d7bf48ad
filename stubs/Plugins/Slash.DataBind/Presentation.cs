// Stand-in for Slash Games' Data Bind for Unity (not its code). Two views import
// Slash.Unity.DataBind.Core.Presentation but use none of its members, so nothing is declared in it.
namespace Slash.Unity.DataBind.Core.Presentation
{
}

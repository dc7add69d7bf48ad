// Stand-in for the UnityExtensions namespace (not its code). EpisodeGateSceneView imports it but uses none of its
// members, so nothing is declared in it.
namespace UnityExtensions
{
}

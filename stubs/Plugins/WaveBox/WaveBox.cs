// Stand-in for the WaveBox plug-in namespace (not its code). ClueFoundView imports it but uses none of its
// members, so nothing is declared in it.
namespace WaveBox
{
}

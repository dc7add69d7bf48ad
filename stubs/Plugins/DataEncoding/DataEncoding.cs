// Stand-in for the DataEncoding plug-in namespace (not its code). The game's test scenes import it but call none
// of its members, so nothing is declared in it: no encoder or decoder is written here.
namespace DataEncoding
{
}

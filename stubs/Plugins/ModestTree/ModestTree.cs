// Stand-in for the ModestTree namespace of Zenject's utilities (not its code). The game imports the namespace but
// calls none of its members, so nothing is declared in it.
namespace ModestTree
{
}

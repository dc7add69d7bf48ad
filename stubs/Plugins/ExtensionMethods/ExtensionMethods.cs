// Stand-in for the global ExtensionMethods namespace (not its code). The dialogue view and mediator import it but
// use none of its members, so nothing is declared in it.
namespace ExtensionMethods
{
}

/*
 * Produces an IJsonWrapper when invoked.
 */
namespace Alsanor.LitJSON
{
    public delegate IJsonWrapper WrapperFactory();
}

/*
 * Contract for any model that exposes a readable and writable string Id.
 */
namespace Alsanor.HiddenGame.Model
{
    public interface IdBased
    {
        string Id { get; set; }
    }
}

/*
 * Gives a model a string Id that callers can both read and assign.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player
{
    public interface IdBased
    {
        string Id { get; set; }
    }
}

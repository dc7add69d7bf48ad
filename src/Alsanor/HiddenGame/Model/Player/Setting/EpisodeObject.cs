/*
 * Ties an identified object to its episode and gives it a completion id.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting 
{
    public interface EpisodeObject : IdBased
    {
        Episode Episode { get; set; }

        string CompleteId { get; }
    }
}

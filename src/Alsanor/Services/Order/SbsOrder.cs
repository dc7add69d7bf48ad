using System.Collections.Generic;

namespace Alsanor.Services.Order
{
    /// <summary>
    /// A store purchase sent for validation: the store's receipt and its signature as the store
    /// gave them, and tracking values of the purchase.
    /// </summary>
    public class SbsOrder
    {
        public string receipt { get; set; }
        public string signature { get; set; }
        public Dictionary<string, string> tracking { get; set; }
    }
}

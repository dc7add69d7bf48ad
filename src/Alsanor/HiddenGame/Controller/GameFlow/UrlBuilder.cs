using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Alsanor.HiddenGame.Controller.GameFlow
{
    /// <summary>
    /// Builds "https://host/call?key=value&amp;..." with escaped values, in the order given. A
    /// host that already names its scheme keeps it.
    /// </summary>
    public class UrlBuilder
    {
        private readonly string _host;

        public UrlBuilder(string host)
        {
            _host = host.TrimEnd('/');
        }

        public string BuildUrl(string call, Dictionary<string, object> parameters)
        {
            string url = (_host.Contains("://") ? _host : "https://" + _host) + "/" + call;
            if (parameters == null || parameters.Count == 0)
            {
                return url;
            }

            return url + "?" + string.Join("&", parameters.Select(p =>
                Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture) ?? string.Empty)).ToArray());
        }
    }
}

namespace Alsanor.Services.Core.Data
{
    /// <summary>
    /// Any SBS data, serializable and with a format/version number
    /// </summary>
    public interface ISbsData
    {
        string Data { get; set; }
        /// <summary>
        /// Stored alongside Data as an int, not inside the string.
        /// </summary>
        int FormatVersion { get; set; }
    }
}

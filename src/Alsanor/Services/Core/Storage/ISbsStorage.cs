using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
    /// <summary>
    /// The Storage, used in the library for caching, settings or other persistence reasons; the get/save, which
    /// the user will implement will decide what kind of persistence we get, file, DB, distk or memory.
    /// </summary>
    public interface ISbsStorage
    {
        SbsRichData Load( string name );
        /// <summary>
        /// Two save forms: a raw string plus its version, or a whole SbsRichData.
        /// </summary>
        void Save( string name, string contents, int format_version );
        void Save( string name, SbsRichData data );

        void Delete( string name );
    }
}

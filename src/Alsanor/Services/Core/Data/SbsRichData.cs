/*
 * Holds a data string together with metadata that carries its format version. FormatVersion reads
 * and writes through MetaData, so MetaData must be set before it is used. Serialize prepends the
 * metadata's own serialized form to the data. ToString renders the {format_version, data} envelope
 * that SbsDataHelper parses, with data inserted unquoted.
 */
namespace Alsanor.Services.Core.Data
{
    public class SbsRichData : ISbsData
    {
        public SbsRichData(string data, SbsMetaData metaData)
        {
            Data = data;
            MetaData = metaData;
        }

        public SbsRichData(string data, int formatVersion = SbsDataHelper.FORMAT_VERSION_NOT_SET)
        {
            Data = data;
            MetaData = new SbsMetaData(formatVersion);
        }

        public string Data {
            get;
            set;
        }
        
		public int FormatVersion {
            get { return MetaData.FormatVersion; }
            set { MetaData.FormatVersion = value; }
        }

        public SbsMetaData MetaData
        {
            get;
            set;
        }

        public string Serialize()
        {
            return MetaData.Serialize() + Data;
        }

        public override string ToString()
        {
            return string.Format("{{\n    \"format_version\":{0},\n    \"data\":{1}\n}}", FormatVersion, Data);
        }
    }
}

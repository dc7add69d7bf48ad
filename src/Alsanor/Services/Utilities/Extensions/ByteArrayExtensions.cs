using System.Text;

namespace Alsanor.Services.Utilities.Extensions {
	public static class ByteArrayExtensions {

		/// <summary>
		/// Lower-case hex, two digits per byte: { 0x0f, 0xa0 } gives "0fa0".
		/// </summary>
		public static string ToHexString(this byte[] bytes) {
			StringBuilder builder = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) {
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}
	}
}

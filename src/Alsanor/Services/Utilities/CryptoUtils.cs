using System;
using System.Security.Cryptography;
using System.Text;
using Alsanor.Services.Utilities.Extensions;

namespace Alsanor.Services.Utilities {
	public static class CryptoUtils {

		/// <summary>
		/// MD5 of the UTF-8 bytes as 32 lower-case hex digits.
		/// </summary>
		public static string GetMD5String(string input) {
			using (MD5 md5 = MD5.Create()) {
				return md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty)).ToHexString();
			}
		}

		public static char[] GetMD5Chars(string input) {
			return GetMD5String(input).ToCharArray();
		}

		/// <summary>
		/// The value of one hex digit, either case: '7' gives 7, 'b' and 'B' give 11.
		/// </summary>
		public static int HexCharToHexInt(char hex) {
			if (hex >= '0' && hex <= '9') {
				return hex - '0';
			}
			if (hex >= 'a' && hex <= 'f') {
				return hex - 'a' + 10;
			}
			if (hex >= 'A' && hex <= 'F') {
				return hex - 'A' + 10;
			}
			throw new ArgumentException("Not a hex digit: " + hex);
		}
	}
}

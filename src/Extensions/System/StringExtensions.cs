using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Extensions.System
{
	/// <summary>
	/// Extension helpers for strings. Comparisons ignoring case use the ordinal rules; numbers are
	/// read with the invariant culture.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Text encodings understood by <see cref="SpecificArrayExtensions"/>.
		/// </summary>
		public enum EncodingTypes
		{
			ASCII,
			UTF8,
			UTF16
		}

		/// <summary>
		/// Two nulls are equal; a null never equals a string.
		/// </summary>
		public static bool EqualsIgnoreCase(this string value, string other)
		{
			return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A null string contains nothing.
		/// </summary>
		public static bool ContainsIgnoreCase(this string value, string part)
		{
			return value != null && value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Text that is not a whole integer gives defaultValue.
		/// </summary>
		public static int ToInt(this string value, int defaultValue)
		{
			int result;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		/// <summary>
		/// Text that is not a whole integer gives defaultValue.
		/// </summary>
		public static long ToLong(this string value, long defaultValue)
		{
			long result;
			return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		/// <summary>
		/// The integers between separators, skipping the pieces that are not integers: "17;3" with ";"
		/// gives {17, 3}.
		/// </summary>
		public static int[] ToIntArray(this string value, string separator)
		{
			var numbers = new global::System.Collections.Generic.List<int>();

			foreach (string piece in value.Split(new string[] { separator }, StringSplitOptions.None))
			{
				int number;

				if (int.TryParse(piece.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				{
					numbers.Add(number);
				}
			}

			return numbers.ToArray();
		}

		/// <summary>
		/// Turns the escapes \n, \t, \" and \\ written as two characters into the characters they
		/// stand for; other backslashes stay.
		/// </summary>
		public static string UnescapeBasic(this string value)
		{
			if (value == null || value.IndexOf('\\') < 0)
			{
				return value;
			}

			var builder = new StringBuilder(value.Length);

			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];

				if (c == '\\' && i + 1 < value.Length)
				{
					char next = value[i + 1];

					switch (next)
					{
					case 'n':
						builder.Append('\n');
						i++;
						continue;
					case 't':
						builder.Append('\t');
						i++;
						continue;
					case '"':
					case '\\':
						builder.Append(next);
						i++;
						continue;
					}
				}

				builder.Append(c);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Joins the words (runs of letters and digits) each with its first letter in upper case, the
		/// rest unchanged: "red fox" and "red-fox" give "RedFox", "Dr. McCoy" gives "DrMcCoy".
		/// </summary>
		public static string ToPascalCase(this string value)
		{
			var builder = new StringBuilder(value.Length);
			bool wordStart = true;

			foreach (char c in value)
			{
				if (char.IsLetterOrDigit(c))
				{
					builder.Append(wordStart ? char.ToUpperInvariant(c) : c);
					wordStart = false;
				}
				else
				{
					wordStart = true;
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// SHA-256 of the UTF-8 text, as 64 lower-case hexadecimal digits.
		/// </summary>
		public static string SHA256AsString(this string value)
		{
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
				var builder = new StringBuilder(hash.Length * 2);

				foreach (byte b in hash)
				{
					builder.Append(b.ToString("x2"));
				}

				return builder.ToString();
			}
		}

		/// <summary>
		/// The first maxLength characters; a shorter string or null comes back unchanged.
		/// </summary>
		public static string Truncate(this string value, int maxLength)
		{
			return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
		}
	}
}

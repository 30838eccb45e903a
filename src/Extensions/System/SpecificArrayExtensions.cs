/*
 * Byte-array decoding helpers plus ArrayUtil.Append, which grows an array by one through
 * Array.Resize and stores the item last, e.g. length 2 becomes 3 with the item at index 2.
 */
using System;
using System.Text;

namespace Extensions.System
{
	public static class ArrayUtil {
		public static void Append<T>(ref T[] array, T item)
		{
			Array.Resize<T>(ref array, array.Length + 1);
			array[array.Length - 1] = item;
		}
	}

	public static class SpecificArrayExtensions
	{
		public static string ToUnicodeString (this byte[] array)
		{
			return Encoding.Unicode.GetString(array);
		}

		public static string ToString (this byte[] array, StringExtensions.EncodingTypes encoding)
		{
			// UTF16 maps to Encoding.Unicode, the same little-endian decoding as ToUnicodeString;
			// any other enum value throws InvalidOperationException.
			switch (encoding) {
			case StringExtensions.EncodingTypes.ASCII:
				return Encoding.ASCII.GetString(array);
			case StringExtensions.EncodingTypes.UTF8:
				return Encoding.UTF8.GetString(array);
			case StringExtensions.EncodingTypes.UTF16:
				return Encoding.Unicode.GetString(array);
			default:
				throw new InvalidOperationException("The encoding type is not valid.");
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lib {
	public class Converter {
		public static NumberFormatInfo nfiPointAsDecimalSeparator = new NumberFormatInfo() { NumberDecimalSeparator = "." };
		public static NumberFormatInfo nfiCommaAsDecimalSeparator = new NumberFormatInfo() { NumberDecimalSeparator = "," };

		/// <summary>
		/// Values shorter than minLength get leading zeros, and longer ones are never cut. With the
		/// default of 4, UInt16ToBin(5) gives "0101".
		/// </summary>
		public static string UInt16ToBin(UInt16 value, int minLength = 0) {
			if ( minLength <= 0 )
				minLength = 4;
			return Int32ToBin(value, minLength);
		}

		public static string Int16ToBin(Int16 value, int minLength = 0) {
			if ( minLength <= 0 )
				minLength = 4;
			string result = Convert.ToString(value, 2);
			int zeroCount = minLength - result.Length;
			return zeroCount > 0 ? new string('0', zeroCount) + result : result;
		}

		public static string UInt32ToBin(UInt32 value, int minLength = 0) {
			if ( minLength <= 0 )
				minLength = 8;
			return Int64ToBin(value, minLength);
		}

		/// <summary>
		/// A negative value comes out as its full 32-bit two's complement pattern, so -1 gives 32
		/// ones whatever minLength is.
		/// </summary>
		public static string Int32ToBin(Int32 value, int minLength = 0) {
			if ( minLength <= 0 )
				minLength = 8;
			string result = Convert.ToString(value, 2);
			int zeroCount = minLength - result.Length;
			return zeroCount > 0 ? new string('0', zeroCount) + result : result;
		}

		/// <summary>
		/// The cast keeps the bit pattern, so values above Int64.MaxValue still print as their 64
		/// unsigned bits.
		/// </summary>
		public static string UInt64ToBin(UInt64 value, int minLength = 0) {
			return Int64ToBin((Int64)value, minLength);
		}

		public static string Int64ToBin(Int64 value, int minLength = 0) {
			if ( minLength <= 0 )
				minLength = 16;
			string result = Convert.ToString(value, 2);
			int zeroCount = minLength - result.Length;
			return zeroCount > 0 ? new string('0', zeroCount) + result : result;
		}

		public static bool TryStringToDouble(string value, out double result) {
			result = 0;
			if ( value == null )
				return false;
			// Decimal forms are tried before binary and hex, so "101" is 101 and "1e5" is 100000.
			// Only text that no double parse accepts reaches the binary and hex attempts. The
			// culture's group separator is not allowed here, so it is tried as the decimal mark below.
			if ( Double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result) )
				return true;
			// если с точкой не получилось, то пробуем заменить её на разделитель по умолчанию
			char separator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
			if ( separator == ',' ) {
				if ( Double.TryParse(value, NumberStyles.Number, nfiPointAsDecimalSeparator, out result) )
					return true;
			} else if ( separator == '.' ) {
				if ( Double.TryParse(value, NumberStyles.Number, nfiCommaAsDecimalSeparator, out result) )
					return true;
			}
			// значение НЕ получается разобрать, как double
			// пробуем распарсить, как 2-чное или 16-ричное
			UInt64 tmp;
			// Binary is tried before hex, so "1b" reads as binary 1, not hex 1B.
			if ( TryBinToUInt64(value, out tmp) ) {
				result = tmp;
				return true;
			}
			if ( TryHexToUInt64(value, out tmp) ) {
				result = tmp;
				return true;
			}
			// ни одно из предполагаемых значений не подошло
			return false;
		}

		public static bool TryBinToUInt64(string value, out UInt64 result) {
			if ( value != null ) {
				if ( value.StartsWith("0b") ) {
					value = value.Substring(2);
				}
				if ( value.EndsWith("b") ) {
					value = value.Remove(value.Length - 1);
				}
			}
			// Any conversion error, including more than 64 digits, returns false with result 0.
			try {
				result = Convert.ToUInt64(value, 2);
				return true;
			} catch ( Exception ) {
				result = 0;
				return false;
			}
		}

		public static bool TryHexToUInt64(string value, out UInt64 result) {
			if ( value != null ) {
				if ( value.EndsWith("h") ) {
					value = value.Remove(value.Length - 1);
				}
			}
			try {
				result = Convert.ToUInt64(value, 16);
				return true;
			} catch ( Exception ) {
				result = 0;
				return false;
			}
		}
	}
}

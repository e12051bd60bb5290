/*
 * Converts CalendarAuthority values to and from single-character codes, 'R' for Read and 'W' for
 * Write. The nullable overloads pass null through unchanged, and the extension forms work on the
 * non-nullable enum.
 */
using System;

namespace Weldefen.Coolendar2Api.DataContracts
{
	public static class CalendarAuthorityHelper
	{
		public static CalendarAuthority ConvertFrom(char value)
		{
			// Matching is case-sensitive, so 'r' or 'w' throws ArgumentException like any other
			// character.
			switch (value)
			{
				case 'R': return CalendarAuthority.Read;
				case 'W': return CalendarAuthority.Write;
				default: throw new ArgumentException("Unknown CalendarAuthority Character: " + value);
			}
		}

		public static CalendarAuthority? ConvertFrom(char? value)
		{
			return (value == null) ? null : (CalendarAuthority?)ConvertFrom(value.Value);
		}

		public static CalendarAuthority? ConvertFrom(string value)
		{
			if (value == null)
			{
				return null;
			}

			// An empty string or a longer one such as "RW" is rejected; only null returns null.
			if (value.Length != 1)
			{
				throw new ArgumentException("Unknown CalendarAuthority Character: " + value);
			}

			return ConvertFrom(value[0]);
		}

		public static char ConvertToChar(this CalendarAuthority value)
		{
			switch (value)
			{
				case CalendarAuthority.Read: return 'R';
				case CalendarAuthority.Write: return 'W';
				// Combined or undefined enum values cast from integers fall into this branch and
				// throw.
				default: throw new ArgumentException("Unknown CalendarAuthority: " + value);
			}
		}

		public static char? ConvertToChar(CalendarAuthority? value)
		{
			return (value == null) ? null : (char?)value.Value.ConvertToChar();
		}

		public static string ConvertToString(this CalendarAuthority value)
		{
			return value.ConvertToChar().ToString();
		}

		public static string ConvertToString(CalendarAuthority? value)
		{
			return (value == null) ? null : value.Value.ConvertToString();
		}
	}
}

using System;
using System.Globalization;

namespace OriginalGame
{
	public static class NumberExtensions
	{
		static readonly string[] units = { "", "K", "M", "B", "T" };

		/// <summary>
		/// Short form with one decimal at most, cut rather than rounded: 1500 gives "1.5K", 2000000 gives "2M".
		/// </summary>
		public static string ToShortString(this long value)
		{
			double shortValue = value;
			int unit = 0;
			while (Math.Abs(shortValue) >= 1000 && unit < units.Length - 1)
			{
				shortValue /= 1000;
				unit++;
			}
			return (Math.Truncate(shortValue * 10) / 10).ToString("0.#", CultureInfo.InvariantCulture) + units[unit];
		}

		public static string ToShortString(this int value)
		{
			return ((long)value).ToShortString();
		}
	}
}

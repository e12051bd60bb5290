namespace Weldefen.Coolendar2Api.DataContracts
{
    using System.Windows.Media;

    /// <summary>
    /// Utility for conversion between color and string.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Constructs a color given the RGB value of a string.
        /// </summary>
        /// <param name="color">RGB value in a string format with the alpha channel omitted.</param>
        /// <returns>A color.</returns>
        public static Color? ConvertFrom(string color)
        {
            if (color == null)
            {
                return null;
            }

            // Stored text omits the '#' that ColorConverter needs; both "RRGGBB" and "AARRGGBB"
            // then parse.
            return (Color)ColorConverter.ConvertFromString("#" + color);
        }

        /// <summary>
        /// Construct a string from a color.
        /// </summary>
        /// <param name="color">A color.</param>
        /// <returns>The ARGB value of the given color as a string, without the leading '#'.</returns>
        public static string ConvertToString(Color? color)
        {
            if (color == null)
            {
                return null;
            }

            // Color.ToString gives "#AARRGGBB", so dropping the first character leaves e.g.
            // "FFFF0000" for opaque red, which ConvertFrom reads back.
            return color.Value.ToString().Substring(1);
        }
    }
}

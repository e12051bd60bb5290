// Stand-in for System.Windows.Media.Color and ColorConverter (WPF's PresentationCore), which Mono
// does not have. Only the members that the project calls: an sRGB colour of four bytes, its
// "#AARRGGBB" text form, and parsing of "#RGB", "#ARGB", "#RRGGBB" and "#AARRGGBB".
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace System.Windows.Media
{
    /// <summary>
    /// An sRGB colour of four bytes with value equality, printed as "#AARRGGBB".
    /// </summary>
    [DataContract]
    public struct Color : IEquatable<Color>
    {
        [DataMember] public byte A { get; set; }
        [DataMember] public byte R { get; set; }
        [DataMember] public byte G { get; set; }
        [DataMember] public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public class ColorConverter
    {
        /// <summary>Parses "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB"; a missing alpha is opaque.</summary>
        public static object ConvertFromString(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            string hex = value.Trim();
            // WPF's ColorConverter also accepts colour names such as "Red" and "sc#" text, but
            // here any text without a leading '#' is a FormatException.
            if (!hex.StartsWith("#", StringComparison.Ordinal))
                throw new FormatException("Token is not valid: " + value);
            hex = hex.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex)
                    wide += new string(c, 2);
                hex = wide;
            }
            if (hex.Length == 6)
                hex = "FF" + hex;
            uint argb;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out argb))
                throw new FormatException("Token is not valid: " + value);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}

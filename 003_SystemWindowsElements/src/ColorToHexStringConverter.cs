/*
 * Converts a WPF Color to an eight-digit hex string, and parses six- or eight-digit hex text back
 * into a Color. It returns null for any text it cannot read.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace System.Windows.Elements {
    [ValueConversion(typeof(Media.Color), typeof(String))]
    internal class ColorToHexStringConverter : IValueConverter {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture) {
            Media.Color color = (Media.Color)value;

            // Writes lowercase alpha, red, green and blue pairs in that order; for example, A 255,
            // R 16, G 32, B 48 gives "ff102030".
            return String.Format("{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            String text = (String)value;
            // Any other length gives null, including text with a leading "#". A pair that is not
            // hex also gives null.
            if ((text.Length != 8) && (text.Length != 6)) {
                return null;
            }

            Byte a = 255;
            Byte r;
            if (!Byte.TryParse(text.Substring(0, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out r)) {
                return null;
            }

            Byte g;
            if (!Byte.TryParse(text.Substring(2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out g)) {
                return null;
            }

            Byte b;
            if (!Byte.TryParse(text.Substring(4, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b)) {
                return null;
            }

            // Six digits are read as red, green and blue with full alpha: "102030" gives A 255, R
            // 16, G 32, B 48.
            if (text.Length == 6) {
                return Media.Color.FromArgb(a, r, g, b);
            }

            Byte a2;
            if (!Byte.TryParse(text.Substring(6, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out a2)) {
                return null;
            }

            return Media.Color.FromArgb(r, g, b, a2);
        }
    }
}

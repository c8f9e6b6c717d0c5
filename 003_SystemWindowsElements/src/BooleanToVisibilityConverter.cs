/*
 * Turns a Boolean binding value into a Visibility, one way only. True shows the element, and false
 * hides it but keeps its layout space, since Hidden is used rather than Collapsed. Any input that
 * is not a Boolean, null included, gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace System.Windows.Elements {
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    internal class BooleanToVisibilityConverter : IValueConverter {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
            if (value is Boolean) {
                if ((Boolean)value == true) {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }

            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}

/*
 * Turns path-markup text into a MAUI geometry for bindings. Empty, whitespace, non-string or
 * unparsable input returns null, so a bad value yields no shape instead of an exception.
 */
using System;
using System.Globalization;

namespace PELRAFEN.Converters
{
    public class StringToGeometryConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is string data && !string.IsNullOrWhiteSpace(data))
            {
                try
                {
                    var converter = new Microsoft.Maui.Controls.Shapes.PathGeometryConverter();
                    // Parsing uses the invariant culture and ignores the culture argument, so
                    // numbers in the markup must use dots as decimal separators.
                    return converter.ConvertFromInvariantString(data);
                }
                catch
                {
                    // Any parse exception is swallowed here.
                    return null;
                }
            }
            return null;
        }
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

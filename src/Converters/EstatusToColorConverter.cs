/*
 * Maps a status string to a display color for MAUI bindings. In dark theme the completed status
 * gets a brighter green. Any other string, a null, or a non-string value becomes gray. Conversion
 * runs one way only.
 */
using Microsoft.Maui.Graphics;
using System;
using System.Globalization;

namespace PELRAFEN.Converters
{
    public class EstatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string estado)
            {
                // The theme is read on every call, so a theme change affects only bindings that
                // are evaluated again. A null Application.Current counts as light.
                var isDark = Application.Current?.RequestedTheme == AppTheme.Dark;

                // Matching is exact and case-sensitive. For example, "completado" falls through to
                // gray.
                return estado switch
                {
                    "COMPLETADO" => isDark ? Color.FromArgb("#00E676") : Color.FromArgb("#2E7D32"),
                    "EN PROCESO" => Color.FromArgb("#F9BD0B"),
                    "ACTIVO" => Color.FromArgb("#F9BD0B"),
                    _ => Colors.Gray
                };
            }

            return Colors.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

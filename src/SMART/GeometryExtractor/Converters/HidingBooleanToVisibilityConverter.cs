/*
 * Converts a bool to Visibility for a binding, and back again, using Hidden instead of Collapsed
 * for false. Any other input type throws an ArgumentException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SMART.GeometryExtractor.Converters
{
    /// <summary>
    /// True shows the element; false and null hide it and keep its space.
    /// </summary>
    public class HidingBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Hidden;
            }
            if (!(value is bool))
            {
                throw new ArgumentException("Expected a bool, not " + value.GetType().FullName, "value");
            }
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            if (!(value is Visibility))
            {
                throw new ArgumentException("Expected a Visibility, not " + value.GetType().FullName, "value");
            }
            // Only Visible gives true; Hidden and Collapsed both give false, so a round trip of
            // Collapsed comes back as Hidden.
            return Visibility.Visible == (Visibility)value;
        }
    }
}

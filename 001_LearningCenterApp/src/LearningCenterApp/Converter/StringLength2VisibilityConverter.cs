/*
 * Maps a bound value to a Visibility for one-way bindings: null, empty or non-string values
 * collapse the element, and any non-empty string shows it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LearningCenterApp.Converter
{
    public class StringLength2VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value as string))
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the Visibility unchanged; no text is rebuilt from it.
            return value;
        }
    }
}

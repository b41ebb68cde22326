using System.Globalization;

namespace Obverio.App.Banca.Converters;

/// <summary>
/// Inverts a bool, so a "no results" view shows while its list has nothing.
/// </summary>
public class VisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(value is bool b && b);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(value is bool b && b);
    }
}

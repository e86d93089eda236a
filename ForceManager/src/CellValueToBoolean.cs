using System;
using System.Globalization;
using System.Windows.Data;

namespace ForceManager
{
    /// <summary>
    /// Binds the "True"/"False" text of a Flag or Status cell to a check box; any other text shows
    /// unchecked.
    /// </summary>
    public class CellValueToBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bl = false;

            return (bool.TryParse(value as string, out bl) && bl);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (((value is bool) && (bool)value) ? true.ToString() : false.ToString());
        }
    }
}

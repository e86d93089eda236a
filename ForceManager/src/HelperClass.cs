/*
 * Provides WPF value converters that turn account data, log record types and selector indexes into
 * display values for bindings. The account converters join two text fields and fall back to a
 * string resource when both are empty. The log converter maps a record type to a brush resource.
 * The selector converter maps between a 1-based index and an entry of a string array given as the
 * converter parameter. Only the selector converter supports converting back.
 */
using ForceManagerAccount;

using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;

namespace ForceManager
{
    [ValueConversion(typeof(AccountInfo), typeof(string))]
    public class AccountInfoFullName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AccountInfo ai = (AccountInfo)value;

            // An empty part is left out, so no stray space appears. When both parts are empty, the
            // localized "Name" string is shown instead.
            if (ai.strFirstName.Length != 0 && ai.strLastName.Length == 0)
                return ai.strFirstName;
            else if (ai.strFirstName.Length == 0 && ai.strLastName.Length != 0)
                return ai.strLastName;
            else if (ai.strFirstName.Length != 0 && ai.strLastName.Length != 0)
                return string.Format("{0} {1}", ai.strFirstName, ai.strLastName);
            else
                return (Application.Current as App).FindStringResource("Name");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(AccountInfo), typeof(string))]
    public class AccountInfoAddress : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AccountInfo ai = (AccountInfo)value;

            // Address and city are joined with ", " only when both are present. When both are
            // empty, the localized "Address" string is shown.
            if (ai.strAddress.Length != 0 && ai.strCity.Length == 0)
                return ai.strAddress;
            else if (ai.strAddress.Length == 0 && ai.strCity.Length != 0)
                return ai.strCity;
            else if (ai.strAddress.Length != 0 && ai.strCity.Length != 0)
                return string.Format("{0}, {1}", ai.strAddress, ai.strCity);
            else
                return (Application.Current as App).FindStringResource("Address");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(LogRecordViewType), typeof(SolidColorBrush))]
    public class LogRecordTypeBackground : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Each known type picks a named brush resource, and any other value uses the
                // "WhiteGrayColor" brush.
                switch((LogRecordViewType)value)
                {
                    case LogRecordViewType.Alarm:
                        return (SolidColorBrush)Application.Current.FindResource("OrangeGrayColor");
                    case LogRecordViewType.Arming:
                        return (SolidColorBrush)Application.Current.FindResource("BlueGrayColor");
                    case LogRecordViewType.Fail:
                        return (SolidColorBrush)Application.Current.FindResource("GreenGrayColor");
                    default:
                        return (SolidColorBrush)Application.Current.FindResource("WhiteGrayColor");
                }
            }
            catch
            {
                // A missing resource, a failed cast or a value of the wrong type falls back to a
                // fixed WhiteSmoke brush instead of breaking the binding.
                return Brushes.WhiteSmoke;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(int), typeof(string))]
    public class SelectorIndexToValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int         i32Value = (int)value;
            string[]    strValueList = (string[])parameter;

            if (null == strValueList || 0 == strValueList.Length)
            {
                // Without a list, the "InvalidSelectorList" resource is shown, or an empty string
                // if that lookup throws.
                try { return (Application.Current as App).FindStringResource("InvalidSelectorList"); }
                catch { return string.Empty; }
            }
            else
            {
                // The value is 1-based, and 0 or a value past the end shows the first entry. For
                // example, with {"A","B","C"}, 2 gives "B" and 5 gives "A".
                if (0 == i32Value || i32Value > strValueList.Length)
                    return strValueList[0];

                return strValueList[i32Value - 1];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int         i32Index = 0;
            string      strValue = (string)value;
            string[]    strValueList = (string[])parameter;

            if (null == strValueList || 0 == strValueList.Length || null == strValue || 0 == strValue.Length)
                return 0;

            i32Index = Array.IndexOf(strValueList, strValue);

            // The result is the entry's 1-based position, or 0 when it is not found. For example,
            // "C" gives 3 and "X" gives 0, and 0 in turn displays as the first entry.
            return -1 == i32Index ? 0 : i32Index + 1;
        }
    }
}

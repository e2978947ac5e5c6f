/*
 * Decides from a bool focus flag whether a gamepad-specific visual applies. With the parameter
 * "True" it returns true only when the value is true and Gamepad.State is Connected. With "False"
 * it returns true only when the value is true and the gamepad is not Connected. The value must be
 * a bool and the parameter must parse as one, or Convert throws. ConvertBack always throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtelin.Evnelia.ImportLibrary.Native;
using System.Windows.Controls.Primitives;



namespace Ixtelin.Evnelia.Services.WindowsSystem
{
    public class IsFocusedOnGamepadStateConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            bool isFocused = (bool)value;
            if (bool.Parse(parameter.ToString()))
            {
                if (isFocused && Gamepad.State == GamepadState.Connected)
                {
                    return true;
                }
            }
            else
            {
                if (isFocused && Gamepad.State != GamepadState.Connected)
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}

/*
 * Defines event data that carries a single double value for events raised with a number.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class DoubleEventArgs : EventArgs
    {
        private double _value;

        public double Value { get { return _value; } set { _value = value; } }
    }
}

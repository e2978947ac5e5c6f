/*
 * Enumerates two kinds of input text limit: numeric or string.
 */
using System;
using System.Windows.Controls;
using Ixtelin.Evnelia.Toolkit.Utility;

namespace Ixtelin.Evnelia.Toolkit.Behaviors
{
    public enum InputTextLimitCategory
    {
        Numeric,
        String,
    }
}

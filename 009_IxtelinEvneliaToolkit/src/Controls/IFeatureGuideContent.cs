/*
 * Contract for feature guide content that holds settable Next and Stop callbacks.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public interface IFeatureGuideContent
    {
        Action Next { get; set; }

        Action Stop { get; set; }
    }
}

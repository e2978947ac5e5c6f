/*
 * Carries the value about to be shown large, plus an optional replacement that handlers may set.
 */
using System;

namespace Ixtelin.Evnelia.Toolkit.Controls
{
    public class GallerySetSelectedContentArgs : EventArgs
    {
        public object SelectedValue { get; set; }

        public object OverrideSelectedContent { get; set; }
    }
}

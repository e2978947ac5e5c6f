/*
 * Adds a playing length to the inherited media file details and raises a change notice through
 * RaisePropertyChanged only when a different value is assigned.
 */

namespace Ixtelin.Evnelia.Model.Community
{
    public class VideoFileInfo : MediaFileInfo
    {
        public const string DurationPropertyName = "Duration";
        private double _duration;
        public double Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // Exact double comparison skips the notice on reassigning the same value, but NaN
                // never equals itself, so assigning NaN notifies every time.
                if (_duration != value)
                {
                    _duration = value;
                    RaisePropertyChanged(DurationPropertyName);
                }
            }
        }
    }
}

/*
 * Pairs an audio device's index with its display name. Either setter raises a change notification
 * only when the value differs. Index starts at 0 and Name at an empty string until assigned.
 */
using System;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class AudioDevice : ObservableObject
    {
        public const string IndexPropertyName = "Index";
        private int _index;

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged(IndexPropertyName);
                }
            }
        }
        public const string NamePropertyName = "Name";
        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(NamePropertyName);
                }
            }
        }

    }
}

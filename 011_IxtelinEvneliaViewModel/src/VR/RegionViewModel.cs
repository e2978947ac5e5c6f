/*
 * Wraps a region code as a bindable display name. The code is uppercased and used to build a
 * string-resource key. The text is looked up again whenever the region changes or a
 * language-change message arrives through the default messenger, so the name follows the current
 * UI language.
 */
namespace Ixtelin.Evnelia.ViewModel.VR
{
    using Ixtelin.Evnelia.Model.System;
    using Ixtelin.Evnelia.Services;
    using Ixtelin.VR.Commons;
    using Ixtelin.WPF.Library.MVVM.Messaging;

    public class RegionViewModel : ObservableObject
    {
        public RegionViewModel(string region)
        {
            // The constructor needs a non-null region, while the Region setter accepts null and
            // clears the text.
            _region = region.ToUpperInvariant();
            RefreshTextProperty();

            Messenger.Default.Register<NotificationMessage<LanguageType>>(this, OnLanguageChanged);
        }

        public const string TextPropertyName = "Text";
        private string _text = null;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text == value)
                {
                    return;
                }

                _text = value;
                RaisePropertyChanged(TextPropertyName);
            }
        }

        public const string RegionPropertyName = "Region";
        private string _region = null;
        public string Region
        {
            get
            {
                return _region;
            }
            set
            {
                // Uppercasing before the comparison makes "us" and "US" the same value, so a
                // change of case alone raises no notification and does no lookup.
                var normalized = value == null ? null : value.ToUpperInvariant();
                if (_region == normalized)
                {
                    return;
                }

                _region = normalized;
                RaisePropertyChanged(RegionPropertyName);
                RefreshTextProperty();
            }
        }

        private void OnLanguageChanged(NotificationMessage<LanguageType> msg)
        {
            RefreshTextProperty();
        }

        private void RefreshTextProperty()
        {
            // A missing resource also yields empty text rather than null.
            if (_region == null)
            {
                _text = string.Empty;
            }
            else
            {
                var key = string.Format("VR_RegionLongName_{0}", _region);
                _text = UtilityHelper.GetStringResources(key) ?? string.Empty;
            }

            // The field is written directly, so Text's notification is raised here on every
            // refresh, even when the text has not changed.
            RaisePropertyChanged(TextPropertyName);
        }
    }
}

/*
 * Holds a screenshot's full-size and small image addresses as change-notifying properties. Each
 * setter returns early on an equal value; otherwise it stores the new value and calls
 * RaisePropertyChanged with the matching name constant. Two screenshots are equal when both
 * addresses match, and the hash is built from the same two fields, so equal instances hash alike.
 */
using System;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class Screenshot : ObservableObject
    {
        public const string FullImageUriProperty = "FullImageUri";
        private Uri _fullImageUri;
        public const string SmallImageUriProperty = "SmallImageUri";
        private Uri _smallImageUri;

        public Uri FullImageUri
        {
            get
            {
                return _fullImageUri;
            }
            set
            {
                // Static object.Equals treats two nulls as equal and handles a null on either
                // side, so clearing an address that is already null raises nothing.
                if (Equals(_fullImageUri, value))
                {
                    return;
                }
                _fullImageUri = value;
                RaisePropertyChanged(FullImageUriProperty);
            }
        }

        public Uri SmallImageUri
        {
            get
            {
                return _smallImageUri;
            }
            set
            {
                if (Equals(_smallImageUri, value))
                {
                    return;
                }
                _smallImageUri = value;
                RaisePropertyChanged(SmallImageUriProperty);
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Screenshot))
            {
                return false;
            }
            var other = (Screenshot)obj;
            return Equals(FullImageUri, other.FullImageUri) && Equals(SmallImageUri, other.SmallImageUri);
        }

        public override int GetHashCode()
        {
            // A null address adds 0, and in C#'s default unchecked context the sum wraps rather
            // than throwing on overflow.
            return (FullImageUri != null ? FullImageUri.GetHashCode() : 0) + (SmallImageUri != null ? SmallImageUri.GetHashCode() : 0);
        }
    }
}

/*
 * Represents a video by its source address and a preview image address, both change-notifying
 * properties whose setters skip equal values. Equality and hashing look only at the source, so two
 * videos with the same source but different images count as equal and fall in the same hash
 * bucket.
 */
using System;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class Video : ObservableObject
    {
        public const string SourceUriPropertyName = "SourceUri";
        private Uri _sourceUri;
        public const string ImageUriPropertyName = "ImageUri";
        private Uri _imageUri;

        public Uri SourceUri
        {
            get
            {
                return _sourceUri;
            }
            set
            {
                if (Equals(_sourceUri, value))
                {
                    return;
                }
                _sourceUri = value;
                RaisePropertyChanged(SourceUriPropertyName);
            }
        }

        public Uri ImageUri
        {
            get
            {
                return _imageUri;
            }
            set
            {
                if (Equals(_imageUri, value))
                {
                    return;
                }
                _imageUri = value;
                RaisePropertyChanged(ImageUriPropertyName);
            }
        }

        public override int GetHashCode()
        {
            // The hash uses the source alone to stay consistent with Equals; a null source hashes
            // to 0, matching any other video with no source.
            return SourceUri != null ? SourceUri.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Video))
            {
                return false;
            }
            var other = obj as Video;
            return Equals(SourceUri, other.SourceUri);
        }
    }
}

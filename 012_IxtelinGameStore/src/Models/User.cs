/*
 * Describes a user by numeric ID, nickname and avatar address. Each property stores a new value
 * and calls RaisePropertyChanged with its name constant only when the value actually differs. No
 * equality override is present, so two User instances compare by reference.
 */
using System;
using Ixtelin.WPF.Library;

namespace Ixtelin.GameStore.Models
{
    public class User : ObservableObject
    {
        public const string IDPropertyName = "ID";
        private int _id;
        public const string NickNamePropertyName = "NickName";
        private string _nickName;
        public const string AvatarUriPropertyName = "AvatarUri";
        private Uri _avatarUri;

        public int ID
        {
            get { return _id; }
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(IDPropertyName);
            }
        }

        public string NickName
        {
            get { return _nickName; }
            set
            {
                // String == compares content ordinally, so assigning an equal string, or null over
                // null, raises nothing; null and empty still count as different.
                if (_nickName == value)
                {
                    return;
                }

                _nickName = value;
                RaisePropertyChanged(NickNamePropertyName);
            }
        }

        public Uri AvatarUri
        {
            get { return _avatarUri; }
            set
            {
                if (Equals(_avatarUri, value))
                {
                    return;
                }

                _avatarUri = value;
                RaisePropertyChanged(AvatarUriPropertyName);
            }
        }
    }
}

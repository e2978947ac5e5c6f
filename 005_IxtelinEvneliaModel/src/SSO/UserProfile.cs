/*
 * Keeps one account holder's profile as a set of independent properties. Each setter stores a
 * value and calls RaisePropertyChanged with the property's name, but only when the new value
 * differs from the stored one. No setter checks ranges, so a month of 13 is stored as given, and
 * Age is set on its own rather than worked out from the birth fields. Clone returns a new profile
 * that carries every field.
 */
using System;
using Ixtelin.WPF.Library;
using Ixtelin.Evnelia.Model.System;

namespace Ixtelin.Evnelia.Model.SSO
{
    /// <summary>
    /// Runtime formatters persist this type through its private fields, so renaming or retyping a
    /// field changes the stored shape.
    /// </summary>
    [Serializable]
    public class UserProfile : ObservableObject
    {
        /// <summary>
        /// The <see cref="BirthYear" /> property's name.
        /// </summary>
        public const string BirthYearPropertyName = "BirthYear";

        /// <summary>
        /// This stays 0 until it is set, while month and day start at 1, so a fresh profile's birth
        /// date reads as year 0, month 1, day 1.
        /// </summary>
        private int _birthYear;
        /// <summary>
        /// The <see cref="BirthMonth" /> property's name.
        /// </summary>
        public const string BirthMonthPropertyName = "BirthMonth";

        /// <summary>
        /// The <see cref="BirthDay" /> property's name.
        /// </summary>
        public const string BirthDayPropertyName = "BirthDay";

        /// <summary>
        /// Updating BirthYear, BirthMonth or BirthDay leaves this unchanged, so a caller that
        /// changes the birth date must set Age itself.
        /// </summary>
        private int _age = 0;
        /// <summary>
        /// Gender and language have no initializer, so they start at their type's default value.
        /// </summary>
        private UserGender _gender;
        private LanguageType _language;

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                // String != compares contents, so assigning an equal string raises nothing.
                // Assigning null counts as a change from the empty default, and the getter then
                // returns null.
                if (value != _id)
                {
                    _id = value;
                    RaisePropertyChanged("ID");
                }
            }
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (value != _firstName)
                {
                    _firstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (value != _lastName)
                {
                    _lastName = value;
                    RaisePropertyChanged("LastName");
                }
            }
        }

        public string Nickname
        {
            get
            {
                return _nickname;
            }
            set
            {
                if (value != _nickname)
                {
                    _nickname = value;
                    RaisePropertyChanged("Nickname");
                }
            }
        }

        public string LoginID
        {
            get
            {
                return _loginId;
            }
            set
            {
                if (value != _loginId)
                {
                    _loginId = value;
                    RaisePropertyChanged("LoginID");
                }
            }
        }

        /// <summary>
        /// Sets and gets the BirthYear property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BirthYear
        {
            get
            {
                return _birthYear;
            }

            set
            {
                // The early return means writing back the same number, as a two-way binding may
                // do, raises no second notification.
                if (_birthYear == value)
                {
                    return;
                }

                _birthYear = value;
                RaisePropertyChanged(BirthYearPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the BirthMonth property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BirthMonth
        {
            get { return _birthMonth; }

            set
            {
                if (_birthMonth == value)
                {
                    return;
                }

                _birthMonth = value;
                RaisePropertyChanged(BirthMonthPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the BirthDay property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BirthDay
        {
            get { return _birthDay; }

            set
            {
                if (_birthDay == value)
                {
                    return;
                }

                _birthDay = value;
                RaisePropertyChanged(BirthDayPropertyName);
            }
        }

        public int Age
        {
            get
            {
                return _age;
            }
            set
            {
                if (value != _age)
                {
                    _age = value;
                    RaisePropertyChanged("Age");
                }
            }
        }

        public UserGender Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                if (value != _gender)
                {
                    _gender = value;
                    RaisePropertyChanged("Gender");
                }
            }
        }

        public LanguageType Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (value != _language)
                {
                    _language = value;
                    RaisePropertyChanged("Language");
                }
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (value != _country)
                {
                    _country = value;
                    RaisePropertyChanged("Country");
                }
            }
        }

        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                if (value != _city)
                {
                    _city = value;
                    RaisePropertyChanged("City");
                }
            }
        }

        public string AboutMe
        {
            get
            {
                return _aboutMe;
            }
            set
            {
                if (value != _aboutMe)
                {
                    _aboutMe = value;
                    RaisePropertyChanged("AboutMe");
                }
            }
        }

        public UserProfile Clone()
        {
            // Copies every field of the profile without raising PropertyChanged. A new instance
            // starts with no listeners, so setting a property on the copy leaves the original and
            // its listeners untouched.
            return new UserProfile
            {
                _id = _id,
                _firstName = _firstName,
                _lastName = _lastName,
                _nickname = _nickname,
                _loginId = _loginId,
                _birthYear = _birthYear,
                _birthMonth = _birthMonth,
                _birthDay = _birthDay,
                _age = _age,
                _gender = _gender,
                _language = _language,
                _country = _country,
                _city = _city,
                _aboutMe = _aboutMe
            };
        }

        /// <summary>
        /// These initializers run before the constructor body wherever they sit in the class, so
        /// every string property reads as empty, not null, on a new instance.
        /// </summary>
        private string _id = string.Empty;
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _nickname = string.Empty;
        private string _loginId = string.Empty;
        private int _birthMonth = 1;
        private int _birthDay = 1;
        private string _country = string.Empty;
        private string _city = string.Empty;
        private string _aboutMe = string.Empty;

        /// <summary>
        /// This does nothing beyond the field initializers, so new UserProfile() gives empty
        /// strings, month and day 1, and year and age 0.
        /// </summary>
        public UserProfile()
        {
        }
    }
}

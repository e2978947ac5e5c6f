/*
 * Models one system tweak: an identifying code, a description, the type and name of the value it
 * changes, its default, new and recommended values, and whether it has already been applied. Only
 * Code, ValueNew and RecommendValue are written by the XML serializer; the rest are XmlIgnore and
 * are filled in at runtime. Setting HasBeenTweaked also sets IsSelectedForTweak to the opposite
 * value, so an applied tweak is deselected and a reverted one is reselected. Clone gives a new
 * item with every field copied, which suffices because all of them are strings, ints or bools.
 */
using System;
using System.Xml.Serialization;
using Ixtelin.WPF.Library;

namespace Ixtelin.Evnelia.Model.Core
{
    public class TweakItem : ObservableObject
    {
        public const string CodePropertyName = "Code";
        private string _code = string.Empty;
        public string Code
        {
            get { return _code; }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    RaisePropertyChanged(CodePropertyName);
                }
            }
        }

        public const string DescribePropertyName = "Describe";
        private string _describe = string.Empty;
        [XmlIgnore]
        public string Describe
        {
            get { return _describe; }
            set
            {
                if (_describe != value)
                {
                    _describe = value;
                    RaisePropertyChanged(DescribePropertyName);
                }
            }
        }

        public const string ValueTypePropertyName = "ValueType";
        private int _valueType;
        [XmlIgnore]
        public int ValueType
        {
            get { return _valueType; }
            set
            {
                if (_valueType != value)
                {
                    _valueType = value;
                    RaisePropertyChanged(ValueTypePropertyName);
                }
            }
        }

        public const string ValueNamePropertyName = "ValueName";
        private string _valueName = string.Empty;
        [XmlIgnore]
        public string ValueName
        {
            get { return _valueName; }
            set
            {
                if (_valueName != value)
                {
                    _valueName = value;
                    RaisePropertyChanged(ValueNamePropertyName);
                }
            }
        }

        public const string ValueDefaultPropertyName = "ValueDefault";
        private string _valueDefault = string.Empty;
        [XmlIgnore]
        public string ValueDefault
        {
            get { return _valueDefault; }
            set
            {
                if (_valueDefault != value)
                {
                    _valueDefault = value;
                    RaisePropertyChanged(ValueDefaultPropertyName);
                }
            }
        }

        public const string ValueNewPropertyName = "ValueNew";
        private string _valueNew = string.Empty;
        public string ValueNew
        {
            get { return _valueNew; }
            set
            {
                if (_valueNew != value)
                {
                    _valueNew = value;
                    RaisePropertyChanged(ValueNewPropertyName);
                }
            }
        }

        public const string HasBeenTweakedPropertyName = "HasBeenTweaked";
        private bool _hasBeenTweaked;
        [XmlIgnore]
        public bool HasBeenTweaked
        {
            get { return _hasBeenTweaked; }
            set
            {
                if (_hasBeenTweaked != value)
                {
                    _hasBeenTweaked = value;
                    RaisePropertyChanged(HasBeenTweakedPropertyName);
                    // Runs after the HasBeenTweaked notification and goes through the
                    // IsSelectedForTweak setter, so a second notification follows only if the
                    // selection actually changes. For example, an item starting at false and true
                    // that becomes tweaked ends at true and false.
                    IsSelectedForTweak = !_hasBeenTweaked;
                }
            }
        }

        public const string IsSelectedForTweakPropertyName = "IsSelectedForTweak";
        /// <summary>
        /// Defaults to true so that a new, untweaked item starts selected. Setting it directly
        /// later has no effect on HasBeenTweaked.
        /// </summary>
        private bool _isSelectedForTweak = true;
        [XmlIgnore]
        public bool IsSelectedForTweak
        {
            get { return _isSelectedForTweak; }
            set
            {
                if (_isSelectedForTweak != value)
                {
                    _isSelectedForTweak = value;
                    RaisePropertyChanged(IsSelectedForTweakPropertyName);
                }
            }
        }

        public const string RecommendValuePropertyName = "RecommendValue";
        private string _recommendValue = string.Empty;
        public string RecommendValue
        {
            get { return _recommendValue; }
            set
            {
                if (_recommendValue != value)
                {
                    _recommendValue = value;
                    RaisePropertyChanged(RecommendValuePropertyName);
                }
            }
        }

        /// <summary>
        /// Lets callers force bindings to re-read Describe without assigning it; the setter alone
        /// stays silent when the string is unchanged.
        /// </summary>
        public void RaiseTweaksDescribePropertyChanged()
        {
            RaisePropertyChanged("Describe");
        }

        public TweakItem Clone()
        {
            // Because every field is a string, int or bool, the copy can be edited without
            // touching the original's values. A new instance starts with no listeners.
            return new TweakItem
            {
                _code = _code,
                _describe = _describe,
                _valueType = _valueType,
                _valueName = _valueName,
                _valueDefault = _valueDefault,
                _valueNew = _valueNew,
                _hasBeenTweaked = _hasBeenTweaked,
                _isSelectedForTweak = _isSelectedForTweak,
                _recommendValue = _recommendValue
            };
        }
    }
}

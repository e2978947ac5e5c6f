/*
 * Wraps any value with display text looked up from string resources. The text is refreshed
 * whenever the default messenger delivers a LanguageType notification. Equality and hashing use
 * only the wrapped value, so two wrappers of the same value are equal even if their text differs.
 */
using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Services;
using Ixtelin.WPF.Library;
using Ixtelin.WPF.Library.MVVM.Messaging;
using System;

namespace Ixtelin.Evnelia.ViewModel.VR
{
	public class EnumViewModel : ObservableObject
	{
		public object Value
		{
			get
			{
				return this._value;
			}
		}

		public string Text
		{
			get
			{
				return this._text;
			}
		}

		public EnumViewModel(object value)
		{
			this._value = value;
			this.RefreshTextProperty();
			Messenger.Default.Register<NotificationMessage<LanguageType>>(this, new Action<NotificationMessage<LanguageType>>(this.OnLanguageChanged));
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", this._value, this._text);
		}

		public override int GetHashCode()
		{
			if (this._value != null)
			{
				return this._value.GetHashCode();
			}
			// A null value hashes to 0, which agrees with Equals treating two null-valued wrappers
			// as equal.
			return 0;
		}

		public override bool Equals(object obj)
		{
			return obj is EnumViewModel && object.Equals(this._value, (obj as EnumViewModel)._value);
		}

		public static bool operator ==(EnumViewModel left, EnumViewModel right)
		{
			// Both null gives true. A null left with a non-null right gives false. Otherwise the
			// call goes to Equals.
			return (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null)) || (!object.ReferenceEquals(left, null) && left.Equals(right));
		}

		public static bool operator !=(EnumViewModel left, EnumViewModel right)
		{
			return (!object.ReferenceEquals(left, null) || !object.ReferenceEquals(right, null)) && (object.ReferenceEquals(left, null) || !left.Equals(right));
		}

		private void OnLanguageChanged(NotificationMessage<LanguageType> msg)
		{
			this.RefreshTextProperty();
		}

		private void RefreshTextProperty()
		{
			if (this._value == null)
			{
				this._text = string.Empty;
			}
			else
			{
				// The key is the type's full name, a dot, and the value's ToString. For example,
				// value Red of enum Demo.Color gives "Demo.Color.Red".
				string key = string.Format("{0}.{1}", this._value.GetType().FullName, this._value);
				// A null lookup result becomes an empty string, so Text is never null.
				this._text = (UtilityHelper.GetStringResources(key) ?? string.Empty);
			}
			// Raised on every refresh, even when the text is unchanged.
			base.RaisePropertyChanged("Text");
		}

		public const string ValuePropertyName = "Value";

		public const string TextPropertyName = "Text";

		private object _value;

		private string _text;
	}
}

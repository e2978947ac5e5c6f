using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Ixtelin.Evnelia.ViewModel.GameCast;

namespace Ixtelin.Evnelia.ViewModel
{
    /// <summary>
    /// A game-cast settings page whose inputs can be refused (a hotkey that another program holds): SetError records
    /// the error of a property and IDataErrorInfo hands it to the property's binding. The Pro state, its change and
    /// the upgrade offer come from <see cref="VMGameCastNavigation"/>.
    /// </summary>
    public class ValidationBaseViewModel : VMGameCastNavigation, IDataErrorInfo
    {
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public string this[string columnName]
        {
            get
            {
                string error;
                return columnName != null && _errors.TryGetValue(columnName, out error) ? error : string.Empty;
            }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Values); }
        }

        /// <summary>
        /// Sets the error of the property; an empty error clears it.
        /// </summary>
        protected void SetError(string propertyName, string error)
        {
            string oldError;
            _errors.TryGetValue(propertyName, out oldError);
            if ((oldError ?? string.Empty) == (error ?? string.Empty))
            {
                return;
            }

            if (string.IsNullOrEmpty(error))
            {
                _errors.Remove(propertyName);
            }
            else
            {
                _errors[propertyName] = error;
            }
            RaisePropertyChanged(propertyName);
        }

        protected void SetError<T>(Expression<Func<T>> propertyExpression, string error)
        {
            SetError(GetPropertyName(propertyExpression), error);
        }
    }
}

using Ixtelin.WPF.Library.MVVM;
using System.Windows;

namespace Ixtelin.Evnelia.Services.System
{
    public static class ApplicationSettings
	{
		/// <summary>
		/// The _default
		/// </summary>
		private static ISettings _default;

		/// <summary>
		/// Initializes static members of the <see cref="ApplicationSettings"/> class.
		/// </summary>
		static ApplicationSettings()
		{
			_default = Application.Current as ISettings;
		}

		/// <summary>
		/// Saves the setting.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="value">The value.</param>
		public static void SaveSetting(string propertyName, object value)
		{
			_default[propertyName] = value;
			_default.Save();
		}

		/// <summary>
		/// Gets the setting.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		public static T GetSetting<T>(string propertyName)
		{
			return (T)_default[propertyName];
		}
	}
}

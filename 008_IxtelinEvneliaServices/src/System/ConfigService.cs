using Ixtelin.Evnelia.Model.System;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.Utilities;
using Ixtelin.WPF.Library.Helper;
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Threading;

namespace Ixtelin.Evnelia.Services.System
{
	public static class ConfigService
	{
		private static SemaphoreSlim _userProfileHandleSemaphore = new SemaphoreSlim(1);
		private static SemaphoreSlim _userConfigHandleSemaphore = new SemaphoreSlim(1);
		private static SemaphoreSlim _appConfigHandleSemaphore = new SemaphoreSlim(1);
		private static SemaphoreSlim _userDefragRemoveListHandleSemaphore = new SemaphoreSlim(1);

		/// <summary>
		/// Occurs when [user config changed].
		/// </summary>
		public static event EventHandler UserConfigChanged;
		private static void RaiseUserConfigChanged()
		{
			EventHandler handler = UserConfigChanged;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}

		/// <summary>
		/// Saves the user profile.
		/// </summary>
		/// <param name="userProfile">The user profile.</param>
		/// <returns>true if the profile was written; otherwise false.</returns>
		public static async Task<bool> SaveUserProfileAsync(object userProfile)
		{
			await _userProfileHandleSemaphore.WaitAsync();

			try
			{
				return await GenerateConfigFileAsync(ConstantResource.UserProfleFilePath, userProfile);
			}
			catch
			{ return false; }
			finally
			{
				_userProfileHandleSemaphore.Release();
			}
        }

		/// <summary>
		/// Reads the user profile.
		/// </summary>
		/// <returns>Task&lt;UserProfile&gt;.</returns>
		public static async Task<UserProfile> ReadUserProfileAsync()
		{
			await _userProfileHandleSemaphore.WaitAsync();
			try
			{
				return await ReadConfigAsync<UserProfile>(ConstantResource.UserProfleFilePath);
			}
			catch
			{
				return new UserProfile();
			}
			finally
			{
				_userProfileHandleSemaphore.Release();
			}
		}

		/// <summary>
		/// Saves the user config.
		/// </summary>
		/// <param name="userConfig">The user config.</param>
		/// <returns>true if the config was written; otherwise false.</returns>
		public static async Task<bool> SaveUserConfigAsync(object userConfig)
		{
			await _userConfigHandleSemaphore.WaitAsync();

			bool saved = false;
			try
			{
				saved = await GenerateConfigFileAsync(ConstantResource.UserConfigFilePath, userConfig);
			}
			catch
			{ }
			finally
			{
				_userConfigHandleSemaphore.Release();
			}

			if (saved)
				RaiseUserConfigChanged();
			return saved;
		}

		/// <summary>
		/// Reads the user config.
		/// </summary>
		/// <returns>Task&lt;UserConfig&gt;.</returns>
		public static async Task<UserConfig> ReadUserConfigAsync()
		{
			await _userConfigHandleSemaphore.WaitAsync();
			try
			{
				return await ReadConfigAsync<UserConfig>(ConstantResource.UserConfigFilePath);
			}
			catch
			{
				return new UserConfig();
			}
			finally
			{
				_userConfigHandleSemaphore.Release();
			}
		}

		/// <summary>
		/// Saves the application config.
		/// </summary>
		/// <param name="appConfig">The application config.</param>
		/// <returns>Task.</returns>
		public static async Task SaveAppConfigAsync(object appConfig)
		{
			await _appConfigHandleSemaphore.WaitAsync();

			try
			{
				await GenerateConfigFileAsync(ConstantResource.AppConfigFilePath, appConfig);
			}
			catch
			{ }
			finally
			{
				_appConfigHandleSemaphore.Release();
			}
		}

		/// <summary>
		/// Reads the application config.
		/// </summary>
		/// <returns>Task&lt;AppConfig&gt;.</returns>
		public static async Task<AppConfig> ReadAppConfigAsync()
		{
			await _appConfigHandleSemaphore.WaitAsync();
			try
			{
				return await ReadConfigAsync<AppConfig>(ConstantResource.AppConfigFilePath);
			}
			catch
			{
				return new AppConfig();
			}
			finally
			{
				_appConfigHandleSemaphore.Release();
			}
		}

		/// <summary>
		/// Releases the resources.
		/// </summary>
		public static void ReleaseResources()
		{
			_userProfileHandleSemaphore.Dispose();
			_userConfigHandleSemaphore.Dispose();
			_appConfigHandleSemaphore.Dispose();
		}

		/// <summary>
		/// Saves the user defrag remove list.
		/// </summary>
		/// <param name="userProfile">The user defrag remove list.</param>
		/// <returns>Task.</returns>
		public static async Task SaveUserDefragRemoveListAsync(object userProfile)
		{
			await _userDefragRemoveListHandleSemaphore.WaitAsync();

			try
			{
				await GenerateConfigFileAsync(ConstantResource.UserDefragRemoveListFilePath, userProfile);
			}
			catch
			{ }
			finally
			{
				_userDefragRemoveListHandleSemaphore.Release();
			}
		}

		/// <summary>
		/// Reads the user defrag remove list.
		/// </summary>
		/// <returns>Task&lt;RemovedDefragItemList&gt;.</returns>
		public static async Task<RemovedDefragItemList> ReadUserDefragRemoveListAsync()
		{
			if (File.Exists(ConstantResource.UserDefragRemoveListFilePath))
			{
				await _userDefragRemoveListHandleSemaphore.WaitAsync();
				try
				{
					return await ReadConfigAsync<RemovedDefragItemList>(ConstantResource.UserDefragRemoveListFilePath);
				}
				catch
				{
					return new RemovedDefragItemList();
				}
				finally
				{
					_userDefragRemoveListHandleSemaphore.Release();
				}
			}
			else
			{
				return new RemovedDefragItemList();
			}
		}


		/// <summary>
		/// Generates the config file.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path">The path.</param>
		/// <returns>Task.</returns>
		public static async Task<bool> GenerateConfigFileAsync<T>(string path) where T : class
		{
			try
			{
				await XmlHelper.SerializeAsync(path, Activator.CreateInstance(typeof(T)));
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Generates the config file.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path">The path.</param>
		/// <returns>true if the file was written; otherwise false.</returns>
		public static bool GenerateConfigFile<T>(string path) where T : class
		{
			try
			{
                XmlHelper.Serialize(path, Activator.CreateInstance(typeof(T)));
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Generates the config file.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="configFile">The configuration file.</param>
		/// <returns>Task.</returns>
		public static async Task<bool> GenerateConfigFileAsync(string path, object configFile)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				await XmlHelper.SerializeAsync(path, configFile);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Generates the config file.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="configFile">The configuration file.</param>
		/// <returns>true if the file was written; otherwise false.</returns>
		public static bool GenerateConfigFile(string path, object configFile)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
                XmlHelper.Serialize(path, configFile);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Reads the configuare.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path">The path.</param>
		/// <returns>Task&lt;T&gt;.</returns>
		public static async Task<T> ReadConfigAsync<T>(string path) where T : class
		{
            return await XmlHelper.DeserializeFromFileAsync<T>(path);
		}

		/// <summary>
		/// Reads the config.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path">The path.</param>
		/// <returns>T.</returns>
		public static T ReadConfig<T>(string path) where T : class
		{
            return XmlHelper.DeserializeFromFile<T>(path);
		}

		/// <summary>
		/// Modifies the config value.
		/// </summary>
		/// <param name="filePath">The path.</param>
		/// <param name="elementName">Name of the element.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static bool ModifyConfigValue(string filePath, string elementName, string value)
		{
			try
			{
				XDocument document = XDocument.Load(filePath);
				string xpointer = string.Format("./{0}", elementName);
				document.Root.XPathSelectElement(xpointer).Value = value;
				document.Save(filePath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Modifies the config value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="elementExp">The element expression.</param>
		/// <param name="value">The element value.</param>
		/// <returns></returns>
		public static bool ModifyConfigValue<T>(Expression<Action<T>> elementExp, string value)
		{
			try
			{
				string typeName = string.Empty;
				string propertyName = string.Empty;
				ResolveExpression<T>(elementExp, out typeName, out propertyName);

				string filePath = GetConfigPath(typeName);
				return ModifyConfigValue(filePath, propertyName, value);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Modifies the config value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="elementExp">The element expression.</param>
		/// <param name="elementValue">The element value.</param>
		/// <param name="conditionExp">The condition expression.</param>
		/// <param name="conditionValue">The condition value.</param>
		/// <returns></returns>
		public static bool ModifyConfigValue<T>(Expression<Action<T>> elementExp, string elementValue, Expression<Action<T>> conditionExp, string conditionValue)
		{
			try
			{
				string typeName = string.Empty;
				string propertyName = string.Empty;
				ResolveExpression<T>(elementExp, out typeName, out propertyName);
				string filePath = GetConfigPath(typeName);

				string nodeName = string.Empty;
				string condition = string.Empty;
				ResolveExpression<T>(conditionExp, out nodeName, out condition);

				return ModifyConfigValue(filePath, nodeName, propertyName, elementValue, condition, conditionValue);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Modifies the config value.
		/// </summary>
		/// <param name="filePath">The path.</param>
		/// <param name="nodeName">Name of the node.</param>
		/// <param name="elementName">Name of the element.</param>
		/// <param name="elementValue">The element value.</param>
		/// <param name="condition">The condition.</param>
		/// <param name="condtionValue">The condtion value.</param>
		/// <returns></returns>
		public static bool ModifyConfigValue(string filePath, string nodeName, string elementName, string elementValue, string condition, string condtionValue)
		{
			try
			{
				XDocument document = XDocument.Load(filePath);
				string quotedValue = condtionValue != null && condtionValue.Contains("'") ? "\"" + condtionValue + "\"" : "'" + condtionValue + "'";
				document.Root.XPathSelectElement(string.Format("descendant::{0}[{1}={2}]", nodeName, condition, quotedValue)).XPathSelectElement(string.Format("./{0}", elementName)).Value = elementValue;
				document.Save(filePath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the element value.
		/// </summary>
		/// <param name="filePath">The path.</param>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public static string GetElementValue(string filePath, string name)
		{
			XDocument document = XDocument.Load(filePath);
			string xpointer = string.Format("./{0}", name);
			return document.Root.XPathSelectElement(xpointer).Value;
		}

		/// <summary>
		/// Modifies the elements values.
		/// </summary>
		/// <param name="filePath">The path.</param>
		/// <param name="elements">The elements.</param>
		/// <param name="values">The values.</param>
		/// <returns></returns>
		public static bool ModifyElementsValues(string filePath, string[] elements, string[] values)
		{
			try
			{
				XDocument document = XDocument.Load(filePath);
				for (int i = 0; i < elements.Length; i++)
				{
					string xpointer = string.Format("./{0}", elements[i]);
					document.Root.XPathSelectElement(xpointer).Value = values[i];
				}
				document.Save(filePath);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static string GetConfigPath(string typeName)
		{
			string filePath = string.Format("{0}\\{1}.xml", ConstantResource.CurrentUserConfigDirectory, typeName);
			return filePath;
		}

		private static void ResolveExpression<T>(
			Expression<Action<T>> propertyExpression,
			out string typeName,
			out string propertyName)
		{
			if (propertyExpression == null)
			{
				throw new ArgumentNullException("propertyExpression");
			}

			var body = propertyExpression.Body as MethodCallExpression;
			if (body == null)
			{
				throw new ArgumentException("Invalid argument", "propertyExpression");
			}

			var memberExpression = body.Object as MemberExpression;

			if (memberExpression == null)
			{
				throw new ArgumentException("Argument is not a property", "propertyExpression");
			}

			propertyName = memberExpression.Member.Name;
			typeName = propertyExpression.Parameters[0].Type.Name;
		}
	}
}

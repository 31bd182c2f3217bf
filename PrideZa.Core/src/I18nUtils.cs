/*
 * Looks up localized text in one of three resource bundles chosen by name. The configured language
 * is used when it is set; otherwise the current UI culture is used. An unknown bundle name yields
 * an empty string.
 */
using System.Globalization;
using System.Resources;
using PrideZa.Core.Properties;

namespace PrideZa.Core
{
	public class I18nUtils
	{
		private static ResourceManager resStrings = Strings.ResourceManager;
		private static ResourceManager resErrors = Errors.ResourceManager;
		private static ResourceManager resDeviceSync = DeviceSync.ResourceManager;

		/// <summary>
		/// The configured language, or null for the current UI culture.
		/// </summary>
		private static CultureInfo Culture
		{
			get { return string.IsNullOrEmpty(CoreConfigurationManager.Language) ? null : new CultureInfo(CoreConfigurationManager.Language); }
		}

		public static string GetString(string bundle, string key)
		{
			string value = string.Empty;
			switch (bundle)
			{
				case "Strings":
					value = resStrings.GetString(key, Culture);
					break;
				case "Errors":
					value = resErrors.GetString(key, Culture);
					break;
				case "DeviceSync":
					value = resDeviceSync.GetString(key, Culture);
					break;
			}
			return value;
		}

		/// <summary>
		/// If the key is missing, GetString returns null, and string.Format then throws
		/// ArgumentNullException.
		/// </summary>
		public static string GetString(string bundle, string key, params string[] formatArguments)
		{
			return string.Format(GetString(bundle, key), formatArguments);
		}
	}
}

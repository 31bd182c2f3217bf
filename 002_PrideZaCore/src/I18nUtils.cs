using System.Resources;
using PrideZa.Core.Properties;

namespace PrideZa.Core
{
	public class I18nUtils
	{
		private static ResourceManager resStrings = Strings.ResourceManager;
		private static ResourceManager resErrors = Errors.ResourceManager;

		public static string GetString(string bundle, string key)
		{
			string value = string.Empty;
			switch (bundle)
			{
				case "Strings":
					value = resStrings.GetString(key);
					break;
				case "Errors":
					value = resErrors.GetString(key);
					break;
			}
			return value;
		}

		public static string GetString(string bundle, string key, params string[] formatArguments)
		{
			string value = string.Empty;
			switch (bundle)
			{
				case "Strings":
					value = resStrings.GetString(key);
					break;
				case "Errors":
					value = resErrors.GetString(key);
					break;
			}
			string formattedString = string.Format(value, formatArguments);
			return formattedString;
		}
	}
}

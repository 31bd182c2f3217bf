/*
 * Holds shared values: the build date, read from the assembly file when the class is first used,
 * the data and database type enums, default icon names, and a map of supported culture names. It
 * also has a helper that returns the version of whichever assembly calls it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PrideZa.Core
{
    public static class Constants
    {
        public static DateTime BuildDate = Utils.RetrieveLinkerTimestamp();

        [Flags]
        public enum DataType
        {
            Auto,
            XML,
            SQLite,
            Legacy,
            KeepassXml,
            CsvFile,
            HtmlFile
        }

        [Flags]
        public enum DatabaseType
        {
            XML,
            SQLite,
            Legacy,
            MySQL
        }

        public const string DefaultIcon = "default";
        public const string DefaultGroupIcon = "folder_closed";

        /// <summary>
        /// Keys are culture names and values are the labels shown to users; some entries use the
        /// culture name itself as the label.
        /// </summary>
        public static Dictionary<string, string> Languages = new Dictionary<string, string>
        {
            {"ar-MA", "ar-MA"},
		    {"bg-BG", "Български"},
		    {"cs-CZ", "Česky"},
            {"da-DK", "da-DK"},
		    {"de-DE", "Deutsch"},
		    {"en-GB", "English"},
		    {"es-ES", "Español"},
            {"fr-FR", "fr-FR"},
            {"hu-HU", "Magyar"},
		    {"it-IT", "Italiano"},
		    {"ka-GE", "ქართული"},
            {"pl-PL", "Polski"},
            {"ru-RU", "Русский"},
            {"sl-SI", "Slovensko"},
            {"zh-CN", "简体中文"},
            {"zh-TW", "繁體中文"},
	    };

        public static Version GetVersion()
        {
            // GetCallingAssembly gives the assembly of the method that called GetVersion, so
            // callers in different assemblies can get different versions.
            return Assembly.GetCallingAssembly().GetName().Version;
        }
    }
}

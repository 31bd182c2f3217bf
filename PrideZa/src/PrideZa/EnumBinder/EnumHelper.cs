using System;
using System.Collections.Generic;
using System.Linq;

namespace EnumBinder
{
    public static class EnumHelper
    {
        /// <summary>
        /// Lists the values of an enum with their names, e.g. for a combo box with
        /// SelectedValuePath="Key" and DisplayMemberPath="Value".
        /// </summary>
        public static List<KeyValuePair<Enum, T>> ToList<T>(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>()
                .Select(v => new KeyValuePair<Enum, T>(v, (T)Convert.ChangeType(v.ToString(), typeof(T))))
                .ToList();
        }
    }
}

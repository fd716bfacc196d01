// Stand-in for the maker's SPS.UI.WinForms.BaseRoutines (EnumRoutines, TimeSpanRoutines).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace SPS.UI.WinForms.BaseRoutines
{
    public static class EnumRoutines
    {
        public static string GetVariantName(Enum value)
        {
            return Enum.GetName(value.GetType(), value) ?? value.ToString();
        }

        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetVariantDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(GetVariantName(value), BindingFlags.Public | BindingFlags.Static);
            return field == null ? value.ToString() : Describe(field);
        }

        /// <summary>
        /// Descriptions of all members in declaration order.
        /// </summary>
        public static string[] GetVariantsDescription<T>(bool all) where T : struct, Enum
        {
            List<string> result = new List<string>();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
                result.Add(Describe(field));
            return result.ToArray();
        }

        /// <summary>
        /// The member whose description equals text; default(T) for an empty or unknown text.
        /// </summary>
        public static T GetVariantFromDescription<T>(string text, bool ignoreCase) where T : struct, Enum
        {
            StringComparison comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (string.Equals(Describe(field), text, comparison))
                    return (T)field.GetValue(null);
            return default(T);
        }

        public static T GetVariantFromValue<T>(int value) where T : struct, Enum
        {
            if (!Enum.IsDefined(typeof(T), value))
                throw new ArgumentOutOfRangeException("value", value, "No member of " + typeof(T).Name + " has this value.");
            return (T)Enum.ToObject(typeof(T), value);
        }

        private static string Describe(FieldInfo field)
        {
            DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? field.Name : description.Description;
        }
    }

    public static class TimeSpanRoutines
    {
        /// <summary>
        /// Formats with a DateTime-style pattern such as "HH:mm:ss"; HH counts all hours, so a
        /// span over a day is not wrapped.
        /// </summary>
        public static string ToString(TimeSpan timeSpan, string format)
        {
            TimeSpan duration = timeSpan.Duration();
            string hours = ((long)duration.TotalHours).ToString("00", CultureInfo.InvariantCulture);
            return new DateTime(duration.Ticks).ToString(format.Replace("HH", "'" + hours + "'"), CultureInfo.InvariantCulture);
        }
    }
}

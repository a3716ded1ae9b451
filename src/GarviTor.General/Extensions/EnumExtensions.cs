using System;
using System.ComponentModel;
using System.Reflection;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Extensions that map enum values to and from the text of their [Description] attributes.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description] text, or its name where it has none.
        /// </summary>
        public static string Description(this Enum value)
        {
            string name = value.ToString();
            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// Set value to the member whose [Description] equals the text. Returns false, leaving value as it was, when no member has it.
        /// </summary>
        public static bool EnumValueFromDescription<T>(this string description, ref T value) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttribute<DescriptionAttribute>()?.Description == description)
                {
                    value = (T)field.GetValue(null);
                    return true;
                }
            }
            return false;
        }
    }
}

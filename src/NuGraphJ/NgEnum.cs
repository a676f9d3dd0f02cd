/*
 * Maps an enum member name to its value by exact, case-sensitive match against Enum.GetNames, and
 * reports success through the return value.
 */
using System;

namespace i2.Notebook.NuGraphJ
{
    public static class NgEnum
    {
        public static bool TryParse<T>(string name, Type enumType, out T result) where T : struct, IConvertible
        {
            foreach (var value in Enum.GetNames(enumType))
            {
                if (value.Equals(name))
                {
                    result = (T) Enum.Parse(enumType, value);
                    return true;
                }
            }
            result = default(T);
            return false;
        }

        public static bool TryParse<T>(string name, T defaultValue, out T result) where T : struct, IConvertible
        {
            foreach (var value in Enum.GetNames(typeof(T)))
            {
                if (value.Equals(name))
                {
                    result = (T) Enum.Parse(typeof(T), value);
                    return true;
                }
            }
            // Unlike the first overload, a failed match returns the caller's defaultValue instead
            // of default(T).
            result = defaultValue;
            return false;
        }
    }
}

/*
 * String and list extension helpers that treat null as empty. The string helpers map null to ""
 * before lowering or trimming, so a null input yields "". The list check reports true for a null
 * list or one with zero items.
 */
using System;
using System.Collections.Generic;

namespace TorroVio
{
    public static class Utility
    {
        public static String NullToEmpty(this String value)
        {
            return value ?? "";
        }
        public static bool IsNullOrEmpty(this String value)
        {
            return String.IsNullOrEmpty(value);
        }
        public static string NullToEmptyAndToLowerTrim(this String value)
        {
            // Lowers first, then trims: "  AbC " becomes "abc". ToLower uses the current culture.
            return value.NullToEmptyAndToLower().Trim();
        }
        public static string NullToEmptyAndToLower(this String value)
        {
            return value.NullToEmpty().ToLower();
        }
        public static bool IsNullOrEmpty<T>(this List<T> values)
        {
            if (values!=null && values.Count>0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        
    }
}

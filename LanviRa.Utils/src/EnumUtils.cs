/*
 * Uses reflection to list a type's public constant values and enum names, parses enum names and
 * sorts eDBType values into groups. Each method stands alone and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common;

namespace LanviRa.Utils
{
    public static class EnumUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<string> InStringClass(Type type)
        {
            // Only const fields pass the IsLiteral test, so static readonly strings are skipped,
            // and the field type must be exactly string.
            return
                from f in type.GetFields(BindingFlags.Public | BindingFlags.Static)
                where f.IsLiteral && f.FieldType == typeof (string)
                select (string) f.GetRawConstantValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> InClass<T>(Type type)
        {
            // The type test is exact, so an int constant is not returned when T is long, and the
            // cast cannot fail.
            return
                from f in type.GetFields(BindingFlags.Public | BindingFlags.Static)
                where f.IsLiteral && f.FieldType == typeof(T)
                select (T)f.GetRawConstantValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<string> InEnum(Type type)
        {
            return Enum.GetNames(type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T ParseEnum<T>(string value)
        {
            // Matching ignores case; an unknown name throws ArgumentException and null throws
            // ArgumentNullException.
            return (T)Enum.Parse(typeof(T), value, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNumericDataType(eDBType dataType)
	    {
                return dataType == eDBType.INT16 ||
			    dataType == eDBType.NUMERIC ||
			    dataType == eDBType.INT32 ||
			    dataType == eDBType.INT64 ||
			    dataType == eDBType.DECIMAL;
	    }
				
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsStringDataType(eDBType dataType)
        {
            return dataType == eDBType.VARCHAR ||
            dataType == eDBType.CHARACTER ||
            dataType == eDBType.LONGVARCHAR;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDateTimeWithMilliseconds(ITypedObject type)
	    {
		    // Only DATETIME with Decimals of exactly 12 counts; a Decimals of 11 or 13 gives
		    // false.
		    return type.Type == eDBType.DATETIME && type.Decimals == 12;
	    }
    }
}

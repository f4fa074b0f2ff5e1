/*
 * Lets an array call Array.FindIndex as an extension; -1 when nothing matches.
 */
using System;

namespace Extensions
{
    public static class ArrayExtensions
    {
        public static int FindIndex<T>(this T[] array, Predicate<T> match)
        {
            return Array.FindIndex(array, match);
        }
    }
}

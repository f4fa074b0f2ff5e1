// Stand-in for ModestTree's LinqExtensions (shipped with Zenject; see README).
using System;
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable) action(item);
        }
    }
}

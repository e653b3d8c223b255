using System;
using System.Collections.Generic;
using System.Linq;

namespace EscolaSabatina.Android
{
    public static class Ext
    {
        /// <summary>
        /// Keeps the first of the items that the comparer finds equal, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            // Every item is compared with all kept items, so the cost grows with the square of the
            // count. The result is a fully built list.
            var itens = new List<T>();
            foreach (var item in source)
            {
                if (!itens.Any(x => equals(x, item)))
                {
                    itens.Add(item);
                }
            }
            return itens;
        }
    }
}

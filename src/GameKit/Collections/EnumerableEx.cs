using System.Collections.Generic;
using System.Linq;

namespace GameKit.Collections
{
    public static class EnumerableEx
    {
        /// <summary>
        /// Returns the items in a new random order (Fisher-Yates); the source is left as it was.
        /// </summary>
        public static IList<T> Shuffle<T>(this IEnumerable<T> source, System.Random random)
        {
            var list = source.ToList();
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = random.Next(i + 1);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }

            return list;
        }
    }
}

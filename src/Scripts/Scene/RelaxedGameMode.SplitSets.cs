using System.Collections.Generic;

namespace Scripts.Scene
{
    public partial class RelaxedGameMode
    {
        /// <summary>
        /// A set of several items is split, with SplitSetsWeighting as its chance, into one set per
        /// item under the same id; each item then points at its own set.
        /// </summary>
        private IEnumerable<Set> ApplySplitSets(IEnumerable<Set> sets)
        {
            foreach (var set in sets)
            {
                if (set.Count > 1 && random.NextDouble() < SceneLevels.SplitSetsWeighting)
                {
                    foreach (var item in set.Items)
                    {
                        var splitSet = new Set {Id = set.Id, Items = new List<Item> {item}};
                        item.Set = splitSet;
                        yield return splitSet;
                    }
                }
                else
                {
                    yield return set;
                }
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using GameKit.Collections;

namespace Scripts.Scene
{
    /// <summary>
    /// Every set that survives filtering must be found, in random order; no special item shows.
    /// </summary>
    public class UnlimitedGameMode : RelaxedGameMode
    {
        public override IGameMode Select()
        {
            selectedSets = filteredSets.Shuffle(random).ToList();
            ItemCount = selectedSets.Count;
            return this;
        }

        public override void SetupSpecialItems(List<SpecialItem1> specialItems)
        {
        }
    }
}

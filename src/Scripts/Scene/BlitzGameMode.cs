using System.Collections.Generic;

namespace Scripts.Scene
{
    /// <summary>
    /// Relaxed against the clock; shields are collected only in Relaxed, so no special item shows.
    /// </summary>
    public class BlitzGameMode : RelaxedGameMode
    {
        public override void SetupSpecialItems(List<SpecialItem1> specialItems)
        {
        }
    }
}

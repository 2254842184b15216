/*
 * Declares a game mode's steps; three return the mode so calls can chain, and Select draws on the
 * filtered sets, so Filter comes first.
 */
using System.Collections.Generic;

namespace Scripts.Scene
{
    public interface IGameMode
    {
        IGameMode RegisterMessageEvents();
        void UnregisterMessageEvents();
        IGameMode Filter(List<Set> sets);
        IGameMode Select();
        void Setup();
        void SetupSpecialItems(List<SpecialItem1> specialItems);
        void SetupHiddenItems(List<HiddenItem> hiddenItems);
    }
}

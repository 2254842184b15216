/*
 * State that stays active until the OnSceneDownloaded message arrives and then ends itself.
 */
using System;

namespace Scripts.Game
{
    public class MapState : StateBase
    {
        public MapState(StateManager manager, Action onEndAction)
            : base(manager, onEndAction)
        {
            messageService.Register("OnSceneDownloaded", OnSceneDownloaded);
        }

        private void OnSceneDownloaded()
        {
            StateEnd();
        }
    }
}

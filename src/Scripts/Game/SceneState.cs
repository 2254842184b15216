/*
 * State that answers the OnSceneComplete message by waiting three seconds and then sending
 * OpenDialogSceneComplete, without ending itself.
 */
using System;
using System.Collections;
using System.Reflection;
using GameKit.Logging;
using UnityEngine;

namespace Scripts.Game
{
    public class SceneState : StateBase
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SceneState(StateManager manager, Action onEndAction)
            : base(manager, onEndAction)
        {
            messageService.Register("OnSceneComplete", OnSceneComplete);
        }

        private void OnSceneComplete()
        {
            log.Method();
            manager.Run(OpenDialogSceneComplete(3f));
        }

        private IEnumerator OpenDialogSceneComplete(float delay)
        {
            // WaitForSeconds counts scaled time, so a time scale of zero holds the dialog back
            // until time runs again.
            yield return new WaitForSeconds(delay);

            messageService.Send("OpenDialogSceneComplete");
        }
    }
}

using System.Collections;
using Component;
using GameKit.MonoBehaviour;
using Scripts.Level;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scripts.UI
{
    public class ScreenSplash : Screen
    {
        /// <summary>
        /// Show ends only when the WaitForInput coroutine started here finishes.
        /// </summary>
        public override IEnumerator Show(float duration)
        {
            yield return StartCoroutine(WaitForInput(duration));
        }
    }
}

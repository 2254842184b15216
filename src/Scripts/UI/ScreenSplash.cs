/*
 * Splash screen whose Show only yields on the inherited WaitForInput for the given duration.
 */
using System.Collections;
using GameKit.MonoBehaviour;
using UnityEngine;

namespace Scripts.UI
{
    public class ScreenSplash : Screen
    {
        public override IEnumerator Show(float duration)
        {
            yield return StartCoroutine(WaitForInput(duration));
        }
    }
}

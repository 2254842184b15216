/*
 * Sets one playback speed on every active particle system on this object or beneath it.
 */
using UnityEngine;

namespace Scripts.Misc
{
    public class ParticleHint : MonoBehaviour
    {
        public void SetPlaybackSpeed(float speed)
        {
            foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                particleSystem.playbackSpeed = speed;
            }
        }
    }
}

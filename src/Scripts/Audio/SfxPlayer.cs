/*
 * Every sound effect plays on one AudioSource added in Awake. Start mutes it from the stored sound
 * setting before subscribing, and a "PlaySfx" message then loads the named clip and plays it.
 */
using GameKit.DependencyInjection;
using GameKit.MonoBehaviour;
using GameKit.Services;
using Scripts.Game;
using UnityEngine;

namespace Scripts.Audio
{
    /// <summary>
    /// Plays "PlaySfx" sounds by name from "Audio/&lt;name&gt;", muted while sound is off.
    /// </summary>
    public class SfxPlayer : MonoBehaviourSingleton<SfxPlayer>
    {
        private AudioSource audioSource;

        public void Awake()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        public void Start()
        {
            Mute(!PlayerData.IsSfxOn);
            IoC.Resolve<IMessageService>().Register<string>("PlaySfx", PlaySfx);
        }

        public void Mute(bool isMuted)
        {
            audioSource.mute = isMuted;
        }

        private void PlaySfx(string sfxName)
        {
            var clip = Resources.Load<AudioClip>("Audio/" + sfxName);
            // An unknown name plays nothing.
            if (clip != null)
            {
                // PlayOneShot lets effects overlap on the one source, and muting the source
                // silences them too.
                audioSource.PlayOneShot(clip);
            }
        }
    }
}

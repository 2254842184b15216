/*
 * Plays the game music on one looping AudioSource that is created in Awake. Start applies the
 * stored music setting before it subscribes to "PlayMusic".
 */
using GameKit.DependencyInjection;
using GameKit.MonoBehaviour;
using GameKit.Services;
using Scripts.Game;
using UnityEngine;

namespace Scripts.Audio
{
    /// <summary>
    /// Loops the music clip "Audio/music" on "PlayMusic", muted while music is off.
    /// </summary>
    public class MusicPlayer : MonoBehaviourSingleton<MusicPlayer>
    {
        private AudioSource audioSource;

        public void Awake()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.loop = true;
        }

        public void Start()
        {
            Mute(!PlayerData.IsMusicOn);
            IoC.Resolve<IMessageService>().Register("PlayMusic", PlayMusic);
        }

        public void Mute(bool isMuted)
        {
            // Muting keeps the track playing silently, so unmuting resumes mid-track instead of
            // restarting it.
            audioSource.mute = isMuted;
        }

        private void PlayMusic()
        {
            audioSource.clip = Resources.Load<AudioClip>("Audio/music");
            // Each "PlayMusic" loads the clip again and restarts it from the beginning, even when
            // it is already playing.
            audioSource.Play();
        }
    }
}

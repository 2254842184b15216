using GameKit.DependencyInjection;
using GameKit.Services;
using UnityEngine;

namespace Scripts.Misc
{
    /// <summary>
    /// Places the UI effects (stars, shields, scene unlock) under its own object, the UI camera,
    /// and removes them after a while or on "KillParticles".
    /// </summary>
    public class ParticleManager : MonoBehaviour
    {
        public GameObject shieldsPrefab;
        public GameObject starsPrefab;
        public GameObject unlockPrefab;

        public void Start()
        {
            var messageService = IoC.Resolve<IMessageService>();
            messageService.Register<object>("ShowStars", position => Show(starsPrefab, position));
            messageService.Register<object>("ShowShields", position => Show(shieldsPrefab, position));
            messageService.Register<object>("UnlockScene", position => Show(unlockPrefab, position));
            messageService.Register("KillParticles", KillParticles);
        }

        private void Show(GameObject prefab, object position)
        {
            var go = Instantiate(prefab, (Vector3)position, Quaternion.identity);
            go.transform.SetParent(transform, true);
            Destroy(go, 2.5f);
        }

        private void KillParticles()
        {
            foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>())
            {
                Destroy(particleSystem.gameObject);
            }
        }
    }
}

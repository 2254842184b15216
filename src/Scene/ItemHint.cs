using Scripts.Scene;
using UnityEngine;

namespace Scene
{
    /// <summary>
    /// Marks the item a hint effect points at. When the effect has played out the item may be
    /// hinted again and the effect returns to its pool.
    /// </summary>
    public class ItemHint : MonoBehaviour
    {
        public Item item;

        public void Update()
        {
            if (GetComponent<ParticleSystem>().IsAlive(true) == false)
            {
                item.IsHint = false;
                gameObject.SetActive(false);
            }
        }
    }
}

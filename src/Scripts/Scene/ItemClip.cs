using GameKit.MonoBehaviour;
using UnityEngine;

namespace Scripts.Scene
{
    /// <summary>
    /// World areas where an item can be seen past the HUD: one for the word lists, one for the
    /// taller silhouette list. Sets with an item outside are not played.
    /// </summary>
    public class ItemClip : MonoBehaviourSingleton<ItemClip>
    {
        public Bounds bounds;
        public Bounds silhouetteBounds;
    }
}

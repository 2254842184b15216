/*
 * Switches an item's clickability through its 2D collider: IsEnabled reads and writes the
 * collider's enabled flag, and Awake turns it off so items start unclickable; the box variant fits
 * its collider to the sprite bounds at Start.
 */
using UnityEngine;

namespace Scripts.Scene
{
    public class SelectableBy : MonoBehaviour, ISelectableBy
    {
        public bool IsEnabled
        {
            get { return GetComponent<Collider2D>().enabled; }
            set { GetComponent<Collider2D>().enabled = value; }
        }

        public void Awake()
        {
            IsEnabled = false;
        }
    }

    [RequireComponent(typeof (BoxCollider2D))]
    public class SelectableByBoxItem : SelectableBy
    {
        public void Start()
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            var boxCollider2D = GetComponent<BoxCollider2D>();
            // Needs a SpriteRenderer with a sprite on the same object.
            boxCollider2D.size = spriteRenderer.sprite.bounds.size;
        }
    }

    [RequireComponent(typeof (PolygonCollider2D))]
    public class SelectableByPolygonItem : SelectableBy
    {
    }
}

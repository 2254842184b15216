using System.Collections;
using GameKit.DependencyInjection;
using GameKit.Services;
using UnityEngine;

namespace Scripts.Scene
{
    /// <summary>
    /// A findable object of the scene, identified by its GameObject name. A click marks it found,
    /// tells the scene, HUD and item list, and fades the sprite out.
    /// </summary>
    public class Item : MonoBehaviour, IIdentifier
    {
        protected IMessageService messageService;

        public string Id
        {
            get { return name; }
        }

        public Set Set { get; set; }
        public SilhouetteItem SilhouetteItem { get; set; }
        public bool IsFound { get; protected set; }
        public bool IsSelectable { get; private set; }
        public bool IsHint { get; set; }
        public bool IsTip { get; set; }
        public float ClickedTime { get; set; }

        public void Awake()
        {
            messageService = IoC.Resolve<IMessageService>();
        }

        public virtual void OnMouseDown()
        {
            IsFound = true;
            Set.OnItemFound(this);
            if (IsHint)
            {
                messageService.Send<Item>("OnHintItemFound", this);
            }
            messageService.Send<Item>("OnItemClicked", this);
            StartCoroutine(FadeOut(0.5f));
        }

        public void Reset()
        {
            IsFound = false;
            IsSelectable = false;
            IsHint = false;
            IsTip = false;
        }

        /// <summary>
        /// Marks the item as in play; its collider is switched on separately by SetIsEnabled.
        /// </summary>
        public void SetSelectable()
        {
            IsSelectable = true;
        }

        /// <summary>
        /// A found item stays unclickable, so enabling all selectable items skips it.
        /// </summary>
        public void SetIsEnabled(bool isEnabled)
        {
            GetComponent<ISelectableBy>().IsEnabled = isEnabled && IsFound == false;
        }

        protected IEnumerator FadeOut(float duration)
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            var color = spriteRenderer.color;
            var t = 0f;
            while (t <= 1)
            {
                t += Time.deltaTime/duration;
                color.a = Mathf.SmoothStep(1f, 0f, Mathf.Clamp(t, 0, 1));
                spriteRenderer.color = color;
                yield return null;
            }
        }
    }
}

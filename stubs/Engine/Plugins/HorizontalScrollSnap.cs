// Stands in for HorizontalScrollSnap of the Unity UI Extensions: snaps the ScrollRect on its object to pages (the children of its content).
using System;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public GameObject NextButton;
        public GameObject PrevButton;
        private ScrollRect scrollRect;
        private int screens = 1;
        private int shown = -1;

        private void Awake()
        {
            if (NextButton != null)
            {
                NextButton.GetComponent<Button>().onClick.AddListener(NextScreen);
            }
            if (PrevButton != null)
            {
                PrevButton.GetComponent<Button>().onClick.AddListener(PreviousScreen);
            }
        }

        public void Init()
        {
            scrollRect = GetComponent<ScrollRect>();
            var content = scrollRect.content;
            screens = Math.Max(1, content.childCount);
            // As the real DistributePages: the content spans one view width per page.
            var width = (scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)transform).rect.width;
            content.sizeDelta = new Vector2(content.sizeDelta.x + screens * width - content.rect.width, content.sizeDelta.y);
            GoTo(0);
        }

        public int CurrentScreen()
        {
            if (scrollRect == null)
            {
                Init();
            }
            var page = (int)Math.Round(scrollRect.horizontalNormalizedPosition * (screens - 1));
            return Math.Max(0, Math.Min(screens - 1, page));
        }

        public void NextScreen()
        {
            GoTo(CurrentScreen() + 1);
        }

        public void PreviousScreen()
        {
            GoTo(CurrentScreen() - 1);
        }

        public void ChangeBulletsInfo(int currentScreen)
        {
            // Only records the page number; the real component also updates its pagination bullets
            // here.
            shown = currentScreen;
        }

        private void Update()
        {
            if (scrollRect != null)
            {
                // Jumps to the nearest page at once, every frame, where the real component moves
                // there gradually over several frames.
                GoTo(CurrentScreen());
            }
        }

        private void GoTo(int page)
        {
            page = Math.Max(0, Math.Min(screens - 1, page));
            var position = screens > 1 ? (float)page / (screens - 1) : 0f;
            if (scrollRect.horizontalNormalizedPosition != position)
            {
                scrollRect.horizontalNormalizedPosition = position;
            }
            if (page != shown)
            {
                ChangeBulletsInfo(page);
            }
        }
    }
}

/*
 * Provides the base for UI layouts. Awake resolves the message service and layout manager and
 * registers the layout; Start then hands the object's own CanvasGroup to Init, which subclasses
 * extend. Init also looks up a scene object named "UILocale" for localized text. The Get* methods
 * find named child controls under that CanvasGroup and memoize each answer per type. They,
 * SetActive, SetInteractable and GetTexts all need Init to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Locale;
using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.Services;
using System.Reflection;

namespace Scripts.UI
{
    public abstract class Layout : MonoBehaviour, ILayout
    {
        protected CanvasGroup canvasGroup;
        protected ILayoutManager layoutManager;
        protected IMessageService messageService;
        /// <summary>
        /// There is one cache per control type, keyed by the id exactly as passed. A miss is stored
        /// as null too, so a control added or renamed after the first lookup is not found later.
        /// </summary>
        private readonly Dictionary<string, Button> buttonCache = new Dictionary<string, Button>();
        private readonly Dictionary<string, CanvasGroup> canvasGroupCache = new Dictionary<string, CanvasGroup>();
        private readonly Dictionary<string, Image> imageCache = new Dictionary<string, Image>();
        private readonly Dictionary<string, Text> textCache = new Dictionary<string, Text>();
        private readonly Dictionary<string, Toggle> toggleCache = new Dictionary<string, Toggle>();
        private readonly Dictionary<string, Slider> sliderCache = new Dictionary<string, Slider>();
        private readonly Dictionary<string, ScrollRect> scrollRectCache = new Dictionary<string, ScrollRect>();
        private readonly Dictionary<string, InputField> inputFieldCache = new Dictionary<string, InputField>();
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected Locale.Locale locale;

        #region Inherited Methods

        public void Awake()
        {
            // Awake runs before Start, and for objects active at scene load every Awake runs
            // before any Start. Layouts in the scene are therefore registered before any Init runs
            // and can look each other up.
            this.messageService = IoC.Resolve<IMessageService>();
            this.layoutManager = IoC.Resolve<ILayoutManager>();

            if (this.layoutManager != null)
            {
                this.layoutManager.AddLayout(this);
            }
        }

        public void Start()
        {
            // Init runs only in play mode. The CanvasGroup passed is the one on this same
            // GameObject, so SetActive later toggles this object itself.
            if (Application.isPlaying)
            {
                this.Init(this.gameObject.GetComponent<CanvasGroup>());
            }
        }

        public virtual void Init(CanvasGroup group)
        {
            LogEx.Method(Layout.log);

            this.canvasGroup = group;

            Localize();
        }

        #endregion

        #region Private Methods

        private void Localize()
        {
            // GameObject.Find only returns active objects. If none named "UILocale" is active,
            // locale stays null, so code that uses it needs that object present.
            GameObject localeObject = GameObject.Find("UILocale");

            if (localeObject == null)
            {
                return;
            }

            this.locale = localeObject.GetComponent<Scripts.Locale.Locale>();
        }

        #endregion

        #region ILayout Implementation

        public void SetActive(bool isActive)
        {
            this.canvasGroup.gameObject.SetActive(isActive);
        }

        public void SetInteractable(bool isInteractable)
        {
            // Only toggles input on the whole group; alpha and active state are unchanged.
            this.canvasGroup.interactable = isInteractable;
        }

        public IEnumerable<Text> GetTexts()
        {
            // Includes inactive children and the group's own object, and is not cached.
            return this.canvasGroup.GetComponentsInChildren<Text>(true);
        }

        public Image GetImage(string id)
        {
            if (!this.imageCache.ContainsKey(id))
            {
                // Searches every Image under the group, inactive ones included, for the one whose
                // GameObject name equals id, ignoring case. No match gives null, and two matches
                // make SingleOrDefault throw InvalidOperationException. The other Get* methods
                // follow the same pattern for their own type.
                this.imageCache[id] = this.canvasGroup.GetComponentsInChildren<Image>(true).SingleOrDefault(image => image.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.imageCache[id];
        }

        public Button GetButton(string id)
        {
            if (!this.buttonCache.ContainsKey(id))
            {
                this.buttonCache[id] = this.canvasGroup.GetComponentsInChildren<Button>(true).SingleOrDefault(button => button.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.buttonCache[id];
        }

        public Text GetText(string id)
        {
            if (!this.textCache.ContainsKey(id))
            {
                this.textCache[id] = this.canvasGroup.GetComponentsInChildren<Text>(true).SingleOrDefault(text => text.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.textCache[id];
        }

        public Toggle GetToggle(string id)
        {
            if (!this.toggleCache.ContainsKey(id))
            {
                this.toggleCache[id] = this.canvasGroup.GetComponentsInChildren<Toggle>(true).SingleOrDefault(toggle => toggle.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.toggleCache[id];
        }

        public Slider GetSlider(string id)
        {
            if (!this.sliderCache.ContainsKey(id))
            {
                this.sliderCache[id] = this.canvasGroup.GetComponentsInChildren<Slider>(true).SingleOrDefault(slider => slider.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.sliderCache[id];
        }

        public ScrollRect GetScrollRect(string id)
        {
            if (!this.scrollRectCache.ContainsKey(id))
            {
                this.scrollRectCache[id] = this.canvasGroup.GetComponentsInChildren<ScrollRect>(true).SingleOrDefault(scrollRect => scrollRect.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.scrollRectCache[id];
        }

        public CanvasGroup GetCanvasGroup(string id)
        {
            if (!this.canvasGroupCache.ContainsKey(id))
            {
                this.canvasGroupCache[id] = this.canvasGroup.GetComponentsInChildren<CanvasGroup>(true).SingleOrDefault(group => group.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.canvasGroupCache[id];
        }

        public InputField GetInputField(string id)
        {
            if (!this.inputFieldCache.ContainsKey(id))
            {
                this.inputFieldCache[id] = this.canvasGroup.GetComponentsInChildren<InputField>(true).SingleOrDefault(inputField => inputField.name.Equals(id, System.StringComparison.OrdinalIgnoreCase));
            }

            return this.inputFieldCache[id];
        }

        #endregion
    }
}

/*
 * Keeps a UI Text in sync with the locale entry named by id. Start subscribes to the
 * "UpdateLocale" message and applies the text once. OnDestroy unsubscribes.
 */
using System;
using GameKit.DependencyInjection;
using GameKit.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Locale
{
    public class LocaleHelper : MonoBehaviour
    {
        public string id;
        private Locale locale;
        private IMessageService messageService;

        public void Start()
        {
            messageService = IoC.Resolve<IMessageService>();
            messageService.Register("UpdateLocale", new Action(UpdateLocale));
            // Requires a scene object named "UILocale" carrying a Locale component.
            locale = GameObject.Find("UILocale").GetComponent<Locale>();
            UpdateLocale();
        }

        public void OnDestroy()
        {
            if (messageService != null)
            {
                // A new delegate for the same method on the same object compares equal to the one
                // registered in Start.
                messageService.Unregister("UpdateLocale", new Action(UpdateLocale));
            }
        }

        private void UpdateLocale()
        {
            // Does nothing when no Locale was found or the object has no Text component.
            if (locale != null)
            {
                var text = gameObject.GetComponent<Text>();
                if (text != null)
                {
                    text.text = locale.GetText(id);
                }
            }
        }
    }
}

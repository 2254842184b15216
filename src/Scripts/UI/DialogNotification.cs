using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameKit;
using GameKit.Audio;
using GameKit.IoC;
using GameKit.Localization;
using GameKit.Logging;
using GameKit.Messaging;
using GameKit.Component;
using Scripts.Scene;

namespace Scripts.UI
{
	/// <summary>
	/// Dialog with no behaviour beyond the base Dialog.
	/// </summary>
	public class DialogNotification : Dialog
	{
	}
}

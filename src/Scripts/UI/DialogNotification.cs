/*
 * A dialog type that adds nothing to the Dialog base class.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameKit;
using GameKit.Logging;
using GameKit.Component;
using Scripts.Scene;

namespace Scripts.UI
{
	public class DialogNotification : Dialog
	{
	}
}

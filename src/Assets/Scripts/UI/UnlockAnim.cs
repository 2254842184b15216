/*
 * Plays an unlock animation. Awake gives the Animator a shared controller loaded from the
 * Resources asset "lock", and ShowAnim and ResetAnim set or clear its "unlock" trigger.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI
{
	[RequireComponent(typeof(Animator))]
	public class UnlockAnim : MonoBehaviour
	{
		private Animator animator;
		private readonly int triggerUnlock = Animator.StringToHash("unlock");
		/// <summary>
		/// This field is static, so every instance reuses one controller, which is loaded only
		/// while the field is still null.
		/// </summary>
		private static RuntimeAnimatorController animatorController;

		public void Awake()
		{
			this.animator = GetComponent<Animator>();
			if (animatorController == null)
			{
				animatorController = Resources.Load<RuntimeAnimatorController>("lock");
			}
			this.animator.runtimeAnimatorController = animatorController;
		}

		public void ResetAnim()
		{
			if (this.animator != null)
			{
				this.animator.ResetTrigger(triggerUnlock);
			}
		}

		public void ShowAnim()
		{
			if (this.animator != null)
			{
				this.animator.SetTrigger(triggerUnlock);
			}
		}
	}
}

/*
 * Base for the starter-pack popups. It binds the OK and Cancel buttons to the ClickedOk and
 * ClickedCancel events, leaves filling from a PackConfig to subclasses, and closes by playing a
 * clip and then deactivating.
 */
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.StarterPack
{
	public abstract class AStarterPackView : View
	{
		/// <summary>
		/// Both events start with an empty handler, so they are never null when passed to the
		/// buttons in Start.
		/// </summary>
		public event UnityAction ClickedOk = () => { };
		public event UnityAction ClickedCancel = () => { };

		[SerializeField]
		protected Button buttonOk;

		[SerializeField]
		protected Button buttonCancel;

		[SerializeField]
		protected AnimationClip closeClip;

		protected override void Start()
		{
			buttonOk.onClick.AddListener(ClickedOk);
			buttonCancel.onClick.AddListener(ClickedCancel);
		}

		public abstract void Setup(Alsanor.HiddenGame.Service.Configuration.PackConfig packConfig);

		public void Close()
		{
			// Coroutines cannot start on an inactive object, so an already hidden popup is left as
			// is; StopAllCoroutines cancels any close already running before it restarts.
			if (gameObject.activeInHierarchy)
			{
				StopAllCoroutines();
				StartCoroutine(CloseRoutine());
			}
		}

		IEnumerator CloseRoutine()
		{
			animation.Play(closeClip.name);
			// The object is deactivated only after the full clip length has passed.
			yield return new WaitForSeconds(closeClip.length);
			gameObject.SetActive(false);
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer down, up and click on this object as events carrying the listener itself, so
/// one handler can tell its senders apart by name.
/// </summary>
public class PointerListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	[Serializable]
	public class PointerListenerEvent : UnityEvent<PointerListener>
	{
	}

	public PointerListenerEvent onDown = new PointerListenerEvent();
	public PointerListenerEvent onUp = new PointerListenerEvent();
	public PointerListenerEvent onClick = new PointerListenerEvent();

	public void OnPointerDown(PointerEventData eventData)
	{
		onDown.Invoke(this);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		onUp.Invoke(this);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		onClick.Invoke(this);
	}
}

/*
 * Scroll view that treats its SimpleButton children as a single-choice list keyed by name. A
 * release selects the pressed button, deselects the rest and raises OnSelection, except while a
 * drag is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleButtonScrollRect : ScrollRect
{
	private SimpleButton[] _buttons;

	private bool _dragging;

	public delegate void Selection(string buttonName);
	public event Selection OnSelection;

	/// <summary>
	/// Must run before SetSelected or any press. Buttons added under content afterwards are not
	/// collected.
	/// </summary>
	public void Init()
	{
		_buttons = content.GetComponentsInChildren<SimpleButton>();
		for(int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].OnPressed += OnPressed;
		}
	}

	public void SetSelected(string buttonName)
	{
		for(int i = 0; i < _buttons.Length; i++)
		{
			// Every button whose name equals buttonName is selected; a name that matches none
			// deselects all of them.
			_buttons[i].SetSelected(buttonName == _buttons[i].name);
		}
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		_dragging = true;
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		_dragging = false;
	}

	private void OnPressed(string buttonName)
	{
		// Presses reported between OnBeginDrag and OnEndDrag are ignored, so scrolling does not
		// change the selection.
		if(_dragging)
		{
			return;
		}

		SetSelected(buttonName);
		if(OnSelection != null)
		{
			OnSelection(buttonName);
		}
	}
}

/*
 * Selectable UI button that reports a pointer release through OnPressed, passing its GameObject
 * name. It tints its Image with the selected or deselected color.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleButton : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
	private Image _image;
	private Text _text;

	public delegate void Pressed(string buttonName);
	public event Pressed OnPressed;

	public Color SelectedColor = Color.blue;
	public Color DeselectedColor = Color.white;

	void Awake()
	{
		_image = GetComponent<Image>();
		_text = GetComponentInChildren<Text>();
	}

	/// <summary>
	/// Empty but required, because Unity sends OnPointerUp only to objects that also handle pointer
	/// down.
	/// </summary>
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) { }

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(OnPressed != null)
		{
			// Passes the GameObject name, so names serve as the button identifiers that
			// SimpleButtonScrollRect compares.
			OnPressed(name);
		}
	}

	public void SetSelected(bool selected)
	{
		if(_image != null)
		{
			_image.color = selected ? SelectedColor : DeselectedColor;
		}
	}
	
	public void SetText(string text)
	{
		if(_text != null)
		{
			_text.text = text;
		}
	}
}

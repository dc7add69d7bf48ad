/*
 * Shows a task's name, icon and type icon, and switches those parts on and off; the name label is
 * optional and is checked for null each time.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.UguiExtensions.SpriteLibrary;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;

public class PanelTask : MonoBehaviour
{
#region Fields

	[SerializeField] Text _labelName;
	[SerializeField]
	Image _imageTaskIcon;
	[SerializeField]
	Image _imageTaskTypeIcon;
	[SerializeField]
	SpriteLibrary _spriteLib;
#endregion

	public void Show(ITask task)
	{
		if ( _labelName != null )
		{
			_labelName.text = Localization.GetText(task.NameKey, true);
			_labelName.enabled = true;
		}
		// Uses the task's own icon if there is one, otherwise the sprite of its item.
		_imageTaskIcon.sprite = task.Icon != null ? task.Icon.Sprite : task.Item.Sprite;
		_imageTaskTypeIcon.sprite = _spriteLib[task.TypeIconName];
	}

	public void Enable(bool enable)
	{
		if ( _labelName != null )
		{
			_labelName.enabled = enable;
		}

		_imageTaskIcon.enabled = enable;
		_imageTaskTypeIcon.enabled = enable;
	}
	
	/// <summary>
	/// With active true, the label and type icon are shown and the task icon is hidden; with false,
	/// it is the other way round.
	/// </summary>
	public void PrepareForAnim( bool active)
	{
		if ( _labelName != null )
		{
			_labelName.gameObject.SetActive(active);
		}

		_imageTaskIcon.gameObject.SetActive(!active);
		_imageTaskTypeIcon.gameObject.SetActive(active);
	}
}

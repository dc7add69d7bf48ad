/*
 * Displays a task's own sprite and a type icon looked up in the sprite library by the task's type
 * icon name.
 */
using Alsanor.UguiExtensions.SpriteLibrary;
using Alsanor.HiddenGame.Model.Player.Setting;
using UnityEngine.UI;
using UnityEngine;

public class PanelPuzzleTask : MonoBehaviour
{
    [SerializeField] Image _imageTaskIcon;

    [SerializeField] Image _imageTaskTypeIcon;
    [SerializeField] SpriteLibrary _spriteLib;

    public void Show(ITask task)
    {
        _imageTaskIcon.sprite = task.Sprite;
        _imageTaskTypeIcon.sprite = _spriteLib[task.TypeIconName];
    }
}

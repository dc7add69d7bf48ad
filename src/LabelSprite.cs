/*
 * Holds an Image, a Text label and a Reward together; it has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Setting;

public class LabelSprite : MonoBehaviour
{
    public Image Image;
    public Text Label;
    public Reward Reward;
}

/*
 * Shows a challenge in a UI panel by turning on the text backing and label, then setting the
 * label's text and the image's sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelChallenge : MonoBehaviour {
    [SerializeField]
    private Text _labelChallenge;

    [SerializeField]
    private Image _imageChallenge;

    [SerializeField]
    private Image _imageTextBack;

    public void Show(string text, Sprite sprite) {
        _imageTextBack.gameObject.SetActive(true);
        _labelChallenge.gameObject.SetActive(true);
        _labelChallenge.text = text;
        // Only the sprite is set here, so the image object stays active or inactive as it already
        // was.
        _imageChallenge.sprite = sprite;
    }
}

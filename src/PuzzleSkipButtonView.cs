/*
 * Fills the skip button's progress image as puzzle time passes. Once the image is full, it plays
 * the button's animation and then enables the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSkipButtonView : MonoBehaviour
{
    public const float TIME_MULTIPLIER = 1.5f;

    [SerializeField]
    Text Label;
    [SerializeField]
    Image Progress;
    [SerializeField]
    Image SkipIcon;

    float _chargeTimeInSeconds;
    bool _buttonEnabled;
    Button _button;

    public Button Button
    {
        get
        {
            if(_button == null)
            {
                _button = GetComponent<Button>();
            }
            return _button;
        }
    }

    public void SetChargeTime(float time)
    {
        // The charge lasts 1.5 times the solve time: 60 s to solve gives 90 s, so 45 s elapsed
        // fills half the image.
        _chargeTimeInSeconds = time * TIME_MULTIPLIER;
    }

    public void SetProgress(float timeElapsedInSeconds)
    {
        Progress.fillAmount = timeElapsedInSeconds / _chargeTimeInSeconds;
    }

    void Update()
    {
        // The flag makes the enable sequence run only once, even though the fill stays at 1 on
        // later frames.
        if (!_buttonEnabled && Progress.fillAmount >= 1)
        {
            _buttonEnabled = true;
            StartCoroutine(EnableButtonCoroutine());
        }
    }

    IEnumerator EnableButtonCoroutine()
    {
        animation.Play();
        while (animation.isPlaying)
        {
            yield return null;
        }
        Button.enabled = true;
    }
}

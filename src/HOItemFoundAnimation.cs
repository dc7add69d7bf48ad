/*
 * Plays the popup that appears where a hidden object was found, then flies its image to that
 * object's word label. HOItemFoundAnimationInfo carries the per-item data. Setup must run first
 * because it picks the particle system and clip that AnimationPopupRoutine plays.
 * AnimationTweenRoutine follows and ends by deactivating the object. Release sets a flag that cuts
 * a routine's wait short, and the routine that sees it clears it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Setting;
using DG.Tweening;

public struct HOItemFoundAnimationInfo
{
    public string labelText;
    public int points;
    public int multiplier;
    public HOContainer ho;
    public Sprite sprite;
    public Vector3 spritePosition;
    public GameObject label;
    public Clue clue;
    public bool isSuperHint;
    public float scaleFactor;

    /// <summary>
    /// sprite, label, spritePosition and isSuperHint start empty here and are filled in by the
    /// caller. label is expected to hold a Text and to have a parent with an Animation.
    /// </summary>
    public HOItemFoundAnimationInfo(string labelText, int points, int multiplier, HOContainer ho, Clue clue, float scaleFactor)
    {
        this.labelText = labelText;
        this.points = points;
        this.multiplier = multiplier;
        this.ho = ho;
        sprite = null;
        label = null;
        this.clue = clue;
        spritePosition = Vector3.zero;
        isSuperHint = false;
        this.scaleFactor = scaleFactor;
    }
}

[RequireComponent(typeof(Animation))]
public class HOItemFoundAnimation : MonoBehaviour
{
    private const string ANIMATION_LABEL_JUMP       = "ObjectLabelJump";
    private const string ANIMATION_LABEL_FADE_OUT   = "ObjectLabelFadeOut";
    private const string ANIMATION_PICK_UP_CLUE     = "PickupClue";

    public float animationSpeedModifier = 2.0f;
    public float tweenDuration = 0.5f;
    
    public Text labelMultiplier;
    public Text labelScore;
    public Text labelClueFound;
    public Image image;
    
    public ParticleSystem normalParticles;
    public ParticleSystem superParticles;
    public float ImageAnimationScale;

    private ParticleSystem _currentParticles;

    private bool _released;

    private Animation animationLabel;
    private Tweener tween;

    void Start()
    {
        GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    }

    public IEnumerator AnimationPopupRoutine(HOItemFoundAnimationInfo info)
    {
        _currentParticles.Play(true);
        image.gameObject.SetActive(true);
        animation.Play();
        // Speeds are set after Play on every state: a modifier of 2 makes a 1 s clip finish in 0.5
        // s.
        ChangeAnimationSpeed(animation, animationSpeedModifier);

        animationLabel = info.label.transform.parent.animation;

        animationLabel.GetComponentInChildren<Text>().color = Color.white;
        animationLabel.Play(ANIMATION_LABEL_FADE_OUT);
        ChangeAnimationSpeed(animationLabel, animationSpeedModifier);

        while(animation.isPlaying && !_released)
        {
            // Reapplied every frame while the clip runs, so the image stays at ImageAnimationScale
            // times scaleFactor, e.g. 1.5 × 0.8 = 1.2.
            image.rectTransform.localScale = Vector3.one * ImageAnimationScale * info.scaleFactor;
            yield return null;
        }

        // Cleared so a Release meant for this wait does not end the next one.
        _released = false;
    }

    void ChangeAnimationSpeed(Animation animationToChange, float speed)
    {
        foreach(AnimationState state in animationToChange)
        {
            state.speed = speed;
        }
    }

    public IEnumerator AnimationTweenRoutine(HOItemFoundAnimationInfo info)
    {
        // The flight is shortened by the same modifier: 0.5 s / 2 = 0.25 s.
        tween = image.transform.DOMove(info.label.transform.position, tweenDuration / animationSpeedModifier);
        yield return tween.WaitForCompletion();

        tween = null;
        
        image.gameObject.SetActive(false);
        animationLabel = info.label.transform.parent.animation;
        // The jump plays only if the label still shows this item's text or is empty. Otherwise the
        // waits below end at once.
        if( info.label.GetComponent<Text>().text == info.labelText || info.label.GetComponent<Text>().text == string.Empty )
        {
            animationLabel.Play(ANIMATION_LABEL_JUMP);
            ChangeAnimationSpeed(animationLabel, animationSpeedModifier);
        }

        while(animationLabel.IsPlaying(ANIMATION_LABEL_JUMP) && !_released)
        {
            yield return null;
        }

        // After the first wait the flag is cleared, and the routine still waits for the jump to
        // end before stopping.
        _released = false;

        while(animationLabel.IsPlaying(ANIMATION_LABEL_JUMP))
        {
            yield return null;
        }

        StopAnimation();
    }

    /// <summary>
    /// animationLabel is set by the two routines, so call this only after one of them has started.
    /// </summary>
    public bool IsPlaying()
    {
        return animationLabel.isPlaying || (tween != null && !tween.IsComplete());
    }

    void StopAnimation()
    {
        // Completing jumps the image to its target, and deactivating the object also stops
        // coroutines running on it.
        if(tween != null)
            tween.Complete();

        _released = false;
        gameObject.SetActive(false);
    }

    public void Setup(HOItemFoundAnimationInfo info)
    {
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);

        normalParticles.gameObject.SetActive(false);
        superParticles.gameObject.SetActive(false);

        // Both systems are switched off first so only the one for this item stays on.
        _currentParticles = info.isSuperHint ? superParticles : normalParticles;
        _currentParticles.gameObject.SetActive(true);

        RectTransform rect              = GetComponent<RectTransform>();
        Vector3 position                = info.spritePosition;
        position.z                      = rect.position.z;
        rect.anchoredPosition           = position;

        LimitToScreenBounds(rect);

        if(info.clue == null)
        {
            // Without a clue the score labels show, e.g. multiplier 3 and 150 points read "x3" and
            // "+150". With a clue, the pick-up clip becomes the one AnimationPopupRoutine plays.
            labelMultiplier.text = "x" + info.multiplier;
            labelScore.text = "+" + info.points;
            ShowMultiplier(true);
        } 
        else 
        {
            animation.clip = animation.GetClip(ANIMATION_PICK_UP_CLUE);
            ShowMultiplier(false);
        }

        image.sprite = info.sprite;
        // Native size with a zero anchored position shows the sprite at full size on the popup's
        // anchor.
        image.SetNativeSize();
        image.rectTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Only the right and top edges are checked, treating anchoredPosition as the centre and
    /// comparing it with the CanvasScaler reference resolution. For example, x 1900 with width 100
    /// gives a right edge of 1950, so against a 1920 reference it shifts 30 left.
    /// </summary>
    void LimitToScreenBounds(RectTransform rect)
    {
        CanvasScaler canvasScaler = GetComponentInParent<CanvasScaler>();

        float right = rect.anchoredPosition.x + rect.sizeDelta.x / 2;
        if(right > canvasScaler.referenceResolution.x)
        {
            rect.anchoredPosition -= Vector2.right * (right - canvasScaler.referenceResolution.x);
        }

        float top = rect.anchoredPosition.y + rect.sizeDelta.y / 2;
        if(top > canvasScaler.referenceResolution.y)
        {
            rect.anchoredPosition -= Vector2.up * (top - canvasScaler.referenceResolution.y);
        }
    }

    void ShowMultiplier(bool show)
    {
        labelClueFound.gameObject.SetActive(!show);
        labelMultiplier.gameObject.SetActive(show);
        labelScore.gameObject.SetActive(show);
    }

    /// <summary>
    /// The flag is read only by the waits in the two routines, so a Release between them carries
    /// over to the next wait.
    /// </summary>
    public void Release()
    {
        _released = true;
    }
}

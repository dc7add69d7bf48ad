/*
 * Base class for shop item views. It stores the entry being displayed, raises OnClick with that
 * entry when a subclass calls HandleClick, and can restore the anchored position recorded in
 * Awake.
 */
using UnityEngine;
using Alsanor.HiddenGame.Service.Configuration;

public abstract class BaseShopItemView : MonoBehaviour
{
    protected RectTransform _containerRectTransform;
    protected RectTransform _rectTransform;
    protected Vector2 _anchoredPosition;

    /// <summary>
    /// Starts with an empty handler so OnClick can be raised when nothing is subscribed.
    /// </summary>
    public event System.Action<ShopEntry> OnClick = (a) => { };

    public ShopEntry Entry { get; private set; }

    protected virtual void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        // Reset puts the item back at this position.
        _anchoredPosition = _rectTransform.anchoredPosition;
    }

    public virtual void Setup(ShopEntry entry)
    {
        Entry = entry;
    }

    public RectTransform ContainerRectTransform
    {
        get
        {
            // Looked up from the parent on first access and cached after that.
            if (!_containerRectTransform)
            {
                _containerRectTransform = transform.parent.GetComponent<RectTransform>();
            }
            return _containerRectTransform;
        }
    }

    protected void HandleClick()
    {
        OnClick(Entry);
    }

    public virtual void StartAnimations()
    {
    }

    public virtual void Reset()
    {
        _rectTransform.anchoredPosition = _anchoredPosition;
    }
}

/*
 * Item shop panel that slides in from below, fills a horizontal scroll list with pooled item views
 * and animates them in and out. Callers use OpenShop or HideShop, then LoadItems or
 * UnloadCurrentItems; the coroutines only set the _loadingItems or _unloadingItems flags and start
 * fly-in animations. Update does the rest once the panel rests at its home position and every
 * tracked animation has stopped: it clears the list and signals unload, or activates all items,
 * attaches click handlers and signals load. Results leave through the public signals, and
 * _focusedEntry carries the last clicked or requested entry across reloads so the list can scroll
 * back to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.UguiExtensions.Localization;

namespace Alsanor.HiddenGame.Views.ItemShop
{
		public class ItemShopView : global::strange.extensions.mediation.impl.View
		{

				/// <summary>
				/// Per-item look chosen in LoadItemsCoroutine by matching PlayerItem; the first
				/// style with the entry's PlayerItem wins.
				/// </summary>
				[Serializable]
				public class ShopItemStyle
				{

						public PlayerItem PlayerItem = PlayerItem.None;

						public Sprite ProductIcon;
						/// <summary>
						/// Indexed by the entry's itemOrderId when an item is built.
						/// </summary>
						public List<Sprite> ProductImages;
						public Color TextColor = Color.white;
						public Color BannerColor = Color.white;
				}

				public const string FLY_IN_ANIMATION = "FlyIn";
				public const string FLY_OUT_ANIMATION = "FlyOut";

				/// <summary>
				/// Raised after each open or hide slide finishes.
				/// </summary>
				public Signal ShopAnimationCompletedSignal = new Signal();

				public Signal ContentUnloadedSignal = new Signal();
				public Signal ContentLoadedSignal = new Signal();

				public Signal<int> NewTabChosenSignal = new Signal<int>();
				public Signal<ShopEntry> ItemClickedSignal = new Signal<ShopEntry>();
				public Signal ReloadButtonPressedSignal = new Signal();
				/// <summary>
				/// Forwarded from energy bar extension items; the Action receives the resulting
				/// text.
				/// </summary>
				public Signal<ShopEntry, Action<string>> RequestRealValueSignal = new Signal<ShopEntry, Action<string>>();

				public float ItemAnimationInterval = 0.1f;
				public float TeaseShopPositionY = 10f;
				public float TeaseShopAnimationDuration = 0.5f;
				public float ShowShopAnimationDuration = 1f;
				public PoolManager PoolManager;
				public GameObject panelLoadingAnimation;
				public ShopTabView[] Tabs;

				public Button CloseButton;
				public Button ReloadButton;
				public ScrollRect ItemContainer;
				public AnimationCurve AnimationCurve;
				public RectTransform ShopErrorMessage;
				public RectTransform TransactionFailedMessage;

				[SerializeField] public ShopItemStyle[] ShopItemStyles;

				/// <summary>
				/// Every view created for the current tab, in creation order; its index drives
				/// CenterOnShopEntry.
				/// </summary>
				private List<BaseShopItemView> _currentContentItems = new List<BaseShopItemView>();
				/// <summary>
				/// Views whose fly-in clip is still playing; Update waits until this is empty.
				/// </summary>
				private List<BaseShopItemView> _animating = new List<BaseShopItemView>();

				/// <summary>
				/// Countdown item shown first when requested; null when absent or removed.
				/// </summary>
				private ShopItemCountdownView _energyCountdownFakeShopItem;
				private ShopEntry _focusedEntry;

				private int _selectedTab = 0;
				private bool _unloadingItems = false;
				private bool _loadingItems = false;
				/// <summary>
				/// Resting on-screen position read in Awake; panel slides are measured against it.
				/// </summary>
				private Vector2 _anchoredPosition;
				private RectTransform _rectTransform;
				private Tweener _tween;

				public bool IsLoading
				{
						get { return _loadingItems; }
				}

				public bool IsUnloading
				{
						get { return _unloadingItems; }
				}

				#region event listeners

				protected override void Awake()
				{
						base.Awake();

						// The shop starts hidden and opens only through OpenShop.
						gameObject.SetActive(false);
						ShowShopErrorMessage(false);

						// Any tap on the transaction failed message dismisses it.
						TransactionFailedMessage.GetComponent<PointerListener>().onClick.AddListener(a =>
						{
								ShowTransactionFailedMessage(false);
						});

						ReloadButton.onClick.AddListener(ReloadButtonPressedSignal.Dispatch);

						_rectTransform = GetComponent<RectTransform>();

						// The resting position is stored before the panel is moved off screen
						// below by its own height.
						_anchoredPosition = _rectTransform.anchoredPosition;

						_rectTransform.anchoredPosition = new Vector2(0f, -_rectTransform.rect.height);

						for (int tabId = 0; tabId < Tabs.Length; tabId++)
						{
								ShopTabView tab = Tabs[tabId];
								// A for loop's variable is shared by every iteration, so each
								// tab's lambda needs its own copy to report its own index.
								int id = tabId;
								tab.TabClickedSignal.AddListener(() => HandleTabClicked(id));
						}
				}

				private void Update()
				{
						// wait for shop to animate 
						if (_rectTransform.anchoredPosition.y != _anchoredPosition.y)
						{
								return;
						}

						UpdateAnimationList();

						if (_animating.IsNullOrEmptyCollection())
						{
								// Unload wins if both flags are set, and the list is cleared only
								// after every fly-in has ended.
								if (_unloadingItems)
								{
										_unloadingItems = false;
										ClearContentList();
										ContentUnloadedSignal.Dispatch();
								}
								else if (_loadingItems)
								{
										_loadingItems = false;

										// Items outside the view were never animated, so they are
										// all activated here, and clicks are attached only after
										// loading ends.
										foreach (BaseShopItemView item in _currentContentItems)
										{
												item.gameObject.SetActive(true);
												item.StartAnimations();
												item.OnClick += HandleItemClicked;
										}

										// Scrolling stays off during loading and is turned on only
										// when the items do not all fit.
										if (!AllItemsCompleteVisible())
										{
												ItemContainer.enabled = true;
										}

										ContentLoadedSignal.Dispatch();
								}
						}
				}

				#endregion

				#region private methods
				private void UpdateAnimationList()
				{
						// Walks backwards so removing an entry does not skip the next one.
						for (int i = _animating.Count - 1; i >= 0; i--)
						{
								BaseShopItemView view = _animating[i];
								if (!view.animation.isPlaying)
								{
										_animating.Remove(view);
								}
						}
				}

				private void ClearContentList()
				{
						foreach (BaseShopItemView item in _currentContentItems)
						{
								item.animation.Stop();
								item.OnClick -= HandleItemClicked;
								item.Reset();
								// The pooled object is the view's parent, as CreateShopItem takes
								// the view from the pooled instance's children.
								PoolManager.Release(item.transform.parent.gameObject);
						}
						_currentContentItems.Clear();
				}

				/// <summary>
				/// Tests horizontal overlap between the item and a window set by the scroll offset.
				/// Example: content x -200, width 1000, viewport 600 gives window 700 to 1300; an
				/// item centred at 800 with width 200 spans 700 to 900, so 900 &gt; 700 and 700
				/// &lt; 1300 make it visible.
				/// </summary>
				private bool ItemIsVisible(BaseShopItemView shopItem)
				{
						if (!shopItem)
						{
								return false;
						}

						float min = -ItemContainer.content.anchoredPosition.x + ItemContainer.content.rect.width / 2f;
						float max = -ItemContainer.content.anchoredPosition.x + ItemContainer.content.rect.width / 2f + ItemContainer.GetRectTransform().rect.width;

						float itemMin = shopItem.ContainerRectTransform.anchoredPosition.x - shopItem.ContainerRectTransform.rect.width / 2f;
						float itemMax = shopItem.ContainerRectTransform.anchoredPosition.x + shopItem.ContainerRectTransform.rect.width / 2f;

						return itemMax > min && itemMin < max;
				}

				private bool AllItemsCompleteVisible()
				{
						float min = -ItemContainer.content.anchoredPosition.x + ItemContainer.content.rect.width / 2f;
						float max = -ItemContainer.content.anchoredPosition.x + ItemContainer.content.rect.width / 2f + ItemContainer.GetRectTransform().rect.width;

						// True only when the window computed as in ItemIsVisible starts at or
						// before 0 and reaches the full content width.
						return min <= 0 && max >= ItemContainer.content.rect.width;
				}

				private void HandleTabClicked(int id)
				{
						NewTabChosenSignal.Dispatch(id);
				}


				#endregion

				#region public methods
				public void SelectTab(int id, ShopEntry focusedEntry)
				{
						ShowShopErrorMessage(false);
						_focusedEntry = focusedEntry;
						// The previous tab is deselected before the index changes so only one tab
						// shows as selected.
						Tabs[_selectedTab].Selected = false;
						_selectedTab = id;
						Tabs[_selectedTab].Selected = true;
				}

				public void OpenShop()
				{
						gameObject.SetActive(true);
						// Slides to the stored resting position; the coroutine raises
						// ShopAnimationCompletedSignal when the tween ends.
						_tween = _rectTransform.DOAnchorPos(_anchoredPosition, ShowShopAnimationDuration).SetEase(AnimationCurve);
						StartCoroutine(WaitTillEndOfTween());
				}

				public void ShowLoadingAnimation(bool state)
				{
						AlsanorDebug.Trace(panelLoadingAnimation, state, GetInstanceID());
						panelLoadingAnimation.SetActive(state);
				}

				public void HideShop()
				{
						// Slides back below the screen; the completion signal is raised only if
						// the object is active, as Unity cannot start coroutines on inactive
						// objects.
						_tween = _rectTransform.DOAnchorPos(new Vector2(0, -_rectTransform.rect.height), ShowShopAnimationDuration).SetEase(AnimationCurve);
						if (gameObject.activeInHierarchy)
						{
								StartCoroutine(WaitTillEndOfTween());
						}
				}

				private IEnumerator WaitTillEndOfTween()
				{
						if (_tween != null)
						{
								yield return _tween.WaitForCompletion();
						}
						ShopAnimationCompletedSignal.Dispatch();
				}

				public void UnloadCurrentItems()
				{
						// Does nothing while inactive, so the flag is not set and no unload signal
						// follows.
						if (gameObject.activeInHierarchy)
						{
								StartCoroutine(UnloadCurrentItemsCoroutine());
						}
				}

				private IEnumerator UnloadCurrentItemsCoroutine()
				{
						// Update performs the actual clearing once animations and the panel slide
						// have finished.
						_unloadingItems = true;
						yield break;
				}

				public void LoadItems(List<ShopEntry> entries, bool showFakeEnergyCountdownAsFirstItem, Player player)
				{

						if (gameObject.activeInHierarchy)
						{
								StartCoroutine(LoadItemsCoroutine(entries, showFakeEnergyCountdownAsFirstItem, player));
						}
				}

				private IEnumerator LoadItemsCoroutine(List<ShopEntry> entries, bool showFakeEnergyCountdownAsFirstItem, Player player)
				{
						// Set even for an empty list: the error message is shown and Update,
						// finding nothing animating, still ends loading and raises
						// ContentLoadedSignal.
						_loadingItems = true;
						if (entries == null || entries.Count == 0)
						{
								ShowShopErrorMessage(true);
								yield break;
						}

						// Scrolling is blocked while items are built and fly in.
						ItemContainer.enabled = false;

						if (showFakeEnergyCountdownAsFirstItem)
						{
								var itemView = CreateShopItem("CountdownShopItem", new ShopEntry() { playerItem = PlayerItem.Energy });
								_energyCountdownFakeShopItem = itemView as ShopItemCountdownView;
						}

						for (int i = 0; i < entries.Count; i++)
						{
								var entry = entries[i];
								// Entries with no matching style and not an energy bar extension
								// produce no view.
								var shopItemStyle = ShopItemStyles.FirstOrDefault(s => s.PlayerItem == entry.playerItem);
								if (shopItemStyle != null)
								{
										var itemView = CreateShopItem("ShopItem", entry);
										var productImage = shopItemStyle.ProductImages.ElementAtOrLastElement(entry.itemOrderId);
										var shopItemView = itemView as ShopItemView;
										if (shopItemView != null)
										{
												shopItemView.SetupStyle(productImage, shopItemStyle.TextColor, shopItemStyle.BannerColor, shopItemStyle.ProductIcon);
										}
								}
								else if (entry.playerItem == PlayerItem.EnergyBarExtension)
								{
										var itemView = CreateShopItem("EnergyBarExtension", entry);
										var energyBarExtensionView = itemView as EnergyBarExtensionView;
										if (energyBarExtensionView != null)
										{
												energyBarExtensionView.RequestRealValueSignal.AddListener(RequestRealValueSignal.Dispatch);
												// Marked owned when the player's inventory holds
												// this entry's unique identifier.
												energyBarExtensionView.SetStatus(player.Inventory.Contains(entry.uniqueItemIdentifier));
												// Shows the current maximum energy and the maximum
												// after purchase, e.g. 20 and 25 for amount 5.
												energyBarExtensionView.SetValues(player.MaxEnergy, player.MaxEnergy + entry.amount);
												energyBarExtensionView.SetPrice(entry.price);
										}
								}
						}

						//wait for all views to be ready
						yield return new WaitForEndOfFrame();

						if (_focusedEntry != null && _currentContentItems.Any(b => b.Entry == _focusedEntry))
						{
								CenterOnShopEntry(_focusedEntry);
						}
						else
						{
								// Without a focused entry present in the list, the list starts at
								// its left end.
								ItemContainer.horizontalNormalizedPosition = 0f;
						}


						// Only items in view fly in, one after another, ItemAnimationInterval
						// seconds apart.
						foreach (BaseShopItemView item in _currentContentItems.Where(c => c != null && ItemIsVisible(c)))
						{
								item.gameObject.SetActive(true);
								_animating.Add(item);
								item.animation.Play(FLY_IN_ANIMATION);
								yield return new WaitForSeconds(ItemAnimationInterval);
						}
				}

				private BaseShopItemView CreateShopItem(string prefabName, ShopEntry entry)
				{
						// The pooled instance is parented under the scroll content and reset to
						// unit scale.
						var itemInstance = PoolManager.Get(prefabName);
						itemInstance.transform.localScale = new Vector3(1f, 1f, 1f);
						itemInstance.transform.SetParent(ItemContainer.content);
						// Takes the first active BaseShopItemView under the instance.
						var itemView = itemInstance.GetComponentsInChildren<BaseShopItemView>(false)[0];
						_currentContentItems.Add(itemView);
						// Kept hidden until its fly-in or the end of loading.
						itemView.gameObject.SetActive(false);
						itemView.Setup(entry);
						return itemView;
				}

				public void UpdateFakeEnergyCountdown(TimeSpan timeSpan)
				{
						// Unity's bool test is false for missing or destroyed objects, and updates
						// are skipped while the item is hidden.
						if (_energyCountdownFakeShopItem && _energyCountdownFakeShopItem.gameObject.activeInHierarchy)
						{
								_energyCountdownFakeShopItem.UpdateCountdown(timeSpan);
						}
				}

				/// <summary>
				/// Drops the countdown reference and unloads the whole list, not only the countdown
				/// item.
				/// </summary>
				public void TryRemoveEnergyCountdown()
				{
						if (_energyCountdownFakeShopItem)
						{
								_energyCountdownFakeShopItem = null;
								UnloadCurrentItems();
						}
				}

				private void ShowShopErrorMessage(bool state)
				{
						ShopErrorMessage.gameObject.SetActive(state);
				}

				public void ShowTransactionFailedMessage(bool state)
				{
						TransactionFailedMessage.gameObject.SetActive(state);
				}

				public void ShowBuyItemsSuccess(ShopEntry entry, Player player)
				{
						if (entry.playerItem == PlayerItem.EnergyBarExtension)
						{
								// Matches by reference to the entry object passed in.
								var item = _currentContentItems.FirstOrDefault(i => i.Entry == entry);
								if (item != null)
								{
										var itemView = item as EnergyBarExtensionView;
										if (itemView != null)
										{
												itemView.PlayBuyAnimation();
										}
								}

								// The other extension offers are shown again from the player's new
								// MaxEnergy, e.g. MaxEnergy 25 and amount 5 show 25 to 30.
								foreach (var otherItem in _currentContentItems.Where(i => i is EnergyBarExtensionView && i != item))
								{
										(otherItem as EnergyBarExtensionView).SetValues(player.MaxEnergy, player.MaxEnergy + otherItem.Entry.amount);
								}
						}
				}

				#endregion

				#region events
				private void HandleItemClicked(ShopEntry entry)
				{
						ItemClickedSignal.Dispatch(entry);
						// Remembered so the next load of this tab scrolls back to the clicked
						// item.
						_focusedEntry = entry;
				}
				#endregion

				/// <summary>
				/// Maps the entry's list index to a normalized scroll position. Example: 5 items
				/// gives max 4, and index 2 gives 0.25 times 2, which is 0.5; with one item the
				/// step is 0 and the position is 0.
				/// </summary>
				public void CenterOnShopEntry(ShopEntry entry)
				{
						int max = _currentContentItems.Count - 1;
						int pos = _currentContentItems.FindIndex(v => v.Entry == entry);
						float indexWidth = max > 0 ? 1f / max : 0f;
						float dragValue = indexWidth * pos;
						ItemContainer.horizontalNormalizedPosition = dragValue;
				}
		}
}

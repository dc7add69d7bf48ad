/*
 * Keeps the main-menu top status bar in step with the player model: cash, energy count and fill
 * bar, badge count, the current, previous and next episode numbers, and a countdown to the next
 * energy recharge. OnRegister routes the view's button events to signals that open the item shop
 * on its energy or cash category, open settings, or load the global map. It then subscribes to
 * player, episode-progress and badge signals, initialises the view and pushes the current state
 * once. The per-second energy timer is subscribed only while energy is not full, and is dropped
 * once energy is full or in OnRemove.
 */
using System;using System.Collections;using UnityEngine;using Alsanor.HiddenGame.Controller;using Alsanor.HiddenGame.Model.Player.Progress;using Alsanor.Threadsafe;using Player=Alsanor.HiddenGame.Model.Player.Progress.Player;using Alsanor.HiddenGame.Model.Player;using Alsanor.HiddenGame.Service;using strange.extensions.mediation.impl;using Alsanor.HiddenGame.Service.Configuration;
namespace Alsanor.HiddenGame.Views.MainMenu{public class TopStatusBarMediator:Mediator{public TopStatusBarMediator(){}
/// <summary>
/// The badge label shows HOGameModel.StartingBadges instead of the incoming count while
/// GameState.DelayBadgeUpdate is set and a hidden-object model exists. The energy bar is Energy
/// divided by MaxEnergy as a float, so 3 of 10 gives 0.3 and the label "3/10". The countdown is
/// NextEnergyRechargeDate minus the current epoch time, and it shows only while positive and energy
/// is not full. Episode indices get 1 added and are written as two digits, so index 4 shows "05". A
/// previous or next lookup returning -1 becomes 0, which leaves that label empty.
/// </summary>
[Inject]
public TopStatusBarView View{get;set;}[Inject]
public PlayerUpdatedSignal PlayerUpdatedSignal{get;set;}[Inject]
public EpisodeProgressUpdatedSignal EpisodeProgressUpdatedSignal{get;set;}[Inject]
public UpdateTopBarBadgesSignal UpdateTopBarBadgesSignal{get;set;}[Inject]
public ShowSettingsMenuSignal ShowSettingsMenuSignal{get;set;}[Inject]
public LoadGlobalMapSceneSignal LoadGlobalMapSceneSignal{get;set;}[Inject]
public ShowBadgeEarnedAnimationSignal ShowBadgeEarnedAnimationSignal{get;set;}[Inject]
public ShowItemShopSignal ShowItemShopSignal{get;set;}[Inject]
public Player Player{get;set;}[Inject]
public PlaySFXSignal PlaySFXSignal{get;set;}[Inject]
public IEpisodeManager EpisodeManager{get;set;}[Inject]
public GameState GameState{get;set;}[Inject]
public ITickService TickService{get;set;}[Inject]
public ITimeService TimeService{get;set;}bool timerCheckCoroutineRunning;public override void OnRegister(){View.OnEnergyButtonPressed.AddListener(EnergyButtonPressed);View.OnCashButtonPressed.AddListener(CashButtonPressed);View.OnOptionButtonPressed.AddListener(OptionButtonPressed);View.OnGlobalMapButtonPressed.AddListener(HomeButtonPressed);
//NOTE:Don't dispatch. player model update is handled in OnRegister Models
PlayerUpdatedSignal.AddListener(HandlePlayerUpdated);EpisodeProgressUpdatedSignal.AddListener(HandleEpisodeProgressUpdated);UpdateTopBarBadgesSignal.AddListener(HandleBadgesUpdated);ShowBadgeEarnedAnimationSignal.AddListener(View.PlayBadgeGainedAnimation);View.Init();HandlePlayerUpdated(Player);HandleEpisodeProgressUpdated(Player.CurrentEpisode.Progress);}public override void OnRemove(){View.OnEnergyButtonPressed.RemoveListener(EnergyButtonPressed);View.OnCashButtonPressed.RemoveListener(CashButtonPressed);View.OnOptionButtonPressed.RemoveListener(OptionButtonPressed);View.OnGlobalMapButtonPressed.RemoveListener(HomeButtonPressed);PlayerUpdatedSignal.RemoveListener(HandlePlayerUpdated);EpisodeProgressUpdatedSignal.RemoveListener(HandleEpisodeProgressUpdated);UpdateTopBarBadgesSignal.RemoveListener(HandleBadgesUpdated);ShowBadgeEarnedAnimationSignal.RemoveListener(View.PlayBadgeGainedAnimation);TickService.SecondsUpdateSignal.RemoveListener(UpdateMoreEnergyTimer);}void OnEnable(){if(View!=null){HandlePlayerUpdated(Player);HandleBadgesUpdated(Player.CurrentEpisode.Progress.BadgesToUse);}}void HandleEpisodeProgressUpdated(EpisodeProgress episodeProgress){HandleBadgesUpdated(episodeProgress.BadgesToUse);}void HandleBadgesUpdated(int badgesToUse){var badges=GameState.DelayBadgeUpdate&&GameState.HOGameModel!=null?GameState.HOGameModel.StartingBadges:badgesToUse;View.BadgeLabel=badges.ToString();}void HandlePlayerUpdated(Player player){View.CashLabel=player.Cash.ToString();View.EnergyLabel=string.Format("{0}/{1}", player.Energy, player.MaxEnergy);View.EnergyProgressBar=(float)player.Energy/player.MaxEnergy;UpdateMoreEnergyTimer(0);if(!Player.FullEnergy){TickService.SecondsUpdateSignal.AddListener(UpdateMoreEnergyTimer);}else{TickService.SecondsUpdateSignal.RemoveListener(UpdateMoreEnergyTimer);}DisplayEpisodeNumber();}void UpdateMoreEnergyTimer(float elapsedSeconds){var countdown=Player.NextEnergyRechargeDate-TimeService.CurrentTime.EpochTime();if(!Player.FullEnergy&&countdown>0){View.ShowMoreEnergyLabel(TimeSpan.FromSeconds(countdown));}else{View.HideMoreEnergyLabel();}}void DisplayEpisodeNumber(){View.CurrentEpisodeLabel.text=(EpisodeManager.GetEpisodeIndex(Player.CurrentEpisodeId) + 1).ToString("00");var prevInd=EpisodeManager.GetPreviousEpisodeIndex(Player.CurrentEpisodeId) + 1;View.PreviousEpisodeLabel.text=prevInd!=0?prevInd.ToString("00"):string.Empty;var nextInd=EpisodeManager.GetNextEpisodeIndex(Player.CurrentEpisodeId) + 1;View.NextEpisodeLabel.text=nextInd!=0?nextInd.ToString("00"):string.Empty;}void HomeButtonPressed(){PlaySFXSignal.Dispatch("tap_open");LoadGlobalMapSceneSignal.Dispatch();}void EnergyButtonPressed(){ShowItemShopSignal.Dispatch(Alsanor.HiddenGame.Service.Configuration.ItemShopProductCategory.Energy);}void CashButtonPressed(){ShowItemShopSignal.Dispatch(Alsanor.HiddenGame.Service.Configuration.ItemShopProductCategory.Cash);
}void OptionButtonPressed(){ShowSettingsMenuSignal.Dispatch(true);}}}

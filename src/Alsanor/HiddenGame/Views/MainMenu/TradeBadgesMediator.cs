/*
 * Forwards trade-badges animation requests to the view, passing the badge count and the progress
 * and completion callbacks through unchanged. It plays a sound whenever the view reports a flying
 * star.
 */
using System;using Alsanor.HiddenGame.Controller;using strange.extensions.mediation.impl;
namespace Alsanor.HiddenGame.Views.MainMenu{public class TradeBadgesMediator:Mediator{public TradeBadgesMediator(){}
/// <summary>
/// OnRegister calls View.Init before adding the signal listener, so the view is set up before it
/// gets any animation request.
/// </summary>
[Inject]
public TradeBadgesView View{get;set;}[Inject]
public ShowTradeBadgesAnimationSignal ShowTradeBadgesAnimationSignal{get;set;}[Inject]
public PlaySFXSignal PlaySFXSignal{get;set;}public override void OnRegister(){View.Init();ShowTradeBadgesAnimationSignal.AddListener(ShowTradeBadgesAnimation);View.PlayFlyingStarSFX.AddListener(PlayFlyingStarSFX);}public override void OnRemove(){ShowTradeBadgesAnimationSignal.RemoveListener(ShowTradeBadgesAnimation);View.PlayFlyingStarSFX.RemoveListener(PlayFlyingStarSFX);}void ShowTradeBadgesAnimation(int tradedBadges, Action progress, Action callback){View.ShowAnimation(tradedBadges, progress, callback);}void PlayFlyingStarSFX(){PlaySFXSignal.Dispatch("tap_cresc_1");}}}

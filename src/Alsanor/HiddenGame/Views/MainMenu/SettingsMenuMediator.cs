/*
 * Connects the settings menu view to the rest of the app, forwarding toggle changes and button
 * presses from the view to app signals. ShowSettingsMenuSignal opens or closes the menu, pushing
 * or popping a back-button handler and announcing the shown subview so that other subviews close.
 * The menu also closes itself when another subview is announced. Game settings updates are
 * mirrored into the toggles, and the sign-in and sign-out panels follow
 * Social.Active.localUser.authenticated. Achievement and leaderboard screens open only for an
 * authenticated user.
 */
using System;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Achievement;
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.mediation.impl;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class SettingsMenuMediator : Mediator, IMainMenuSubviewShown
    {
        [Inject]
        public SettingsMenuView View { get; set; }

        [Inject]
        public ShowSettingsMenuSignal ShowSettingsMenuSignal { get; set; }

        [Inject]
        public SaveSettingsSignal SaveSettingsSignal { get; set; }

        [Inject]
        public GameSettingsUpdatedSignal GameSettingsUpdatedSignal { get; set; }

        [Inject]
        public MainMenuSubviewShownSignal MainMenuSubviewShownSignal { get; set; }

        [Inject]
        public ShowEpisodeMapSignal ShowEpisodeMapSignal { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public ToggleMusicSignal ToggleMusicSignal { get; set; }

        [Inject]
        public ToggleSFXJingleSignal ToggleSFXJingleSignal { get; set; }

        [Inject]
        public ToggleAllowMobileDownloadsSignal ToggleAllowMobileDownloadsSignal { get; set; }

        [Inject]
        public InitSupportViewSignal InitSupportViewSignal { get; set; }

        [Inject]
        public CloseShopSignal CloseShopSignal { get; set; }

        [Inject]
        public SettingsMenuMoveFinishedSignal SettingsMenuMoveFinishedSignal { get; set; }

        public override void OnRegister()
        {
            ShowSettingsMenuSignal.AddListener(ShowMenu);

            MainMenuSubviewShownSignal.AddListener(MainMenuSubviewShown);

            GameSettingsUpdatedSignal.AddListener(UpdateGameSettings);

            // dispatched by SettingsMenuView
            View.ShowMenuSignal.AddListener(ShowSettingsMenuSignal.Dispatch);
            View.ToggleSFXUpdatedSignal.AddListener(ToggleSFXJingleSignal.Dispatch);
            View.ToggleMusicUpdatedSignal.AddListener(ToggleMusicSignal.Dispatch);
            View.ToggleMobileDownloadsUpdatedSignal.AddListener(ToggleAllowMobileDownloadsSignal.Dispatch);
            View.ShowAchievementsSignal.AddListener(HandleShowAchievementsUpdated);
            View.ShowLeaderboardSignal.AddListener(HandleShowLeaderboardUpdated);
            View.AndroidSignInSignal.AddListener(HandleSocialSignIn);
            View.AndroidSignOutSignal.AddListener(HandleSocialSignOut);
            View.ShowSupportSignal.AddListener(InitSupportViewSignal.Dispatch);

            // Syncs the social panels and toggles once at registration, so the view shows the
            // current state before any update signal arrives.
            UpdateSocialButtonsVisibility();
            UpdateGameSettings(GameSettings);
        }

        public override void OnRemove()
        {
            ShowSettingsMenuSignal.RemoveListener(ShowMenu);
            MainMenuSubviewShownSignal.RemoveListener(MainMenuSubviewShown);
            GameSettingsUpdatedSignal.RemoveListener(UpdateGameSettings);

            View.ShowMenuSignal.RemoveListener(ShowMenu);
            BackButtonView.PopBackButtonHandler(HandleBackButton);
            View.ToggleMusicUpdatedSignal.RemoveListener(ToggleMusicSignal.Dispatch);
            View.ToggleSFXUpdatedSignal.RemoveListener(ToggleSFXJingleSignal.Dispatch);
            View.ToggleMobileDownloadsUpdatedSignal.RemoveListener(ToggleAllowMobileDownloadsSignal.Dispatch);
            View.ShowAchievementsSignal.RemoveListener(HandleShowAchievementsUpdated);
            View.ShowLeaderboardSignal.RemoveListener(HandleShowLeaderboardUpdated);
            View.AndroidSignInSignal.RemoveListener(HandleSocialSignIn);
            View.AndroidSignOutSignal.RemoveListener(HandleSocialSignOut);
            View.ShowSupportSignal.RemoveListener(InitSupportViewSignal.Dispatch);
        }

        /// <summary>
        /// Opening closes the shop and pushes HandleBackButton so that the back button closes this
        /// menu; closing pops that handler again.
        /// </summary>
        void ShowMenu(bool state)
        {
            if (state)
            {
                CloseShopSignal.Dispatch();
                BackButtonView.PushBackButtonHandler(HandleBackButton);
            }
            else
            {
                BackButtonView.PopBackButtonHandler(HandleBackButton);
            }
            MoveMenu(state);
        }

        /// <summary>
        /// Any other subview being shown closes this menu; its own announcement from MoveMenu is
        /// ignored by comparing view types.
        /// </summary>
        public void MainMenuSubviewShown(Type viewType)
        {
            if (viewType != View.GetType())
                ShowMenu(false);
        }

        /// <summary>
        /// SettingsMenuMoveFinishedSignal fires with the state once the view's animation ends. A
        /// false status dispatches ShowEpisodeMapSignal every time, including when the view was
        /// already hidden and View.MoveMenu did nothing.
        /// </summary>
        void MoveMenu(bool status)
        {
            View.MoveMenu(status, false, SettingsMenuMoveFinishedSignal.Dispatch);
            if (status)
                MainMenuSubviewShownSignal.Dispatch(View.GetType());
            else
                ShowEpisodeMapSignal.Dispatch();
        }

        void HandleShowAchievementsUpdated()
        {
            if (Social.Active.localUser.authenticated)
            {
                Social.ShowAchievementsUI();
            }
        }

        void HandleShowLeaderboardUpdated()
        {
            if (Social.Active.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
            }
        }

        void HandleSocialSignIn()
        {
            SocialHelper.AuthenticateIfNecessary((success) => 
            {
                // The callback can arrive after the mediator is destroyed, so Unity's null checks
                // keep it from touching a destroyed view; a failed sign-in leaves the buttons
                // unchanged.
                if (success && this != null && gameObject != null)
                {
                    UpdateSocialButtonsVisibility();
                }
            });
        }

        void HandleSocialSignOut()
        {
            SocialHelper.SignOut();
            UpdateSocialButtonsVisibility();
        }

        void UpdateSocialButtonsVisibility()
        {
            // Exactly one of the signed-in and signed-out panels is active at a time.
            bool localUserAuthenticated = Social.Active.localUser.authenticated;

            View.AndroidSignedIn.SetActive(localUserAuthenticated);
            View.AndroidSignedOut.SetActive(!localUserAuthenticated);
        }

        void UpdateGameSettings(GameSettings gameSettings)
        {
            // Settings store mute flags, so the sound toggles show the inverse: muted means off.
            View.ToggleSFX.isOn = !gameSettings.MuteSFX;
            View.ToggleMusic.isOn = !gameSettings.MuteMusic;
            View.ToggleAllowMobileDownloads.isOn = gameSettings.AllowMobileDownloads;
        }

        void HandleBackButton()
        {
            // Routes through the signal rather than calling ShowMenu directly, so every listener
            // sees the menu closing.
            ShowSettingsMenuSignal.Dispatch(false);
        }
    }
}

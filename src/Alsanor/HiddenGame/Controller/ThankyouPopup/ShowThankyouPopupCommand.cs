/*
 * Shows the thank-you popup by loading its scene non-additively. Once that scene's context starts,
 * it gives the popup a cross-promotion URL and a store URL, then waits for the sequence to finish
 * before loading the main menu and releasing itself. The cross-promotion URL is built from the
 * configured host and call name plus the device platform, the language and the current episode's
 * asset dimensions.
 */
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.Tracking;
using Alsanor.HiddenGame.Constants;
using UnityEngine;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;



namespace Alsanor.HiddenGame.Controller.ThankyouPopup
{
    public class ShowThankyouPopupCommand : LoadAndRetainUntilContextStartedCommand
    {

        [Inject]
        public GenericConfigurationManager GenericConfigurationManager { set; get; }

        [Inject]
        public SetupThankyouPopupSignal SetupThankyouPopupSignal { get; set; }

        [Inject]
        public ThankYouSequenceFinishedSignal ThankYouSequenceFinishedSignal { get; set; }

        [Inject]
        public LoadMainMenuSceneSignal LoadMainMenuSceneSignal { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        [Inject]
        public Player Player { get; set; }

        protected override MainView MainView
        {
            get { return MainView.ThankyouPopupScene; }
        }

        protected override bool LoadAdditively
        {
            get { return false; }
        }

        protected override void HandleContextAction(HiddenBaseContext context)
        {
            // Contexts for other main views are ignored.
            if (context.MainView == MainView)
            {
                // The listener is added before setup is dispatched, so a finish signal raised
                // during setup is still caught.
                ThankYouSequenceFinishedSignal.AddListener(HandleThankYouSequenceFinished);

                SetupThankyouPopupSignal.Dispatch(GetCrosspromotionUrl(), GenericConfigurationManager.GetCrosspromotionStoreUrl());

                RemoveListeners();
            }
        }

        private void HandleThankYouSequenceFinished()
        {
            // The command stays alive until this point; Release lets it end once the main menu
            // load has been requested.
            ThankYouSequenceFinishedSignal.RemoveListener(HandleThankYouSequenceFinished);
            LoadMainMenuSceneSignal.Dispatch();
            Release();
        }

        private string GetCrosspromotionUrl() {
            string host = GenericConfigurationManager.GetCrosspromotionHost();
            string callName = GenericConfigurationManager.GetCrosspromotionCallName();
            return BuildUrl(host, callName);
        }

        private string BuildUrl(string host, string callName) {
            // Any platform other than Android, the editor included, is reported as ios.
            string os = Application.platform == RuntimePlatform.Android ? "android" : "ios";
            string system_language = GameSettings.Language.ToIsoCode();
            AssetFormat assetFormat = AssetFormats.GetAssetFormatForEpisode(Player.CurrentEpisodeId);
            float DimX = assetFormat.dimension.width;
            float DimY = assetFormat.dimension.height;

            // On Android with a 1024×768 asset format, d is android, w is 1024 and h is 768. How
            // these parameters join the host and call name is up to UrlBuilder.
            Dictionary <string, object> parameters = new Dictionary<string, object>() 
            { 
                {"d", os}, 
                {"w", DimX}, 
                {"h", DimY}, 
                {"lang", system_language},
            };

            UrlBuilder urlBuilder = new UrlBuilder(host);
            return urlBuilder.BuildUrl(callName, parameters);
        }
    }
}

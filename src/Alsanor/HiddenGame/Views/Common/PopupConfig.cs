/*
 * Describes one generic popup as plain data: texts, per-button and per-toggle arrays, callbacks
 * and close behavior. A set of static presets fills in localized texts. A config is sent through
 * ShowGenericPopupSignal, and PopupMediator hands it to the popup view whose id matches config.id,
 * so id decides which view shows it. Each preset getter builds a new struct and looks up its texts
 * through Localization on every access. The result therefore follows the current language, and a
 * caller can set callbacks or a body on its copy without changing the preset. No preset sets any
 * callback.
 */
using DesignByContract;
using UnityEngine;
using UnityEngine.Events;
using Alsanor.HiddenGame.Model.Localization;

namespace Alsanor.HiddenGame.Views.Common
{
    public struct PopupConfig
    {
        /// <summary>
        /// Routing key: PopupMediator shows or closes its popup only when this equals the view's
        /// own id, and that view ignores a config with any other id.
        /// </summary>
        public GenericPopUpId id;
        public string title;
        public string body;
        public bool positive;
        /// <summary>
        /// Most presets give buttonCaptions, buttonStates and shouldAutoClose one entry per
        /// caption, for example two each in ResetPlayer. StorageError and ConfirmResetPopup pair
        /// two captions with one shouldAutoClose entry and no buttonStates.
        /// </summary>
        public string[] buttonCaptions;
        public string[] toggleCaptions;

        public bool[] buttonStates;
        public bool[] toggleStates;
        public bool[] shouldAutoClose;

        public RectTransform contentObject;

        /// <summary>
        /// No preset fills the callback arrays or closeButtonCallback, so a caller that needs to
        /// react to a press sets them on the copy it receives before dispatching.
        /// </summary>
        public UnityAction[] buttonCallbacks;
        public UnityAction<bool>[] toggleCallbacks;
        public UnityAction closeButtonCallback;
        /// <summary>
        /// Of the presets, only Announcement sets shouldCloseOnBackButton. InternetRequired,
        /// ConnectionLost and Announcement set shouldShowCloseButton.
        /// </summary>
        public bool shouldCloseOnBackButton;
        public bool shouldShowCloseButton;


        /// <summary>
        /// Sets id and leaves every other field null or false, the same values a default struct
        /// holds. The presets below use object initializers on the parameterless form instead,
        /// which gives the same defaults for the fields they leave out.
        /// </summary>
        public PopupConfig(GenericPopUpId id)
        {
            this.id = id;
            title = null;
            body = null;
            positive = false;
            buttonCaptions = null;
            toggleCaptions = null;

            buttonStates = null;
            toggleStates = null;
            shouldAutoClose = null;

            contentObject = null;

            buttonCallbacks = null;
            toggleCallbacks = null;
            closeButtonCallback = null;

            shouldCloseOnBackButton = false;
            shouldShowCloseButton = false;
        }

        /// <summary>
        /// Only id and title appear, so configs with the same title but different bodies or buttons
        /// print alike. A null title prints as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[PopupConfig: id={0}, title={1}]", id, title);
        }

        // generic popups

        public static PopupConfig InternetRequired
        {
            get
            {
                // InternetRequired and ConnectionLost differ in positive (true here, false there)
                // and in the key of the retry caption. Both carry one button caption and one
                // toggle caption but no toggleStates or toggleCallbacks.
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("loadingmenu.popupreachability.title"),
                    body = Localization.GetText("loadingmenu.popupreachability.message"),
                    positive = true,
                    buttonCaptions = new[]
                    {
                        Localization.GetText("loadingmenu.popupreachability.buttontryagain")
                    },
                    toggleCaptions = new[]
                    {
                        Localization.GetText("loadingmenu.popupreachability.toggle")
                    },

                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },
                    shouldShowCloseButton = true,
                };
            }
        }

        public static PopupConfig ConnectionLost
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("loadingmenu.popupconnectionlost.title"),
                    body = Localization.GetText("loadingmenu.popupconnectionlost.message"),
                    buttonCaptions = new[]
                    {
                        Localization.GetText("loadingmenu.buttontryagain")
                    },
                    toggleCaptions = new[]
                    {
                        Localization.GetText("loadingmenu.popupreachability.toggle")
                    },

                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },
                    shouldShowCloseButton = true,
                };
            }
        }

        public static PopupConfig EndOfContent
        {
            get
            {
                // No title is set, so title stays null; only the body and one OK caption are
                // filled.
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    body = Localization.GetText("endofcontent.popup.label"),
                    positive = true,
                    buttonCaptions = new[]
                    {
                        Localization.GetText("mainmenuscene.popup.buttonok")
                    },
                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },

                };
            }
        }

        public static PopupConfig DiskIOError
        {
            get
            {
                // Sets captions and shouldAutoClose but leaves buttonStates null, as StorageError
                // and ConfirmResetPopup also do.
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("error.general.title"),
                    body = Localization.GetText("error.general.body"),
                    buttonCaptions = new[]
                    {
                        Localization.GetText("error.button.quit")
                    },
                    shouldAutoClose = new[] { true },
                };
            }
        }

        public static PopupConfig StorageError
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("android.generalstorageerror.title"),
                    body = Localization.GetText("android.generalstorageerror.body"),
                    buttonCaptions = new[]
                    {
                        Localization.GetText("android.generalstorageerror.button.reset"),
                        Localization.GetText("android.generalstorageerror.button.quit")
                    },
                    shouldAutoClose = new[] { true },

                };
            }
        }

        public static PopupConfig ConfirmResetPopup
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("android.generalstorageerror.reset.title"),
                    body = string.Empty,
                    buttonCaptions = new[]
                    {
                        Localization.GetText("android.generalstorageerror.reset.confirm"),
                        Localization.GetText("android.generalstorageerror.reset.no")
                    },
                    shouldAutoClose = new[] { true },

                };
            }
        }

        public static PopupConfig ResetPlayer
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("gamefinale.resetplayer.popup.title"),
                    body = Localization.GetText("gamefinale.resetplayer.popup.body"),
                    positive = true,
                    buttonCaptions = new[]
                    {
                        Localization.GetText("mainmenuscene.popup.buttonok"),
                        Localization.GetText("mainmenuscene.buttoncancel")
                    },

                    buttonStates = new[] { true, true },
                    shouldAutoClose = new[] { true, true},
                };
            }
        }

        public static PopupConfig SceneLocked
        {
            get
            {
                // Only the OK button is filled. Title and body stay null unless the caller sets
                // them on its copy.
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    buttonCaptions = new []
                    {
                        Localization.GetText("mainmenuscene.popup.buttonok")
                    },
                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },
                };
            }
        }

        public static PopupConfig ProcessSbsCommandForPlayerItem
        {
            get
            {
                // Only the title and one OK caption are set, so body stays null for the caller to
                // set. ProcessSetEpisodeSbsCommand below adds a cancel caption with its own state
                // and auto-close entry.
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    positive = true,
                    title = Localization.GetText("mainmenu.admintool.title"),
                    buttonCaptions = new[]
                    {
                        Localization.GetText("quitdialog.ok"),
                    },

                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },
                };
            }
        }

        public static PopupConfig ProcessSetEpisodeSbsCommand
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("mainmenu.admintool.title"),
                    positive = true,
                    buttonCaptions = new[]
                    {
                        Localization.GetText("quitdialog.ok"),
                        Localization.GetText("quitdialog.cancel"),
                    },

                    buttonStates = new[] { true, true },
                    shouldAutoClose = new[] { true, true },
                };
            }
        }

        public static PopupConfig CheaterWarning
        {
            get
            {
                return new PopupConfig
                {
                    id = GenericPopUpId.GenericPopup,
                    title = Localization.GetText("cheater.warning.title"),
                    body = Localization.GetText("cheater.warning.body"),
                    buttonCaptions = new[]
                    {
                        Localization.GetText("cheater.warning.button"),
                    },

                    buttonStates = new[] { true },
                    shouldAutoClose = new[] { true },
                };
            }
        }

        public static PopupConfig Announcement
        {
            get
            {
                // Uses the Announcement id instead of GenericPopup, so PopupMediator routes it
                // only to the popup view carrying that id. It has no buttons; its only close
                // options set here are the close button and closing on the back button.
                return new PopupConfig
                {
                    id = GenericPopUpId.Announcement,
                    title = Localization.GetText("announcementpopup.newitem.title"),
                    body = Localization.GetText("announcementpopup.newitem.body"),
                    shouldShowCloseButton = true,
                    shouldCloseOnBackButton = true
                };
            }
        }
    }
}

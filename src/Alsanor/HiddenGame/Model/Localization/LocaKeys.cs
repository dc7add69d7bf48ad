/*
 * Defines the dotted string keys that the game's scenes, popups, tasks, notifications and error
 * dialogs use to name their text. The keys are grouped by a leading screen or feature segment.
 * Each key is a public constant on one static class, so callers refer to a field instead of
 * spelling out the string. Almost every value is the field name with each underscore turned into a
 * dot, though a few keep an underscore inside one segment. The class holds no state and no
 * methods, and nothing here checks that a key has a matching translation, so a new field only adds
 * a name and its value.
 */
namespace Alsanor.HiddenGame.Model.Localization
{
    /// <summary>
    /// Static, so it cannot be instantiated. Its members are const, which makes them implicitly
    /// static compile-time constants. The compiler copies their values into every assembly that
    /// reads them, so a changed value only reaches those assemblies once they are rebuilt. Renaming
    /// a field leaves the runtime string unchanged, while editing the string changes the key every
    /// consumer receives.
    /// </summary>
    public static class LocaKeys
    {
        /// <summary>
        /// Worked example of the naming rule: the field hoscene_button_hint becomes
        /// "hoscene.button.hint" by replacing each underscore with a dot. The fields down to the
        /// shop menu continue share the "hoscene." first segment. Callers that only ever use the
        /// field never depend on that rule; code that builds a key as a string does.
        /// </summary>
        public const string hoscene_button_hint = "hoscene.button.hint";
        public const string hoscene_cluefoundview_continue = "hoscene.cluefoundview.continue";
        public const string hoscene_itemfoundanimation_cluefound = "hoscene.itemfoundanimation.cluefound";
        /// <summary>
        /// The paused label, quit and continue keys here parallel the pauseview label, continue and
        /// quit keys further down. Their strings differ, so they are separate keys, and any text
        /// attached to one set does not carry over to the other.
        /// </summary>
        public const string hoscene_paused_label = "hoscene.paused.label";
        public const string hoscene_paused_button_quit = "hoscene.paused.button.quit";
        public const string hoscene_paused_button_continue = "hoscene.paused.button.continue";
        /// <summary>
        /// Three "outof" keys cover hint tokens, super hint tokens and cash. The same kinds of
        /// resource recur below under the item shop, player item popup, reward type and daily
        /// reward notification prefixes, each with its own string.
        /// </summary>
        public const string hoscene_shopmenupanel_outof_hinttoken = "hoscene.shopmenupanel.outof.hinttoken";
        public const string hoscene_shopmenupanel_outof_superhinttoken = "hoscene.shopmenupanel.outof.superhinttoken";
        public const string hoscene_shopmenupanel_outof_cash = "hoscene.shopmenupanel.outof.cash";
        public const string hoscene_shopmenupanel_continue = "hoscene.shopmenupanel.continue";
        /// <summary>
        /// Two single keys with their own first segments, one for the dialogue skip button and one
        /// for the puzzle skip label. Despite both containing "skip", they share no prefix.
        /// </summary>
        public const string dialogue_button_skip = "dialogue.button.skip";
        public const string puzzle_skip_label = "puzzle.skip.label";
        /// <summary>
        /// Main menu popup keys: insufficient badges, energy and cash texts, one ok button, a
        /// reachability toggle and a scene-locked popup. The ok button key has no field tying it to
        /// any one of these popups.
        /// </summary>
        public const string mainmenuscene_popupinsufficientbadges_text = "mainmenuscene.popupinsufficientbadges.text";
        public const string mainmenuscene_popup_buttonok = "mainmenuscene.popup.buttonok";
        public const string mainmenuscene_popupinsufficientenergy_text = "mainmenuscene.popupinsufficientenergy.text";
        public const string mainmenuscene_popupinsufficientcash_text = "mainmenuscene.popupinsufficientcash.text";
        /// <summary>
        /// This reachability toggle key lives under "mainmenuscene."; a second one with the same
        /// last two segments appears under "loadingmenu." below. The full strings differ, so the
        /// two are distinct keys.
        /// </summary>
        public const string mainmenuscene_popupreachability_toggle = "mainmenuscene.popupreachability.toggle";
        public const string mainmenuscene_popupscenelocked = "mainmenuscene.popupscenelocked";
        /// <summary>
        /// Keys for the bottom bar buttons, the scene-discovered title, the journal episode gate
        /// button and the global map episode text in the top status bar, all under
        /// "mainmenuscene.".
        /// </summary>
        public const string mainmenuscene_bottombar_shopbutton = "mainmenuscene.bottombar.shopbutton";
        public const string mainmenuscene_bottombar_collectionbutton = "mainmenuscene.bottombar.collectionbutton";
        public const string mainmenuscene_scenediscovered_title_text = "mainmenuscene.scenediscovered.title.text";
        public const string mainmenuscene_journal_buttonepisodegate = "mainmenuscene.journal.buttonepisodegate";
        public const string mainmenuscene_topstatusbar_globalmap_textepisode = "mainmenuscene.topstatusbar.globalmap.textepisode";
        /// <summary>
        /// Twelve fields, from the menu title through the offline FAQ entry, share the first three
        /// segments "mainmenuscene.settingsmenu.menu.". They are separate from the
        /// "mainmenuscene.settings." keys further down, which use a different second segment.
        /// </summary>
        public const string mainmenuscene_settingsmenu_menu_title = "mainmenuscene.settingsmenu.menu.title";
        public const string mainmenuscene_settingsmenu_menu_togglemusic = "mainmenuscene.settingsmenu.menu.togglemusic";
        public const string mainmenuscene_settingsmenu_menu_togglesfx = "mainmenuscene.settingsmenu.menu.togglesfx";
        public const string mainmenuscene_settingsmenu_menu_subtitleprofiledata = "mainmenuscene.settingsmenu.menu.subtitleprofiledata";
        public const string mainmenuscene_settingsmenu_menu_subtitlesound = "mainmenuscene.settingsmenu.menu.subtitlesound";
        public const string mainmenuscene_settingsmenu_menu_subtitleredeemyourcode = "mainmenuscene.settingsmenu.menu.subtitleredeemyourcode";
        public const string mainmenuscene_settingsmenu_menu_toggle3g = "mainmenuscene.settingsmenu.menu.toggle3g";
        /// <summary>
        /// The input field and button keys here carry "redemcode" exactly as written in both the
        /// field name and the value. Any code matching on the string has to use that same spelling.
        /// </summary>
        public const string mainmenuscene_settingsmenu_menu_inputfieldredemcode = "mainmenuscene.settingsmenu.menu.inputfieldredemcode";
        public const string mainmenuscene_settingsmenu_menu_buttonredemcode = "mainmenuscene.settingsmenu.menu.buttonredemcode";
        public const string mainmenuscene_settingsmenu_menu_buttonswitchlanguage = "mainmenuscene.settingsmenu.menu.buttonswitchlanguage";
        public const string mainmenuscene_settingsmenu_menu_buttonsupport = "mainmenuscene.settingsmenu.menu.buttonsupport";
        public const string mainmenuscene_settingsmenu_menu_faq_offline = "mainmenuscene.settingsmenu.menu.faq.offline";
        /// <summary>
        /// Seven journal task item keys, one per episode gate state label: next episode not
        /// released, early access, unlock, play now, preorder, next episode unlock and next episode
        /// available. Each state needs its own field, since no key here is formed from a state
        /// value.
        /// </summary>
        public const string mainmenuscene_journal_taskitem_episodegate_nextepisodenotreleased_labelinfo = "mainmenuscene.journal.taskitem.episodegate.nextepisodenotreleased.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_earlyaccess_labelinfo = "mainmenuscene.journal.taskitem.episodegate.earlyaccess.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_unlock_labelinfo = "mainmenuscene.journal.taskitem.episodegate.unlock.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_playnow_labelinfo = "mainmenuscene.journal.taskitem.episodegate.playnow.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_nextepisodepreorder_labelinfo = "mainmenuscene.journal.taskitem.episodegate.nextepisodepreorder.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_nextepisodeunlock_labelinfo = "mainmenuscene.journal.taskitem.episodegate.nextepisodeunlock.labelinfo";
        public const string mainmenuscene_journal_taskitem_episodegate_nextepisodeavailable_labelinfo = "mainmenuscene.journal.taskitem.episodegate.nextepisodeavailable.labelinfo";
        /// <summary>
        /// Two generic main menu buttons, cancel and try again. Other try again keys exist under
        /// the item shop and loading menu prefixes, each with its own string.
        /// </summary>
        public const string mainmenuscene_buttoncancel = "mainmenuscene.buttoncancel";
        public const string mainmenuscene_buttontryagain = "mainmenuscene.buttontryagain";
        /// <summary>
        /// Tutorial game loop keys. The "go" panel has a label and a tap-to-continue label. Step 1
        /// and step 3 each have a plain label plus an ".a" variant, but step 2 has only the plain
        /// label, so an ".a" key for step 2 does not exist among these constants.
        /// </summary>
        public const string mainmenuscene_tutorialgameloop_panelgo_label = "mainmenuscene.tutorialgameloop.panelgo.label";
        public const string mainmenuscene_tutorialgameloop_panelgo_labeltaptocontinue = "mainmenuscene.tutorialgameloop.panelgo.labeltaptocontinue";
        public const string mainmenuscene_tutorialgameloop_step1_label = "mainmenuscene.tutorialgameloop.step1.label";
        public const string mainmenuscene_tutorialgameloop_step1_label_a = "mainmenuscene.tutorialgameloop.step1.label.a";
        public const string mainmenuscene_tutorialgameloop_step2_label = "mainmenuscene.tutorialgameloop.step2.label";
        public const string mainmenuscene_tutorialgameloop_step3_label = "mainmenuscene.tutorialgameloop.step3.label";
        public const string mainmenuscene_tutorialgameloop_step3_label_a = "mainmenuscene.tutorialgameloop.step3.label.a";
        /// <summary>
        /// Item shop keys fall into four groups: out-of popup texts for energy and cash plus a skip
        /// text, shop panel resource names with an error message and try again button, a
        /// transaction failure message, and product labels. The "shopitem.productlabel." group
        /// holds most popular, best deal and gifted text.
        /// </summary>
        public const string itemshopscene_outofpopup_energy = "itemshopscene.outofpopup.energy";
        public const string itemshopscene_outofpopup_cash = "itemshopscene.outofpopup.cash";
        public const string itemshopscene_outofpopup_skiptext = "itemshopscene.outofpopup.skiptext";
        public const string itemshopscene_shoppanel_hints = "itemshopscene.shoppanel.hints";
        public const string itemshopscene_shoppanel_energy = "itemshopscene.shoppanel.energy";
        public const string itemshopscene_shoppanel_cash = "itemshopscene.shoppanel.cash";
        public const string itemshopscene_shoppanel_errormessage = "itemshopscene.shoppanel.errormessage";
        public const string itemshopscene_shoppanel_buttontryagain = "itemshopscene.shoppanel.buttontryagain";
        public const string itemshopscene_transactionfailedmessage_errormessage = "itemshopscene.transactionfailedmessage.errormessage";
        public const string itemshopscene_shopitem_productlabel_mostpopular = "itemshopscene.shopitem.productlabel.mostpopular";
        public const string itemshopscene_shopitem_productlabel_bestdeal = "itemshopscene.shopitem.productlabel.bestdeal";
        public const string itemshopscene_shopitem_productlabel_giftedtext = "itemshopscene.shopitem.productlabel.giftedtext";
        /// <summary>
        /// Shop popup keys, one per resource kind: hint token, super hint token, energy and cash.
        /// Badge is not among them here, although it appears in the player item popup keys below.
        /// </summary>
        public const string itemshopscene_shoppopup_hinttoken = "itemshopscene.shoppopup.hinttoken";
        public const string itemshopscene_shoppopup_superhinttoken = "itemshopscene.shoppopup.superhinttoken";
        public const string itemshopscene_shoppopup_energy = "itemshopscene.shoppopup.energy";
        public const string itemshopscene_shoppopup_cash = "itemshopscene.shoppopup.cash";
        /// <summary>
        /// The "add" message texts cover hint token, super hint token, energy and cash, and the
        /// "outof" message texts cover badge, energy and cash. The two lists differ, so not every
        /// resource has both an add and an out-of message.
        /// </summary>
        public const string playeritempopup_messagetext_add_hinttoken = "playeritempopup.messagetext.add.hinttoken";
        public const string playeritempopup_messagetext_add_superhinttoken = "playeritempopup.messagetext.add.superhinttoken";
        public const string playeritempopup_messagetext_add_energy = "playeritempopup.messagetext.add.energy";
        public const string playeritempopup_messagetext_add_cash = "playeritempopup.messagetext.add.cash";
        public const string playeritempopup_messagetext_outof_badge = "playeritempopup.messagetext.outof.badge";
        public const string playeritempopup_messagetext_outof_energy = "playeritempopup.messagetext.outof.energy";
        public const string playeritempopup_messagetext_outof_cash = "playeritempopup.messagetext.outof.cash";
        /// <summary>
        /// Header and message keys come in pairs for five kinds: energy, cash, badge, hint token
        /// and super hint token. In each pair only the segment after "outitem." differs, as in
        /// "playeritempopup.outitem.header.text.energy" against
        /// "playeritempopup.outitem.message.text.energy".
        /// </summary>
        public const string playeritempopup_outitem_header_text_energy = "playeritempopup.outitem.header.text.energy";
        public const string playeritempopup_outitem_message_text_energy = "playeritempopup.outitem.message.text.energy";
        public const string playeritempopup_outitem_header_text_cash = "playeritempopup.outitem.header.text.cash";
        public const string playeritempopup_outitem_message_text_cash = "playeritempopup.outitem.message.text.cash";
        public const string playeritempopup_outitem_header_text_badge = "playeritempopup.outitem.header.text.badge";
        public const string playeritempopup_outitem_message_text_badge = "playeritempopup.outitem.message.text.badge";
        public const string playeritempopup_outitem_header_text_hinttoken = "playeritempopup.outitem.header.text.hinttoken";
        public const string playeritempopup_outitem_message_text_hinttoken = "playeritempopup.outitem.message.text.hinttoken";
        public const string playeritempopup_outitem_header_text_superhinttoken = "playeritempopup.outitem.header.text.superhinttoken";
        public const string playeritempopup_outitem_message_text_superhinttoken = "playeritempopup.outitem.message.text.superhinttoken";
        /// <summary>
        /// A single amount text key for the add-item popup, followed by two shop item popup
        /// countdown keys, "freein" and "recharging".
        /// </summary>
        public const string playeritempopup_additem_amount_text = "playeritempopup.additem.amount.text";
        public const string shopitempopup_countdown_freein = "shopitempopup.countdown.freein";
        public const string shopitempopup_countdown_recharging = "shopitempopup.countdown.recharging";
        /// <summary>
        /// Episode gate preorder and unlock panels split their text into first and second line
        /// keys. The purchased preorder variant has only a first line key, so a second line for
        /// that state has no field here.
        /// </summary>
        public const string episodegatescene_panelpreorder_panelbottomtext_labelfirstline = "episodegatescene.panelpreorder.panelbottomtext.labelfirstline";
        public const string episodegatescene_panelpreorder_panelbottomtext_labelsecondline = "episodegatescene.panelpreorder.panelbottomtext.labelsecondline";
        public const string episodegatescene_panelpreorder_panelbottomtextpurchased_labelfirstline = "episodegatescene.panelpreorder.panelbottomtextpurchased.labelfirstline";
        public const string episodegatescene_panelunlock_paneltoptext_labelfirstline = "episodegatescene.panelunlock.paneltoptext.labelfirstline";
        public const string episodegatescene_panelunlock_paneltoptext_labelsecondline = "episodegatescene.panelunlock.paneltoptext.labelsecondline";
        public const string episodegatescene_panelunlock_panelbottomtext_labelfirstline = "episodegatescene.panelunlock.panelbottomtext.labelfirstline";
        public const string episodegatescene_panelunlock_panelbottomtext_labelsecondline = "episodegatescene.panelunlock.panelbottomtext.labelsecondline";
        /// <summary>
        /// Four time unit labels for the episode gate timer: seconds, minutes, hours and days. A
        /// parallel set under "globalmap.textepisodecelltimer." follows below with different
        /// strings, so the two timers can be given different text.
        /// </summary>
        public const string episodegatescene_timer_labelseconds = "episodegatescene.timer.labelseconds";
        public const string episodegatescene_timer_labelminutes = "episodegatescene.timer.labelminutes";
        public const string episodegatescene_timer_labelhours = "episodegatescene.timer.labelhours";
        public const string episodegatescene_timer_labeldays = "episodegatescene.timer.labeldays";
        /// <summary>
        /// Unlocked panel play button and episode label, and the preview button label. The three
        /// preorder bottom text keys for early access, unlocks-on and date add a fourth segment
        /// "label" ahead of the last part.
        /// </summary>
        public const string episodegatescene_panelunlocked_buttonplay_label = "episodegatescene.panelunlocked.buttonplay.label";
        public const string episodegatescene_panelunlocked_labelepisode = "episodegatescene.panelunlocked.labelepisode";
        public const string episodegatescene_panelpreview_buttonpreview_label = "episodegatescene.panelpreview.buttonpreview.label";
        public const string episodegatescene_panelpreorder_panelbottomtext_label_earlyaccess = "episodegatescene.panelpreorder.panelbottomtext.label.earlyaccess";
        public const string episodegatescene_panelpreorder_panelbottomtext_label_unlockson = "episodegatescene.panelpreorder.panelbottomtext.label.unlockson";
        public const string episodegatescene_panelpreorder_panelbottomtext_label_date = "episodegatescene.panelpreorder.panelbottomtext.label.date";
        /// <summary>
        /// Item shop popup titles for out-of-item and buy-item, and the buy button inside an item
        /// cell of the popup layout. The last key has five segments, the most in this item shop
        /// group.
        /// </summary>
        public const string itemshopscene_popup_labeltitle_outofitem = "itemshopscene.popup.labeltitle.outofitem";
        public const string itemshopscene_popup_labeltitle_buyitem = "itemshopscene.popup.labeltitle.buyitem";
        public const string itemshopscene_popup_layoutitems_panelitemcell_buttonbuy = "itemshopscene.popup.layoutitems.panelitemcell.buttonbuy";
        /// <summary>
        /// Single key for the fingerprint-discovered animation in the take-fingerprints puzzle
        /// scene.
        /// </summary>
        public const string takefingerprintspuzzlescene_fingerprintdiscoveredanimation_fingerprintdiscovered = "takefingerprintspuzzlescene.fingerprintdiscoveredanimation.fingerprintdiscovered";
        /// <summary>
        /// Scene info keys cover the high score label, collection title and progress score label,
        /// the investigate button, and the max-mastery and mastery-locked labels.
        /// </summary>
        public const string sceneinfo_panelhighscore_labelhighscore = "sceneinfo.panelhighscore.labelhighscore";
        public const string sceneinfo_panelitems_labelcollectiontitle = "sceneinfo.panelitems.labelcollectiontitle";
        public const string sceneinfo_panelprogress_progressscore_labelprogressscore = "sceneinfo.panelprogress.progressscore.labelprogressscore";
        public const string sceneinfo_buttoninvestigate = "sceneinfo.buttoninvestigate";
        public const string sceneinfo_labelmaxmastery = "sceneinfo.labelmaxmastery";
        public const string sceneinfo_labelmasterylocked = "sceneinfo.labelmasterylocked";
        /// <summary>
        /// Global map keys: a season text and episode cell texts for locked, completed, mastered,
        /// available-in, title and unlock button. Three button state keys cover not released, early
        /// access and play now.
        /// </summary>
        public const string globalmap_textseason = "globalmap.textseason";
        public const string globalmap_textepisodecelllocked = "globalmap.textepisodecelllocked";
        public const string globalmap_textepisodecellcompleted = "globalmap.textepisodecellcompleted";
        public const string globalmap_textepisodecellmastered = "globalmap.textepisodecellmastered";
        public const string globalmap_textepisodecellavailablein = "globalmap.textepisodecellavailablein";
        public const string globalmap_textepisodecelltitle = "globalmap.textepisodecelltitle";
        public const string globalmap_textepisodecellunlockbutton = "globalmap.textepisodecellunlockbutton";
        public const string globalmap_textepisodecell_button_notreleased = "globalmap.textepisodecell.button.notreleased";
        public const string globalmap_textepisodecell_button_earlyaccess = "globalmap.textepisodecell.button.earlyaccess";
        public const string globalmap_textepisodecell_button_playnow = "globalmap.textepisodecell.button.playnow";
        /// <summary>
        /// Time unit labels for the global map episode cell timer, matching the four units used by
        /// the episode gate timer above but as separate keys.
        /// </summary>
        public const string globalmap_textepisodecelltimer_labelseconds = "globalmap.textepisodecelltimer.labelseconds";
        public const string globalmap_textepisodecelltimer_labelminutes = "globalmap.textepisodecelltimer.labelminutes";
        public const string globalmap_textepisodecelltimer_labelhours = "globalmap.textepisodecelltimer.labelhours";
        public const string globalmap_textepisodecelltimer_labeldays = "globalmap.textepisodecelltimer.labeldays";
        /// <summary>
        /// Pause view label and continue and quit buttons, alongside the similar "hoscene.paused."
        /// keys near the top. These are followed by the end-of-content popup label and the
        /// close-episode finish-task button.
        /// </summary>
        public const string pauseview_label = "pauseview.label";
        public const string pauseview_button_continue = "pauseview.button.continue";
        public const string pauseview_button_quit = "pauseview.button.quit";
        public const string endofcontent_popup_label = "endofcontent.popup.label";
        public const string closeepisodescene_popupfinishtask_buttonfinish = "closeepisodescene.popupfinishtask.buttonfinish";
        /// <summary>
        /// Each task kind here has a key ending in ".button". The timer clue task also has
        /// ".button.incomplete" and ".button.complete" variants, so code choosing a label by
        /// completion state picks among three fields rather than appending to one.
        /// </summary>
        public const string findclueinscenetask_button = "findclueinscenetask.button";
        public const string findclueinscenewithvarianttask_button = "findclueinscenewithvarianttask.button";
        public const string findcluewithspecialcamerainscenetask_button = "findcluewithspecialcamerainscenetask.button";
        public const string examinecluetask_button = "examinecluetask.button";
        public const string talktocharactertask_button = "talktocharactertask.button";
        public const string timercluetask_button = "timercluetask.button";
        public const string timercluetask_button_incomplete = "timercluetask.button.incomplete";
        public const string timercluetask_button_complete = "timercluetask.button.complete";
        /// <summary>
        /// Timer gate task button keys. The first segment of the incomplete key is "timegatetask",
        /// unlike its neighbours which start with "timergatetask"; the field name and value agree
        /// with each other, so anyone matching the string must use it as written.
        /// </summary>
        public const string timergatetask_button = "timergatetask.button";
        public const string timegatetask_button_incomplete = "timegatetask.button.incomplete";
        public const string timergatetask_button_complete = "timergatetask.button.complete";
        /// <summary>
        /// Puzzle task button keys, one per puzzle kind: assemble, lockpick, rotate, swipe, timing,
        /// fingerprints, rotating tiles and take fingerprints. Close episode and
        /// gather-your-thoughts task buttons sit among them.
        /// </summary>
        public const string assemblepuzzletask_button = "assemblepuzzletask.button";
        public const string lockpickpuzzletask_button = "lockpickpuzzletask.button";
        public const string rotatepuzzletask_button = "rotatepuzzletask.button";
        public const string swipepuzzletask_button = "swipepuzzletask.button";
        public const string timingpuzzletask_button = "timingpuzzletask.button";
        public const string fingerprintspuzzletask_button = "fingerprintspuzzletask.button";
        public const string rotatingtilespuzzletask_button = "rotatingtilespuzzletask.button";
        public const string closeepisodetask_button = "closeepisodetask.button";
        public const string gatheryourthoughtstask_button = "gatheryourthoughtstask.button";
        public const string takefingerprintspuzzletask_button = "takefingerprintspuzzletask.button";
        /// <summary>
        /// The only key in this run with a single segment and no dot. Its value equals its field
        /// name, "fingerprintspuzzletask", and it is distinct from "fingerprintspuzzletask.button"
        /// above.
        /// </summary>
        public const string fingerprintspuzzletask = "fingerprintspuzzletask";
        /// <summary>
        /// Two tasks each get a ".name" and a ".button" key. Single-segment keys
        /// "gotolatestepisode" and "showepisodegate" appear further down with different strings, so
        /// they are not interchangeable with these.
        /// </summary>
        public const string gotolatestepisodetask_name = "gotolatestepisodetask.name";
        public const string gotolatestepisodetask_button = "gotolatestepisodetask.button";
        public const string showepisodegatetask_name = "showepisodegatetask.name";
        public const string showepisodegatetask_button = "showepisodegatetask.button";
        /// <summary>
        /// Free gift scene description and take-reward button, then two choice type keys ending in
        /// ".a" and ".b" for the two sides of one choice.
        /// </summary>
        public const string freegiftscene_textdescription = "freegiftscene.textdescription";
        public const string freegiftscene_buttontakereward = "freegiftscene.buttontakereward";
        public const string choicetype_diplomaticvsforceful_a = "choicetype.diplomaticvsforceful.a";
        public const string choicetype_diplomaticvsforceful_b = "choicetype.diplomaticvsforceful.b";
        /// <summary>
        /// Eight reward kinds each have two keys: a plain one and one ending ".value". For example,
        /// rewardtype_cash is "rewardtype.cash" and rewardtype_cash_value is
        /// "rewardtype.cash.value". A new reward kind needs both fields to keep that pairing.
        /// </summary>
        public const string rewardtype_cash = "rewardtype.cash";
        public const string rewardtype_energy = "rewardtype.energy";
        public const string rewardtype_energyrefill = "rewardtype.energyrefill";
        public const string rewardtype_badge = "rewardtype.badge";
        public const string rewardtype_hinttoken = "rewardtype.hinttoken";
        public const string rewardtype_superhinttoken = "rewardtype.superhinttoken";
        public const string rewardtype_filepart = "rewardtype.filepart";
        public const string rewardtype_puzzlepiece = "rewardtype.puzzlepiece";
        /// <summary>
        /// The ".value" keys list the same eight kinds in the same order as the plain keys above:
        /// cash, energy, energy refill, badge, hint token, super hint token, file part and puzzle
        /// piece.
        /// </summary>
        public const string rewardtype_cash_value = "rewardtype.cash.value";
        public const string rewardtype_energy_value = "rewardtype.energy.value";
        public const string rewardtype_energyrefill_value = "rewardtype.energyrefill.value";
        public const string rewardtype_badge_value = "rewardtype.badge.value";
        public const string rewardtype_hinttoken_value = "rewardtype.hinttoken.value";
        public const string rewardtype_superhinttoken_value = "rewardtype.superhinttoken.value";
        public const string rewardtype_filepart_value = "rewardtype.filepart.value";
        public const string rewardtype_puzzlepiece_value = "rewardtype.puzzlepiece.value";
        /// <summary>
        /// Shared puzzle labels for tap-to-play, the energy rewards panel and the complete button.
        /// They use only the "puzzle." prefix, not a per-puzzle one.
        /// </summary>
        public const string puzzle_taptoplay_label = "puzzle.taptoplay.label";
        public const string puzzle_energyrewardspanel_label = "puzzle.energyrewardspanel.label";
        public const string puzzle_completebutton_label = "puzzle.completebutton.label";
        /// <summary>
        /// Puzzle tutorial text keys are numbered from 0. Compare puzzle has 0 to 2, take
        /// fingerprints and pick lock have 0 and 1, and the others have only 0. A key for the next
        /// number has no field, so adding a tutorial step means adding a constant.
        /// </summary>
        public const string assemblepuzzle_texttutorial0 = "assemblepuzzle.texttutorial0";
        public const string swipepuzzle_texttutorial0 = "swipepuzzle.texttutorial0";
        public const string takefingerprintspuzzle_texttutorial0 = "takefingerprintspuzzle.texttutorial0";
        public const string takefingerprintspuzzle_texttutorial1 = "takefingerprintspuzzle.texttutorial1";
        public const string picklockpuzzle_texttutorial0 = "picklockpuzzle.texttutorial0";
        public const string picklockpuzzle_texttutorial1 = "picklockpuzzle.texttutorial1";
        public const string tilespuzzle_texttutorial0 = "tilespuzzle.texttutorial0";
        public const string tilespathpuzzle_texttutorial0 = "tilespathpuzzle.texttutorial0";
        public const string timingpuzzle_texttutorial0 = "timingpuzzle.texttutorial0";
        public const string comparepuzzle_texttutorial0 = "comparepuzzle.texttutorial0";
        public const string comparepuzzle_texttutorial1 = "comparepuzzle.texttutorial1";
        public const string comparepuzzle_texttutorial2 = "comparepuzzle.texttutorial2";
        /// <summary>
        /// Six loading tip keys numbered 0 through 5, then a download label. Picking a tip by index
        /// means mapping the number to one of these fields or forming the string, and an index of 6
        /// or more has no matching key here.
        /// </summary>
        public const string loadingmenu_panelfullload_panelinfo_labeltip0 = "loadingmenu.panelfullload.panelinfo.labeltip0";
        public const string loadingmenu_panelfullload_panelinfo_labeltip1 = "loadingmenu.panelfullload.panelinfo.labeltip1";
        public const string loadingmenu_panelfullload_panelinfo_labeltip2 = "loadingmenu.panelfullload.panelinfo.labeltip2";
        public const string loadingmenu_panelfullload_panelinfo_labeltip3 = "loadingmenu.panelfullload.panelinfo.labeltip3";
        public const string loadingmenu_panelfullload_panelinfo_labeltip4 = "loadingmenu.panelfullload.panelinfo.labeltip4";
        public const string loadingmenu_panelfullload_panelinfo_labeltip5 = "loadingmenu.panelfullload.panelinfo.labeltip5";
        public const string loadingmenu_downloadlabel = "loadingmenu.downloadlabel";
        /// <summary>
        /// Single-segment keys with no dots: three unlock challenge texts, challenge completed, go
        /// to latest episode and show episode gate. They are followed by a key for an episode label
        /// that carries a number.
        /// </summary>
        public const string unlockchallengefinishepisode = "unlockchallengefinishepisode";
        public const string unlockchallengefinishfirstchallenge = "unlockchallengefinishfirstchallenge";
        public const string unlockchallengefinishsecondchallenge = "unlockchallengefinishsecondchallenge";
        public const string challengecompleted = "challengecompleted";
        public const string gotolatestepisode = "gotolatestepisode";
        public const string showepisodegate = "showepisodegate";
        public const string episode_with_number_label = "episode.with.number.label";
        /// <summary>
        /// Main menu settings keys for achievements, leaderboard and social login. Social login has
        /// separate sign-in and sign-out keys, so showing one or the other is a choice between two
        /// fields.
        /// </summary>
        public const string mainmenuscene_settings_achievementsbutton = "mainmenuscene.settings.achievementsbutton";
        public const string mainmenuscene_settings_leaderboardbutton = "mainmenuscene.settings.leaderboardbutton";
        public const string mainmenuscene_settings_socialloginbutton_signin = "mainmenuscene.settings.socialloginbutton.signin";
        public const string mainmenuscene_settings_socialloginbutton_signout = "mainmenuscene.settings.socialloginbutton.signout";
        /// <summary>
        /// Two single-segment keys, "taskcompleted" and "taskcompletedtitle"; the title variant
        /// appends a word to the same segment rather than adding a dot.
        /// </summary>
        public const string taskcompleted = "taskcompleted";
        public const string taskcompletedtitle = "taskcompletedtitle";
        /// <summary>
        /// Six comeback notification title and body pairs, numbered 1 to 6, unlike the tutorial and
        /// tip series above that start at 0. Each number has both a title and a body field.
        /// </summary>
        public const string notification_comebackplease_title_1 = "notification.comebackplease.title.1";
        public const string notification_comebackplease_body_1 = "notification.comebackplease.body.1";
        public const string notification_comebackplease_title_2 = "notification.comebackplease.title.2";
        public const string notification_comebackplease_body_2 = "notification.comebackplease.body.2";
        public const string notification_comebackplease_title_3 = "notification.comebackplease.title.3";
        public const string notification_comebackplease_body_3 = "notification.comebackplease.body.3";
        public const string notification_comebackplease_title_4 = "notification.comebackplease.title.4";
        public const string notification_comebackplease_body_4 = "notification.comebackplease.body.4";
        public const string notification_comebackplease_title_5 = "notification.comebackplease.title.5";
        public const string notification_comebackplease_body_5 = "notification.comebackplease.body.5";
        public const string notification_comebackplease_title_6 = "notification.comebackplease.title.6";
        public const string notification_comebackplease_body_6 = "notification.comebackplease.body.6";
        /// <summary>
        /// Title and body pairs for the energy full, timer task done, next episode and daily reward
        /// notifications. Five daily reward player item keys follow, for cash, energy, hint token,
        /// super hint token and special.
        /// </summary>
        public const string notification_energyfull_title = "notification.energyfull.title";
        public const string notification_energyfull_body = "notification.energyfull.body";
        public const string notification_timertaskdone_title = "notification.timertaskdone.title";
        public const string notification_timertaskdone_body = "notification.timertaskdone.body";
        public const string notification_nextepisode_title = "notification.nextepisode.title";
        public const string notification_nextepisode_body = "notification.nextepisode.body";
        public const string notification_dailyreward_title = "notification.dailyreward.title";
        public const string notification_dailyreward_body = "notification.dailyreward.body";
        public const string notification_dailyreward_playeritem_cash = "notification.dailyreward.playeritem.cash";
        public const string notification_dailyreward_playeritem_energy = "notification.dailyreward.playeritem.energy";
        public const string notification_dailyreward_playeritem_hinttoken = "notification.dailyreward.playeritem.hinttoken";
        public const string notification_dailyreward_playeritem_superhinttoken = "notification.dailyreward.playeritem.superhinttoken";
        public const string notification_dailyreward_playeritem_special = "notification.dailyreward.playeritem.special";
        /// <summary>
        /// End round keys for stage 1 and stage 2. Stage 2 has six score labels: final, base,
        /// accuracy, time, new high score and total. Two grind keys follow, for successful and
        /// necessary.
        /// </summary>
        public const string endroundscene_stage1_scenecompletedlabel = "endroundscene.stage1.scenecompletedlabel";
        public const string endroundscene_stage2_finalscorelabel = "endroundscene.stage2.finalscorelabel";
        public const string endroundscene_stage2_basescorelabel = "endroundscene.stage2.basescorelabel";
        public const string endroundscene_stage2_accuracyscorelabel = "endroundscene.stage2.accuracyscorelabel";
        public const string endroundscene_stage2_timescorelabel = "endroundscene.stage2.timescorelabel";
        public const string endroundscene_stage2_newhighscorelabel = "endroundscene.stage2.newhighscorelabel";
        public const string endroundscene_stage2_totalscorelabel = "endroundscene.stage2.totalscorelabel";
        public const string endroundscene_grind_successful = "endroundscene.grind.successful";
        public const string endroundscene_grind_necessary = "endroundscene.grind.necessary";
        /// <summary>
        /// These values keep an underscore inside a segment, as in
        /// "endroundscene.stars_grind.successful". Turning every underscore of the field name into
        /// a dot would instead give "endroundscene.stars.grind.successful", a different key, so
        /// these keys break the usual naming rule.
        /// </summary>
        public const string endroundscene_stars_grind_successful = "endroundscene.stars_grind.successful";
        public const string endroundscene_stars_grind_necessary = "endroundscene.stars_grind.necessary";
        public const string endroundscene_piece_grind_necessary = "endroundscene.piece_grind.necessary";
        /// <summary>
        /// Task completed scene keys for the rewards title and the complete label, plus the
        /// gather-your-thoughts scene complete button.
        /// </summary>
        public const string taskcompletedscene_panelrewards_labelrewardstitle = "taskcompletedscene.panelrewards.labelrewardstitle";
        public const string taskcompletedscene_paneltask_labelcomplete = "taskcompletedscene.paneltask.labelcomplete";
        public const string gatheryourthoughtscene_completebutton_label = "gatheryourthoughtscene.completebutton.label";
        /// <summary>
        /// Fifteen language name keys. The middle segment is a two-letter language code, except the
        /// two Chinese entries, which write code and region together in lower case as "zhcn" and
        /// "zhtw".
        /// </summary>
        public const string language_en_name = "language.en.name";
        public const string language_de_name = "language.de.name";
        public const string language_fr_name = "language.fr.name";
        public const string language_it_name = "language.it.name";
        public const string language_es_name = "language.es.name";
        public const string language_pt_name = "language.pt.name";
        public const string language_tr_name = "language.tr.name";
        public const string language_nl_name = "language.nl.name";
        public const string language_pl_name = "language.pl.name";
        public const string language_no_name = "language.no.name";
        public const string language_sv_name = "language.sv.name";
        public const string language_da_name = "language.da.name";
        public const string language_zhcn_name = "language.zhcn.name";
        public const string language_zhtw_name = "language.zhtw.name";
        public const string language_ru_name = "language.ru.name";
        /// <summary>
        /// Forced update screen and cheater warning keys, each as a title, body and button triple.
        /// </summary>
        public const string forcedupdatescreen_title = "forcedupdatescreen.title";
        public const string forcedupdatescreen_body = "forcedupdatescreen.body";
        public const string forcedupdatescreen_button = "forcedupdatescreen.button";
        public const string cheater_warning_title = "cheater.warning.title";
        public const string cheater_warning_body = "cheater.warning.body";
        public const string cheater_warning_button = "cheater.warning.button";
        /// <summary>
        /// Platform-split popup keys: Android and iOS each get their own title and text, so a
        /// caller picks the pair for the platform it runs on.
        /// </summary>
        public const string iap_warning_popup_title_android = "iap.warning.popup.title.android";
        public const string iap_warning_popup_text_android = "iap.warning.popup.text.android";
        public const string iap_warning_popup_title_ios = "iap.warning.popup.title.ios";
        public const string iap_warning_popup_text_ios = "iap.warning.popup.text.ios";
        /// <summary>
        /// Quit dialog keys for title, body, cancel and ok.
        /// </summary>
        public const string quitdialog_title = "quitdialog.title";
        public const string quitdialog_body = "quitdialog.body";
        public const string quitdialog_cancel = "quitdialog.cancel";
        public const string quitdialog_ok = "quitdialog.ok";
        /// <summary>
        /// The enable-notifications popup has a plain body key and four numbered bodies, 1 to 4. It
        /// also has accept, decline and a separate "lastdecline" key.
        /// </summary>
        public const string notificationspopup_enablenotifications_title = "notificationspopup.enablenotifications.title";
        public const string notificationspopup_enablenotifications_body1 = "notificationspopup.enablenotifications.body1";
        public const string notificationspopup_enablenotifications_body2 = "notificationspopup.enablenotifications.body2";
        public const string notificationspopup_enablenotifications_body3 = "notificationspopup.enablenotifications.body3";
        public const string notificationspopup_enablenotifications_body4 = "notificationspopup.enablenotifications.body4";
        public const string notificationspopup_enablenotifications_body = "notificationspopup.enablenotifications.body";
        public const string notificationspopup_enablenotifications_accept = "notificationspopup.enablenotifications.accept";
        public const string notificationspopup_enablenotifications_decline = "notificationspopup.enablenotifications.decline";
        public const string notificationspopup_enablenotifications_lastdecline = "notificationspopup.enablenotifications.lastdecline";
        /// <summary>
        /// Rating filter keys. The popup part has title, positive and negative. The rate part has
        /// body, title, three buttons (rate, remind, decline), a feedback title and an Android-only
        /// body variant.
        /// </summary>
        public const string ratingfilter_ratingfilterpopup_title = "ratingfilter.ratingfilterpopup.title";
        public const string ratingfilter_ratingfilterpopup_positive = "ratingfilter.ratingfilterpopup.positive";
        public const string ratingfilter_ratingfilterpopup_negative = "ratingfilter.ratingfilterpopup.negative";
        public const string ratingfilter_ratingfilterrate_body = "ratingfilter.ratingfilterrate.body";
        public const string ratingfilter_ratingfilterrate_title = "ratingfilter.ratingfilterrate.title";
        public const string ratingfilter_ratingfilterrate_buttonrate = "ratingfilter.ratingfilterrate.buttonrate";
        public const string ratingfilter_ratingfilterrate_buttonremind = "ratingfilter.ratingfilterrate.buttonremind";
        public const string ratingfilter_ratingfilterrate_buttondecline = "ratingfilter.ratingfilterrate.buttondecline";
        public const string ratingfilter_ratingfilterrate_feedbacktitle = "ratingfilter.ratingfilterrate.feedbacktitle";
        public const string ratingfilter_ratingfilterrate_body_android = "ratingfilter.ratingfilterrate.body.android";
        /// <summary>
        /// Error dialog keys: a general title and body, a disk body with no separate title, and a
        /// quit button.
        /// </summary>
        public const string error_general_title = "error.general.title";
        public const string error_general_body = "error.general.body";
        public const string error_disk_body = "error.disk.body";
        public const string error_button_quit = "error.button.quit";
        /// <summary>
        /// Admin tool keys for setting the current episode id and cash, adding cash, energy and
        /// badges, and a title. Two more admin tool keys appear further down after the daily reward
        /// keys, so the group is defined by its prefix, not by position.
        /// </summary>
        public const string mainmenu_admintool_setcurrentepisodeid = "mainmenu.admintool.setcurrentepisodeid";
        public const string mainmenu_admintool_setcash = "mainmenu.admintool.setcash";
        public const string mainmenu_admintool_addcash = "mainmenu.admintool.addcash";
        public const string mainmenu_admintool_addenergy = "mainmenu.admintool.addenergy";
        public const string mainmenu_admintool_addbadges = "mainmenu.admintool.addbadges";
        public const string mainmenu_admintool_title = "mainmenu.admintool.title";
        /// <summary>
        /// Daily reward title, claim button, day label and energy upgrade title and body. The shop
        /// item popup energy upgrade keys that follow cover body, worth and forever.
        /// </summary>
        public const string dailyreward_title = "dailyreward.title";
        public const string dailyreward_buttonclaim = "dailyreward.buttonclaim";
        public const string dailyreward_day = "dailyreward.day";
        public const string dailyreward_energyupgrade_title = "dailyreward.energyupgrade.title";
        public const string dailyreward_energyupgrade_body = "dailyreward.energyupgrade.body";
        public const string shopitempopup_energyupgrade_body = "shopitempopup.energyupgrade.body";
        public const string shopitempopup_energyupgrade_worth = "shopitempopup.energyupgrade.worth";
        public const string shopitempopup_energyupgrade_forever = "shopitempopup.energyupgrade.forever";
        /// <summary>
        /// Later admin tool keys for the daily reward delta and max energy, then three more energy
        /// upgrade keys for daily reward, claimed and bought.
        /// </summary>
        public const string mainmenu_admintool_setdailyrewarddelta = "mainmenu.admintool.setdailyrewarddelta";
        public const string mainmenu_admintool_setmaxenergy = "mainmenu.admintool.setmaxenergy";
        public const string shopitempopup_energyupgrade_dailyreward = "shopitempopup.energyupgrade.dailyreward";
        public const string shopitempopup_energyupgrade_claimed = "shopitempopup.energyupgrade.claimed";
        public const string shopitempopup_energyupgrade_bought = "shopitempopup.energyupgrade.bought";
        /// <summary>
        /// Like the stars grind keys, these keep underscores inside one segment: "grind_replay" and
        /// "go_to_next_task". The dotted value therefore has fewer segments than the field name has
        /// underscores.
        /// </summary>
        public const string endroundscene_grind_replay_scenecompletedlabel = "endroundscene.grind_replay.scenecompletedlabel";
        public const string endroundscene_go_to_next_task_scenecompletedlabel = "endroundscene.go_to_next_task.scenecompletedlabel";
        /// <summary>
        /// Next and previous button keys for the global map season text, extending
        /// "globalmap.textseason" with two more segments.
        /// </summary>
        public const string globalmap_textseason_next_button = "globalmap.textseason.next.button";
        public const string globalmap_textseason_previous_button = "globalmap.textseason.previous.button";
        /// <summary>
        /// Loading menu reachability popup keys (title, toggle, message, try again), connection
        /// lost title and message, and a standalone try again button. The two try again keys here
        /// differ in their middle segments.
        /// </summary>
        public const string loadingmenu_popupreachability_title = "loadingmenu.popupreachability.title";
        public const string loadingmenu_popupreachability_toggle = "loadingmenu.popupreachability.toggle";
        public const string loadingmenu_popupreachability_message = "loadingmenu.popupreachability.message";
        public const string loadingmenu_popupreachability_buttontryagain = "loadingmenu.popupreachability.buttontryagain";
        public const string loadingmenu_popupconnectionlost_title = "loadingmenu.popupconnectionlost.title";
        public const string loadingmenu_popupconnectionlost_message = "loadingmenu.popupconnectionlost.message";
        public const string loadingmenu_buttontryagain = "loadingmenu.buttontryagain";
        /// <summary>
        /// Bonus mission keys for the episode gate and journal. The puzzle mission has find piece
        /// and play puzzle keys, and the trade mission has a plain key, a stars-not-enough key and
        /// two button keys.
        /// </summary>
        public const string bonusmission_episodegate_missionunlock = "bonusmission.episodegate.missionunlock";
        public const string bonusmission_episodegate_showbutton = "bonusmission.episodegate.showbutton";
        public const string bonusmission_journal_puzzlemission_findpiece = "bonusmission.journal.puzzlemission.findpiece";
        public const string bonusmission_journal_puzzlemission_playpuzzle = "bonusmission.journal.puzzlemission.playpuzzle";
        public const string bonusmission_journal_trademission = "bonusmission.journal.trademission";
        public const string bonusmission_journal_trademission_starsnotenough = "bonusmission.journal.trademission.starsnotenough";
        public const string bonusmission_journal_trademission_button = "bonusmission.journal.trademission.button";
        /// <summary>
        /// The value ends in "button_now" with an underscore, so it is one final segment rather
        /// than ".button.now". The find piece button that follows uses dots throughout.
        /// </summary>
        public const string bonusmission_journal_trademission_button_now = "bonusmission.journal.trademission.button_now";
        public const string bonusmission_journal_puzzlemission_findpiece_button = "bonusmission.journal.puzzlemission.findpiece.button";
        /// <summary>
        /// New item announcement popup title and body, then a loading screen message.
        /// </summary>
        public const string announcementpopup_newitem_title = "announcementpopup.newitem.title";
        public const string announcementpopup_newitem_body = "announcementpopup.newitem.body";
        public const string loadingscreen_message = "loadingscreen.message";
        /// <summary>
        /// No-connection popup keys under two prefixes: the loading menu has a title and message,
        /// while the starter pack has only a message.
        /// </summary>
        public const string loadingmenu_popupnoconnection_title = "loadingmenu.popupnoconnection.title";
        public const string loadingmenu_popupnoconnection_message = "loadingmenu.popupnoconnection.message";
        public const string starterpack_popupnoconnection_message = "starterpack.popupnoconnection.message";
        /// <summary>
        /// Starter pack keys: a main popup title, a nag popup with title, body and later and open
        /// buttons, and store title and description. The main popup also has total, button and
        /// discount stamp keys.
        /// </summary>
        public const string starterpack_popupmain_title = "starterpack.popupmain.title";
        public const string starterpack_popupnag_title = "starterpack.popupnag.title";
        public const string starterpack_popupnag_body = "starterpack.popupnag.body";
        public const string starterpack_popupnag_laterbutton = "starterpack.popupnag.laterbutton";
        public const string starterpack_popupnag_openbutton = "starterpack.popupnag.openbutton";
        public const string starterpack_store_title = "starterpack.store.title";
        public const string starterpack_store_description = "starterpack.store.description";
        public const string starterpack_popupmain_total = "starterpack.popupmain.total";
        public const string starterpack_popupmain_button = "starterpack.popupmain.button";
        public const string starterpack_popupmain_discountstamp = "starterpack.popupmain.discountstamp";
        /// <summary>
        /// Game finale keys for the journal message, episode gate message keys ending ".tile" and
        /// ".message", and a thank-you message title, body and button.
        /// </summary>
        public const string gamefinale_journal_message = "gamefinale.journal.message";
        public const string gamefinale_episodegate_message_tile = "gamefinale.episodegate.message.tile";
        public const string gamefinale_episodegate_message_message = "gamefinale.episodegate.message.message";
        public const string gamefinale_thankyou_message_title = "gamefinale.thankyou.message.title";
        public const string gamefinale_thankyou_message_body = "gamefinale.thankyou.message.body";
        public const string gamefinale_thankyou_message_button = "gamefinale.thankyou.message.button";
        /// <summary>
        /// Two crosslinking keys whose last segments are "jsa" and "ppi".
        /// </summary>
        public const string crosslinking_jsa = "crosslinking.jsa";
        public const string crosslinking_ppi = "crosslinking.ppi";
        /// <summary>
        /// Reset player popup title and body, then a reset player task with ".name" and ".button"
        /// keys in the same shape as the other named tasks above.
        /// </summary>
        public const string gamefinale_resetplayer_popup_title = "gamefinale.resetplayer.popup.title";
        public const string gamefinale_resetplayer_popup_body = "gamefinale.resetplayer.popup.body";
        public const string resetplayertask_name = "resetplayertask.name";
        public const string resetplayertask_button = "resetplayertask.button";
        /// <summary>
        /// Android storage error keys: title, body and reset and quit buttons, then a reset
        /// confirmation step with its own title and confirm and no buttons.
        /// </summary>
        public const string android_generalstorageerror_title = "android.generalstorageerror.title";
        public const string android_generalstorageerror_body = "android.generalstorageerror.body";
        public const string android_generalstorageerror_button_reset = "android.generalstorageerror.button.reset";
        public const string android_generalstorageerror_button_quit = "android.generalstorageerror.button.quit";
        public const string android_generalstorageerror_reset_title = "android.generalstorageerror.reset.title";
        public const string android_generalstorageerror_reset_confirm = "android.generalstorageerror.reset.confirm";
        public const string android_generalstorageerror_reset_no = "android.generalstorageerror.reset.no";
    }   
}

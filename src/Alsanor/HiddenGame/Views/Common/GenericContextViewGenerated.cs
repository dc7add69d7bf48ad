/*
 * Supplies the table GenericContextView uses to turn a context type name stored as a string into a
 * Type that can then be created by reflection.
 */
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Setup.Puzzle;

namespace Alsanor.HiddenGame.Views.Common
{
    public class GenericContextViewGenerated : ContextView
    {
        /// <summary>
        /// Keys are Type.FullName, namespace included, so the serialized name in GenericContextView
        /// must match exactly or the indexer throws KeyNotFoundException. Each listed type is
        /// created with Activator.CreateInstance(type, view, autoStartup), so it needs a
        /// constructor taking those two arguments or a MissingMethodException follows; the result
        /// is cast with as to HiddenBaseContext, so a type not derived from it yields null before
        /// Start is called. Example: a view holding the full name of TimingPuzzleSceneContext gets
        /// a new TimingPuzzleSceneContext. A context type left out of this table cannot be chosen
        /// by any view.
        /// </summary>
        protected Dictionary<String, Type> _contextTypes = new Dictionary<string, Type>()
        {
            { typeof(CutsceneContext).FullName, typeof(CutsceneContext) },
            { typeof(DailyRewardsPopupSceneContext).FullName, typeof(DailyRewardsPopupSceneContext) },
            { typeof(DialogueSceneContext).FullName, typeof(DialogueSceneContext) },
            { typeof(DownloadProgressSceneContext).FullName, typeof(DownloadProgressSceneContext) },
            { typeof(EndSceneContext).FullName, typeof(EndSceneContext) },
            { typeof(EpisodeGateSceneContext).FullName, typeof(EpisodeGateSceneContext) },
            { typeof(FreeGiftSceneContext).FullName, typeof(FreeGiftSceneContext) },
            { typeof(GatherYourThoughtsSceneContext).FullName, typeof(GatherYourThoughtsSceneContext) },
            { typeof(GlobalMapContext).FullName, typeof(GlobalMapContext) },
            { typeof(HOSceneContext).FullName, typeof(HOSceneContext) },
            { typeof(HiddenRootContext).FullName, typeof(HiddenRootContext) },
            { typeof(ItemShopContext).FullName, typeof(ItemShopContext) },
            { typeof(MainMenuContext).FullName, typeof(MainMenuContext) },
            { typeof(PlayerItemPopupSceneContext).FullName, typeof(PlayerItemPopupSceneContext) },
            { typeof(AssemblePuzzleContext).FullName, typeof(AssemblePuzzleContext) },
            { typeof(BasePuzzleSceneContext).FullName, typeof(BasePuzzleSceneContext) },
            { typeof(FingerprintsPuzzleSceneContext).FullName, typeof(FingerprintsPuzzleSceneContext) },
            { typeof(LockPickPuzzleSceneContext).FullName, typeof(LockPickPuzzleSceneContext) },
            { typeof(RotatingTilesPuzzleSceneContext).FullName, typeof(RotatingTilesPuzzleSceneContext) },
            { typeof(SwipePuzzleSceneContext).FullName, typeof(SwipePuzzleSceneContext) },
            { typeof(TakeFingerprintsPuzzleSceneContext).FullName, typeof(TakeFingerprintsPuzzleSceneContext) },
            { typeof(TimingPuzzleSceneContext).FullName, typeof(TimingPuzzleSceneContext) },
            { typeof(RatingFilterSceneContext).FullName, typeof(RatingFilterSceneContext) },
            { typeof(StartSceneContext).FullName, typeof(StartSceneContext) },
            { typeof(StarterPackContext).FullName, typeof(StarterPackContext) },
            { typeof(ThankyouSceneContext).FullName, typeof(ThankyouSceneContext) },
        };    }
}

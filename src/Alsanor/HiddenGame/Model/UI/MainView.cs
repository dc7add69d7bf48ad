/*
 * Names each scene or popup the UI flow can switch to, with None as the zero default. Puzzle
 * variants, shop, gift, rating, download and pack screens each get their own entry.
 */
namespace Alsanor.HiddenGame.Model.UI {
	public enum MainView
	{
		None,
		StartScene,
		HOScene,
		MainMenuScene,
		DialogueScene,
		EndRoundScene,
		GatherYourThoughtsScene,
		EpisodeGateScene,
		GlobalMapScene,
		Cutscene,
		TilesPuzzleScene,
		AssemblePuzzleScene,
		LockPickPuzzleScene,
		RotatingTilesPuzzleScene,
		TimingPuzzleScene,
		SwipePuzzleScene,
		FingerprintsPuzzleScene,
		TakeFingerprintsPuzzleScene,
		ItemShopScene,
		PlayerItemPopupScene,
		FreeGiftScene,
		ChallengeCompletedScene,
		RatingFilterScene,
        DailyRewardsPopupScene,
        DownloadProgress,
        StarterPackScene,
        ThankyouPopupScene
    }
}

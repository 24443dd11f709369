// The story score scene, as the scene file would hold it: the StoryscoreDisplayer with its assigner,
// the display items (each with its fade-in clip) and the score label, the sounds it plays, and the
// StoryHandler, which reads the savegame. Art and sounds are blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	public static void BuildStoryscore()
	{
		AddSounds();


		GameObject screen = new GameObject("Storyscore");
		StoryscoreAssigner assigner = screen.AddComponent<StoryscoreAssigner>();
		assigner.displayItems.panel = HudObject(screen, "Panel", new string[] { "PanelFadeIn" }, 0.5f);
		assigner.displayItems.congratulations = HudObject(screen, "Congratulations", new string[] { "CongratulationsFadeIn" }, 0.5f);
		assigner.displayItems.additionalText = HudObject(screen, "AdditionalText", new string[] { "AdditionalTextFadeIn" }, 0.5f);
		assigner.displayItems.scoreMain = HudObject(screen, "ScoreMain", new string[] { "ScoreMainFadeIn" }, 0.5f);
		assigner.displayItems.newRecord = HudObject(screen, "NewRecord", new string[] { "NewRecordFadeIn" }, 0.5f);
		assigner.displayItems.backToMainMenuButton = HudObject(screen, "BackToMainMenu (Button)", new string[] { "BackToMainMenuButtonFadeIn" }, 0.5f);
		assigner.scoreLabel = Global.CreateEmptyGameObject(assigner.displayItems.scoreMain, "Score (Label)").AddComponent<UILabel>();
		assigner.aniNames.panelFadeIn = "PanelFadeIn";
		assigner.aniNames.congratulationsFadeIn = "CongratulationsFadeIn";
		assigner.aniNames.additionalTextFadeIn = "AdditionalTextFadeIn";
		assigner.aniNames.scoreMainFadeIn = "ScoreMainFadeIn";
		assigner.aniNames.newRecordFadeIn = "NewRecordFadeIn";
		assigner.aniNames.backToMainMenuButtonFadeIn = "BackToMainMenuButtonFadeIn";

		StoryscoreDisplayer displayer = screen.AddComponent<StoryscoreDisplayer>();
		displayer.assigner = assigner;
		displayer.fadeInQueue = new StoryscoreDisplayer.DisplayItem[] {
			StoryscoreDisplayer.DisplayItem.panel,
			StoryscoreDisplayer.DisplayItem.congratulation,
			StoryscoreDisplayer.DisplayItem.additionalText,
			StoryscoreDisplayer.DisplayItem.score,
			StoryscoreDisplayer.DisplayItem.newRecord,
			StoryscoreDisplayer.DisplayItem.backToMainmenu };
		displayer.fadeInWaitTime = new float[] { 0.5f, 0.5f, 0.5f, 0.5f, 1.0f, 1.0f };

		AddStoryHandler();
	}
}

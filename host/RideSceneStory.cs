// The ride scene's story part, as the scene file would hold it: the HUD (push-to-start prompt, fuel
// gauge, score label, level and scenario score panels, the times-up menu) with their fade clips,
// the ambient colours, the achievements, and the StoryHandler (with its black full-screen fader)
// and SavegameHandler that the main menu scene would have brought along. Art is blank placeholders.
using UnityEngine;

public static partial class Scenes
{
	static partial void AddStory(ScenarioHandler scenario)
	{
		GameObject hud = new GameObject("HUD");

		PushToStart pushToStart = HudObject(hud, "PushToStart", new string[] { "PushToStartFadeIn", "PushToStartFadeOut" }, 0.5f).AddComponent<PushToStart>();
		FuelIndicator fuelIndicator = HudObject(hud, "FuelIndicator", new string[] { "FuelIndicatorFadeIn", "FuelIndicatorFadeOut" }, 0.5f).AddComponent<FuelIndicator>();

		HighscoreHandler highscoreHandler = HudObject(hud, "Highscore", new string[] { "HighscoreFadeIn", "HighscoreFadeOut" }, 0.5f).AddComponent<HighscoreHandler>();
		Global.CreateEmptyGameObject(highscoreHandler.gameObject, "HighscoreLabel").AddComponent<UILabel>();

		GameObject levelscore = HudObject(hud, "Levelscore", new string[] { "LevelscoreShow" }, 3.0f);
		LevelscoreDisplayer levelscoreDisplayer = levelscore.AddComponent<LevelscoreDisplayer>();
		levelscoreDisplayer.scoreLabel = Global.CreateEmptyGameObject(levelscore, "LevelscoreLabel").AddComponent<UILabel>();
		levelscoreDisplayer.bagsLabel = Global.CreateEmptyGameObject(levelscore, "BagsLabel").AddComponent<UILabel>();

		GameObject scenarioscore = HudObject(hud, "Scenarioscore", new string[] { "ScenarioscoreShow" }, 4.0f);
		ScenarioscoreDisplayer scenarioscoreDisplayer = scenarioscore.AddComponent<ScenarioscoreDisplayer>();
		scenarioscoreDisplayer.scoreLabel = Global.CreateEmptyGameObject(scenarioscore, "ScenarioscoreLabel").AddComponent<UILabel>();
		scenarioscoreDisplayer.improvedLabel = HudObject(scenarioscore, "ImprovedLabel", new string[] { "ScenarioscoreImproved" }, 1.0f).AddComponent<UILabel>();

		// The times-up menu: one page, hidden until the fuel has run out.
		GameObject timesUpPanel = Global.CreateEmptyGameObject(hud, "TimesUp (Panel)");
		HUD_Tabmenu timesUpTabmenu = timesUpPanel.AddComponent<HUD_Tabmenu>();
		timesUpTabmenu.buttons = new GameObject[] { Global.CreateEmptyGameObject(timesUpPanel, "Retry (Button)") };
		timesUpTabmenu.pages = new GameObject[] { Global.CreateEmptyGameObject(timesUpPanel, "TimesUp (Page)") };
		timesUpTabmenu.buttons[0].active = false;
		timesUpTabmenu.pages[0].active = false;

		// One ambient colour a level: day, afternoon, evening.
		AmbientFader ambientFader = new GameObject("AmbientFader").AddComponent<AmbientFader>();
		ambientFader.ambientColors = new Color[] {
			new Color(0.55f, 0.55f, 0.6f, 1.0f),
			new Color(0.6f, 0.5f, 0.4f, 1.0f),
			new Color(0.35f, 0.3f, 0.45f, 1.0f) };

		new GameObject("Achievments").AddComponent<AchievmentHandler>();
		AddStoryHandler();
		new GameObject("Savegame").AddComponent<SavegameHandler>();

		scenario.pushToStart = pushToStart;
		scenario.fuelIndicator = fuelIndicator;
		scenario.levelscoreDisplayer = levelscoreDisplayer;
		scenario.scenarioscoreDisplayer = scenarioscoreDisplayer;
		scenario.ambientFader = ambientFader;
		scenario.timesUpTabmenu = timesUpTabmenu;
	}

	/// <summary>
	/// An object under parent with an Animation holding the named clips, each of that length.
	/// </summary>
	static GameObject HudObject(GameObject parent, string name, string[] clipNames, float length)
	{
		GameObject obj = Global.CreateEmptyGameObject(parent, name);
		Animation animation = obj.AddComponent<Animation>();
		for (int i = 0; i < clipNames.Length; i++)
		{
			animation.AddClip(new AnimationClip { name = clipNames[i], length = length }, clipNames[i]);
		}
		return obj;
	}

	/// <summary>
	/// The StoryHandler (it reads the savegame as it wakes) with its fader: a black Billboard over
	/// the whole screen, opaque until the scene fades in.
	/// </summary>
	static StoryHandler AddStoryHandler()
	{
		GameObject storyObject = new GameObject("StoryHandler");
		StoryHandler storyHandler = storyObject.AddComponent<StoryHandler>();

		GameObject faderObject = Global.CreateEmptyGameObject(storyObject, "IngameFader");
		faderObject.transform.localScale = new Vector3(Screen.width, Screen.height, 1.0f);
		Billboard billboard = faderObject.AddComponent<Billboard>();
		billboard.material = new Material("Black");
		billboard.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		storyHandler.ingameFader = faderObject.AddComponent<IngameFader>();
		storyHandler.ingameFader.billboard = billboard;
		return storyHandler;
	}
}

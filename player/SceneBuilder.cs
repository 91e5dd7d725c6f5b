/*
 * Builds in code the object tree the game scripts expect. There are two roots: a UI root and a
 * card root. The UI root holds the camera, the file browser, a Manager object that carries the
 * main scripts, the deck editor and the game-night screens. The card root holds the screenshot
 * camera and the card editor. Build first resets EngineLoop, then builds and links every inspector
 * field, and only then loads and runs a frame, so the scripts' Awake and OnEnable already see
 * their fields set. Helpers such as Add, Label, Input, Grid, PersonSelect and Tile create fixed
 * child layouts, which later code reaches by object name.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds in code the scene that the scripts expect, as the engine would load it from the game's scene: the objects
/// they find by name, the components attached and their inspector fields linked, blank placeholders for the art.
/// </summary>
public class SceneBuilder
{
	/// <summary>
	/// These fields give the main scripts back to the caller of Build; Program.Main discards the
	/// result.
	/// </summary>
	public CustomGameHolder editor;
	public PlayGameScript play;
	public TimerControl timer;
	public UniFileBrowser fileBrowser;

	/// <summary>
	/// Empties the engine's scene, builds this one, loads it (Awake, OnEnable) and runs the first frame (Start).
	/// </summary>
	public static SceneBuilder Build()
	{
		// BuildScene registers its roots with AddRoot, so the reset has to come first.
		EngineLoop.Reset();
		SceneBuilder scene = new SceneBuilder();
		scene.BuildScene();
		// Every link is made inside BuildScene, before Load. A field set after Load would be
		// missed by Awake and OnEnable.
		EngineLoop.Load();
		EngineLoop.Frame(Player.FrameTime);
		return scene;
	}

	static GameObject Add(Transform parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		// The component in Add<T> is added after SetActive, so an object built inactive gets its
		// component while it is already inactive.
		go.SetActive(active);
		return go;
	}

	static T Add<T>(Transform parent, string name, bool active = true) where T : Component, new()
	{
		return Add(parent, name, active).AddComponent<T>();
	}

	static UILabel Label(Transform parent, string name, string text = "")
	{
		UILabel label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	static GameObject Input(Transform parent, string name)
	{
		UIInput input = Add<UIInput>(parent, name);
		// Each input gets a child UILabel named Label, linked as its label.
		input.label = Label(input.transform, "Label");
		return input.gameObject;
	}

	static UIToggle Toggle(Transform parent, string name)
	{
		return Add<UIToggle>(parent, name);
	}

	/// <summary>
	/// A grid holder: holder -> scroll view -> grid.
	/// </summary>
	static GameObject Grid(Transform parent, string name)
	{
		GameObject holder = Add(parent, name);
		// This gives the tree holder, ScrollView, Grid. NGUIAddToGrid needs that shape, because it
		// looks for a UIScrollView in the children and then for a UIGrid under it.
		Add<UIGrid>(Add<UIScrollView>(holder.transform, "ScrollView").transform, "Grid");
		return holder;
	}

	static Texture2D Blank(int width, int height, float shade)
	{
		Texture2D texture = new Texture2D(width, height);
		// Every pixel gets the same grey; Blank(50, 70, 0.9f) fills 3500 pixels with a light grey.
		texture.SetPixels(Enumerable.Repeat(new Color(shade, shade, shade), width * height).ToArray());
		return texture;
	}

	/// <summary>
	/// The player select screen; the square layout has the same parts.
	/// </summary>
	static GameObject PersonSelect(Transform parent, string name)
	{
		// The screen starts inactive. Both PersonSelect and PersonSelectSquare are built here with
		// the same child names.
		GameObject screen = Add(parent, name, false);
		Label(screen.transform, "InitialDescription", "Tap a role to read it; add players with +, or build a random deck.");
		Label(screen.transform, "DescriptionTitle");
		Label(screen.transform, "Description");
		Label(screen.transform, "GameNameLabel");
		Grid(screen.transform, "DeckHolder");
		Grid(screen.transform, "ConfHolder");
		// NumPlayers and Balance each hold a child Label that starts at 0. BuildScene reaches them
		// through Find("NumPlayers").Find("Label"), so renaming either level breaks those links.
		Label(Add(screen.transform, "NumPlayers").transform, "Label", "0");
		GameObject balance = Add(screen.transform, "Balance");
		Label(balance.transform, "Label", "0");
		Add(balance.transform, "Border", false);
		return screen;
	}

	static GameObject Tile<T>(string name, bool selector) where T : Component, new()
	{
		// A tile gets no parent and is never added as a root, so Player's Find and Show never
		// reach it. It is handed to the scripts as a prefab field.
		GameObject tile = new GameObject(name);
		tile.AddComponent<T>();
		Label(tile.transform, "Label");
		// Selector tiles also get a Number label and an inactive Border; summary and holder tiles
		// have neither.
		if (selector)
		{
			Label(tile.transform, "Number");
			Add(tile.transform, "Border", false);
		}
		Add<UITexture>(tile.transform, "Picture");
		return tile;
	}

	void BuildScene()
	{
		GameObject uiRoot = new GameObject("UI Root");
		GameObject cardRoot = new GameObject("Card Root");
		// The order of the roots sets the order in which Player walks them, so the UI root is
		// searched first.
		EngineLoop.AddRoot(uiRoot);
		EngineLoop.AddRoot(cardRoot);
		Transform ui = uiRoot.transform;

		Camera uiCamera = Add<Camera>(ui, "Camera");
		// Player's TakesClicks treats a disabled UICamera as the file window being open.
		UICamera uiCameraInput = uiCamera.gameObject.AddComponent<UICamera>();
		fileBrowser = Add<UniFileBrowser>(ui, "FileBrowser");
		GameObject manager = Add(ui, "Manager");
		// CustomGameHolder, PlayGameScript, StoreManageScript, TimerControl and ThemeSwitch all
		// share the Manager object. A Player call by type name finds each of them there, and a
		// call by object name (Manager) tries them in turn.
		editor = manager.AddComponent<CustomGameHolder>();
		play = manager.AddComponent<PlayGameScript>();
		StoreManageScript storeManage = manager.AddComponent<StoreManageScript>();
		timer = manager.AddComponent<TimerControl>();
		ThemeSwitch themeSwitch = manager.AddComponent<ThemeSwitch>();
		storeManage.storeReference = Add<StoreCreationWork>(ui, "Store");
		themeSwitch.dayTheme = Add(ui, "DayTheme");
		// Only the night theme starts inactive, so the screen opens in its day look, the state
		// that SwitchThemeDay sets.
		themeSwitch.nightTheme = Add(ui, "NightTheme", false);
		Add<ActivateAndStopAfterAWhile>(ui, "Notice").gameObject.AddComponent<UILabel>().text = "Welcome, game master!";

		// the deck editor
		Transform editorScreen = Add(ui, "Editor").transform;
		Add<BounceYawRotate>(editorScreen, "Logo");
		// The single-game editor starts hidden; the list of all games on the Editor screen is
		// visible.
		GameObject gameEditor = Add(editorScreen, "GameEditor", false);
		Input(gameEditor.transform, "GameName");
		Input(gameEditor.transform, "GameDescription");
		EditGameTexture gamePicture = Add<EditGameTexture>(gameEditor.transform, "GamePic");
		// The picture is on the same object as EditGameTexture. That class inherits all of its
		// picking from EditCardTexture.
		gamePicture.picture = gamePicture.gameObject.AddComponent<UITexture>();
		gamePicture.customGameHolder = editor;
		editor.allGamesGridObject = Grid(editorScreen, "AllGamesGrid");
		editor.allCardsGridObject = Grid(gameEditor.transform, "AllCardsGrid");
		editor.singleGameEditor = gameEditor;
		editor.exportBlocker = Label(editorScreen, "ExportBlocker", "Exporting card images...").gameObject;
		// The blocker starts hidden, so it shows only while card images are exported.
		editor.exportBlocker.SetActive(false);

		// the card, drawn by its own camera, which also takes the exported card images
		Transform cards = cardRoot.transform;
		Camera screenshotCamera = Add<Camera>(cards, "ScreenshotCamera");
		screenshotCamera.depth = 5;
		// The card image export finds the card's edges by a change in red from this background; pictures are read
		// as 8-bit values, so a red between two 8-bit steps is never matched by any card.
		screenshotCamera.backgroundColor = new Color(0.5f / 255f, 0, 0);
		// This camera also has a UICamera, so disabling it would block taps in Player just as
		// disabling the UI one would.
		screenshotCamera.gameObject.AddComponent<UICamera>();
		// The card editor starts hidden. Its toggle names contain spaces, so a Player command must
		// quote them, as in tick "Goes First At Night" on.
		GameObject cardEditor = Add(cards, "CardEditor", false);
		Input(cardEditor.transform, "CardTitle");
		Input(cardEditor.transform, "CardDescription");
		Input(cardEditor.transform, "Cost");
		Toggle(cardEditor.transform, "IsStaple");
		Toggle(cardEditor.transform, "IsSpecial");
		Toggle(cardEditor.transform, "Goes First At Night");
		Toggle(cardEditor.transform, "Goes Last At Night");
		EditCardTexture cardPicture = cardEditor.AddComponent<EditCardTexture>();
		cardPicture.picture = Add<UITexture>(Add(cardEditor.transform, "CardBGHolder").transform, "Picture");
		cardPicture.customGameHolder = editor;
		editor.singleCardEditor = cardEditor;
		// The Buttons object is the only entry in screenshotDisableObjects.
		editor.screenshotDisableObjects = new[] { Add(cardEditor.transform, "Buttons") };
		editor.pridelorLogo = Label(cards, "ExportLogo", "Made with the werewolf game master").gameObject;
		editor.pridelorLogo.SetActive(false);

		// The game and card tiles are built without a Number label or Border; the CardSelector
		// below is the selector variant.
		editor.singleGameHolderPrefab = Tile<GameClassUnityHolder>("GameTile", false);
		editor.singleCardHolderPrefab = Tile<CardClassUnityHolder>("CardTile", false);
		editor.defaultCardTexture = Blank(50, 70, 0.9f);
		editor.defaultGameTexture = Blank(64, 64, 0.9f);
		editor.ufb = fileBrowser;
		editor.uiCamera = uiCameraInput;
		editor.screenshotCamera = screenshotCamera;

		// the game night
		Transform playScreen = Add(ui, "Play").transform;
		play.CGH = editor;
		play.themeSwitch = themeSwitch;
		play.timerControl = timer;
		play.storeManageScript = storeManage;
		// The play screen reuses the editor's game tile prefab instead of a tile of its own.
		play.singleGameHolderPrefab = editor.singleGameHolderPrefab;
		play.singleCardSelectorPrefab = Tile<CardClassUnityHolder>("CardSelector", true);
		play.confCardSelectorPrefab = Tile<CardClassUnityHolder>("CardSummary", false);
		play.guiGameHolderSelect = Add(playScreen, "GameSelect", false);
		play.gameSelectGridObject = Grid(play.guiGameHolderSelect.transform, "GameSelectGrid");
		play.guiPersonSelect = PersonSelect(playScreen, "PersonSelect");
		play.backupPersonSelectSquare = PersonSelect(playScreen, "PersonSelectSquare");
		Transform personSelect = play.guiPersonSelect.transform;
		// Transform.Find looks only among direct children by name, so these links reach the parts
		// of the regular PersonSelect screen, never the square one.
		play.cardSelectGridObject = personSelect.Find("DeckHolder").gameObject;
		play.cardConfirmGridObject = personSelect.Find("ConfHolder").gameObject;
		play.playerNumberIndicator = personSelect.Find("NumPlayers").Find("Label").GetComponent<UILabel>();
		play.balanceNumberIndicator = personSelect.Find("Balance").Find("Label").GetComponent<UILabel>();
		play.balanceWarningBorder = personSelect.Find("Balance").Find("Border").gameObject;
		play.guiRandomizePrompt = Add(playScreen, "RandomizePrompt", false);
		Input(play.guiRandomizePrompt.transform, "PlayerCount");
		play.guiNonDeadPlayersSelect = Add(playScreen, "NonDeadSelect", false);
		Label(play.guiNonDeadPlayersSelect.transform, "Title");
		Label(play.guiNonDeadPlayersSelect.transform, "Description");
		play.nonDeadPlayersGridObject = Grid(play.guiNonDeadPlayersSelect.transform, "NonDeadGrid");
		play.guiPlayStatus = Add(playScreen, "PlayStatus", false);
		Transform status = play.guiPlayStatus.transform;
		Label(status, "Complete", "Round complete");
		Label(status, "Resurrect", "Resurrect");
		Label(status, "RoundInProgress", "Round in progress");
		// Each counter gets a child label named Number. Round Number contains a space.
		foreach (string counter in new[] { "Balance", "ActivePlayers", "Round Number", "DecrementCounter" })
		{
			Label(Add(status, counter).transform, "Number");
		}
		// The Border is added through status.Find, which works only because the loop above has
		// already built DecrementCounter.
		Add(status.Find("DecrementCounter"), "Border", false);
		play.guiRoundDescriptions = Add(playScreen, "RoundDescriptions", false);
		Label(play.guiRoundDescriptions.transform, "Description");
		Add(play.guiRoundDescriptions.transform, "Next");
		// Finished starts hidden while Next shows.
		Add(play.guiRoundDescriptions.transform, "Finished", false);
		play.guiDigitalDistribution = Add(playScreen, "DigitalDistribution", false);
		Label(play.guiDigitalDistribution.transform, "Description");
		Add(play.guiDigitalDistribution.transform, "Next Player");
		Add(play.guiDigitalDistribution.transform, "AllDone", false);
		play.guiDigitalDistributionConfirmation = Add(playScreen, "DistributionConfirmation", false);
		play.guiPlayExtras = Add(playScreen, "PlayExtras", false);
		play.guiRoundOverConfirmation = Add(playScreen, "RoundOverConfirmation", false);

		// the round timer and the vote countdown
		play.guiTimerTopPanel = Add(playScreen, "TimerTopPanel");
		Transform panel = play.guiTimerTopPanel.transform;
		GameObject smallTimer = Add(panel, "SmallTimer");
		GameObject bigTimer = Add(panel, "BigTimer", false);
		// Index 0 is the small timer and index 1 the big one, in both TimerHolders and clocks.
		timer.TimerHolders = new[] { smallTimer, bigTimer };
		timer.clocks = new[] { Label(smallTimer.transform, "Clock").gameObject, Label(bigTimer.transform, "Clock").gameObject };
		timer.decrementLabel = Label(bigTimer.transform, "Interval");
		timer.voteRequirementAdjustmentLabel = Label(bigTimer.transform, "VoteAdjustment");
		timer.playPauseButton = Add<UISprite>(panel, "PlayPause").gameObject;
		// Show prints this button as sprite=Buttons_Next.
		timer.playPauseButton.GetComponent<UISprite>().spriteName = "Buttons_Next";
		timer.playPauseButton.AddComponent<UIButton>();
		timer.quitMenuHolder = Add(playScreen, "QuitMenu", false);
		timer.gameHolderMenu = Add(playScreen, "GameHolderMenu", false);
		// Both clips are empty; only their names are set.
		timer.decrementAmountChangedSound = new AudioClip { name = "vote countdown" };
		timer.downsizeTimerSound = new AudioClip { name = "timer shrinks" };
	}
}

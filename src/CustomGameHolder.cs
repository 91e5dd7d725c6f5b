/*
 * Manages a list of user-made games, each with cards, for a Unity UI built on NGUI: it loads them
 * at start, shows them as grid entries, lets the user add, rename, edit, delete, import and export
 * them, and saves them through ES2. Grid entries are linked to the data by a uniqueID in a
 * GameClassUnityHolder or CardClassUnityHolder component, and by a name suffix (SGH for games, SCH
 * for cards) that is used to find entries to clear. The game and card editor panels work on the
 * shared currentGame and currentCard fields, so a game must be opened with updateEditGameMenu
 * before any card method runs. A third-party file browser is driven through stored callbacks. Card
 * images are exported by a frame-counted loop in Update that shows each card, waits, renders it
 * and writes a cropped PNG.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Soomla.Store;
using System.Linq;

/// <summary>
/// Scene component: Start seeds and loads the saved data, Update runs the file-window size check
/// and the export wait, and the public methods are called by UI events.
/// </summary>
public class CustomGameHolder : MonoBehaviour {

	/// <summary>
	/// Frame counter for the file-window size check in Update; it is reset to zero once it passes
	/// workaroundTimerMax.
	/// </summary>
	private int workaroundTimer;
	/// <summary>
	/// Screen size recorded by setResolution at Start. Update compares the live size against it
	/// while the file window is open, and Resize does not change it.
	/// </summary>
	private int screenX;
	private int screenY;

	public GameObject allGamesGridObject;
	public GameObject allCardsGridObject;
	/// <summary>
	/// Games held in memory. Save writes each one and rebuilds gameNames from this list.
	/// </summary>
	public List<GameClass> games = new List<GameClass>();
	/// <summary>
	/// Names read from or written to the globals file; Load builds one GameClass per name.
	/// </summary>
	public List<string> gameNames = new List<string>();

	public GameObject singleGameHolderPrefab;
	public GameObject singleCardHolderPrefab;
	public GameObject singleCardEditor;
	public GameObject singleGameEditor;
	public GameObject exportBlocker;

	/// <summary>
	/// The game and card open in the editors, paired with their grid entries. They are set by
	/// updateEditGameMenu and updateEditCardMenu and read by the save, delete and export methods.
	/// </summary>
	GameClass currentGame;
	GameObject guiCurrentGame;
	CardClass currentCard;
	GameObject guiCurrentCard;

	public Texture2D defaultCardTexture;
	public Texture2D defaultGameTexture;

	public ScreenOrientation screenOrientation;
	public UniFileBrowser ufb;
	public UICamera uiCamera;
	/// <summary>
	/// Set only at the end of Load, so it stays false when Load returns early because no globals
	/// file exists.
	/// </summary>
	public bool loadedSuccessfully;

	// screenshot
	private bool screenShotsInProgress;
	public Camera screenshotCamera;
	UICamera uiScreenshotCamera;
	/// <summary>
	/// Cards being exported. This is the selected game's own list, not a copy, which is why
	/// resetScreenshots assigns a new list instead of clearing it.
	/// </summary>
	List<CardClass> screenShotCards = new List<CardClass>();
	/// <summary>
	/// One-based: a value of N means card N-1 is on screen and is the next to be captured; -1 when
	/// no export runs.
	/// </summary>
	int screenShotCardIndex = -1;
	bool screenshotWaitingOnFileCallback;
	/// <summary>
	/// Frames waited since the current card was shown; -1 means not counting.
	/// </summary>
	int screenShotCycleCount = -1;
	int screenShotCycleMax = 10; // 10 frames between picture being taken
	string screenshotSaveLocation = String.Empty;

	// logo
	public GameObject pridelorLogo;

	// assets
	List<string> defaultResources = new List<string> { "game_New Players Wolfnight", "game_Wolfnight", "globals"};

	// file browser
	char pathChar = '/';
	/// <summary>
	/// Signature for callbacks that receive a chosen path. openFileBrowser stores them, and
	/// OpenFile or CloseFile invokes each one once and then clears it.
	/// </summary>
	public delegate void FileCallBack(string selectedFile);
	public FileCallBack openFileCallBack;
	public FileCallBack closeFileCallBack;
	public delegate void FolderCallBack(string selectedFolder);
	public FolderCallBack openFolderCallBack;
	public FolderCallBack closeFolderCallBack;

	int workaroundTimerMax = 50; // the file browser window size is checked every 50 frames
	public GameObject[] screenshotDisableObjects;
	/// <summary>
	/// The defaults are copied before Load, so a first run finds a globals file. uiScreenshotCamera
	/// must be assigned before any browser method disables it.
	/// </summary>
	void Start() {

        // if the globals file does not exist then we have never ran this thing before so we need to write the defaults
		if (!File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "globals")))
		{
			// Each listed resource is read as a TextAsset and its bytes are written to
			// persistentDataPath under the same name; the Replace leaves these names unchanged
			// because none of them contains .bytes.
			foreach (string resourceName in defaultResources)
			{
				TextAsset loadedFile = Resources.Load(resourceName) as TextAsset;

				File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, resourceName.Replace(".bytes", String.Empty)), loadedFile.bytes);
			}
		}

		uiScreenshotCamera = screenshotCamera.GetComponent<UICamera>();

		setResolution();
		// close file fires every time a window is closed, as opposed to openFileCallback
		// defining this in the inspector would break if the style of the AlertUI is changed
		UniFileBrowser.use.SendWindowCloseMessage (CloseFile);
		Load();
	}

	/// <summary>
	/// Records the orientation and size as the baseline for the check in Update and passes the size
	/// to the file browser.
	/// </summary>
	void setResolution() {
		screenOrientation = Screen.orientation;

		screenX = Screen.width;
		screenY = Screen.height;

		setAndroidResolution();
	}

	public void setAndroidResolution() {
		UniFileBrowser.use.SetOriginalResolution (screenX, screenY);
	}

	/// <summary>
	/// Integer division picks the size. 1280x800 gives 1 and selects 1920x1152; 1920x1080 also
	/// gives 1. A portrait 800x1280 gives 0 and selects 1920x1080.
	/// </summary>
	public void setHugeAndroidResolution() {
		if (screenX / screenY == 1)
		{
			Screen.SetResolution(1920, 1152, true);
		}
		else
		{
			Screen.SetResolution(1920, 1080, true);
		}
	}

	/// <summary>
	/// Exports the card images.
	/// </summary>
	public void exportCardImages() {
		// Requires currentGame to be set, as it is while the game editor is open. A game with no
		// cards starts nothing.
		GameClass selectedGame = games.FirstOrDefault(d => d.uniqueID == currentGame.uniqueID);

		if (selectedGame != null && selectedGame.cards.Count > 0) {
			// cache list of cards in the selected game
			screenShotCards = selectedGame.cards;

			// get card images
			openFolderBrowser(getCardImagesConfirm);
		}
	}

	/// <summary>
	/// Keeps the two night toggles exclusive. Clicking this one clears the other if it is visible
	/// and on, whatever this one's new value. Visibility is then refreshed without reloading values
	/// from the card.
	/// </summary>
	public void onGoesFirstAtNightClicked () {
		GameObject goesLastAtNight = singleCardEditor.transform.Find("Goes Last At Night").gameObject;
		if (goesLastAtNight != null) {
			if (goesLastAtNight.activeSelf) {
				if (goesLastAtNight.GetComponent<UIToggle>().value == true) {
					goesLastAtNight.GetComponent<UIToggle>().value = false;
				}
			}
		}

		formatGoesFirstBoxes(false);
	}

	/// <summary>
	/// Mirror of onGoesFirstAtNightClicked with the roles swapped.
	/// </summary>
	public void onGoesLastAtNightClicked() {
		GameObject goesFirstAtNight = singleCardEditor.transform.Find("Goes First At Night").gameObject;
		if (goesFirstAtNight != null) {
			if (goesFirstAtNight.activeSelf) {
				if (goesFirstAtNight.GetComponent<UIToggle>().value == true) {
					goesFirstAtNight.GetComponent<UIToggle>().value = false;
				}
			}
		}

		formatGoesFirstBoxes(false);
	}

	public void onSpecialCheckboxChanged() {
		formatGoesFirstBoxes (false);
	}

	/// <summary>
	/// Begin screenshooting cards when get card images is finished
	/// </summary>
	/// <param name="folderLocation">Folder location.</param>
	public void getCardImagesConfirm(string folderLocation) {
		// Folder-browser callback that starts the export. The first card is shown here and the
		// index is set to 1, so Update captures card 0 after the wait and resumeCardImages
		// continues from there.
		singleGameEditor.SetActive(false);
		screenshotSaveLocation = folderLocation;
		screenShotCardIndex = 1;
		screenShotCycleCount = 0;
		updateEditCardMenu(null, screenShotCards[0]);
		screenshotHideBackgroundObjects(true);
		screenShotsInProgress = true;
		// The camera depth is lowered for the run and set back to 5 by resetScreenshots.
		screenshotCamera.depth = -5;
		exportBlocker.SetActive(true);
	}

	/// <summary>
	/// Hides or shows every object in screenshotDisableObjects. The logo is shown during captures
	/// only when the store balance of the listed item is zero or below, and it is always hidden
	/// afterwards.
	/// </summary>
	public void screenshotHideBackgroundObjects(bool hideObjects) {
		for (int i = 0; i < screenshotDisableObjects.Length; i++) {
			screenshotDisableObjects[i].SetActive(!hideObjects);
		}

		if (hideObjects) {
			if (StoreInventory.GetItemBalance("no_ads_product_wolfnight") <= 0) {
				pridelorLogo.SetActive(true);
			}
		} else {
			pridelorLogo.SetActive(false);
		}
	}

	/// <summary>
	/// Renders screenshotCamera into a screen-sized RenderTexture and copies it into a Texture2D.
	/// It then crops away a bottom strip and the side margins around the card found on one pixel
	/// row, and writes the crop as a PNG to filename.
	/// </summary>
	void takeScreenshot(string filename) {
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 32);
		screenshotCamera.targetTexture = rt;
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
		screenshotCamera.Render();
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenshotCamera.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);

		// Fraction of the height removed from the bottom, since rows count up from y = 0. For a
		// 1080-pixel-high screenshot, (int)(0.010723861 * 1080) = 11 rows are skipped.
		float heightSkipPerc = 0.010723861f;
		// skip height
		int heightSkip = (int)(heightSkipPerc * screenShot.height);

		// find rectangle edges
		int trimX = 20;
		int trimY = 20;

		// The reference colour is the pixel at (20, 20), where the left scan starts. The loop
		// therefore moves right until the red channel first differs from it; only red is compared.
		Color colorCheck = screenShot.GetPixel(20, 20);

		// bottom left corner
		Color pixel = screenShot.GetPixel(trimX, trimY);
		// The scan stops at the right margin; a row with no change in red is handled below.
		while (pixel.r == colorCheck.r && trimX < screenShot.width - 20) {
			trimX++;
			pixel = screenShot.GetPixel(trimX, trimY);
		}

		// bottom right corner
		int trimXEnd = screenShot.width - 20;
		// Scans left from the right margin on the same row for the last pixel whose red differs
		// from the reference, stopping if it reaches the left edge found above.
		pixel = screenShot.GetPixel(trimXEnd, trimY);
		while (pixel.r == colorCheck.r && trimXEnd > trimX) {
			trimXEnd--;
			pixel = screenShot.GetPixel(trimXEnd, trimY);
		}
		// No edge on the row: the card cannot be found, so nothing is trimmed from the sides.
		if (trimXEnd <= trimX) {
			trimX = 0;
			trimXEnd = screenShot.width;
		}

		// A fraction of the found width is then cut from the right: a span of 1000 pixels loses
		// (int)8.96861 = 8 columns.
		float trimXEndPerc = 0.00896861f;
		trimXEnd -= (int)(trimXEndPerc * (trimXEnd - trimX));

		// The crop starts at column trimX and row heightSkip and runs to trimXEnd and the top of
		// the image. The new texture gets the same size, so SetPixels fills it exactly.
		Color[] data = screenShot.GetPixels(trimX, heightSkip, trimXEnd - trimX, screenShot.height - heightSkip);

		Texture2D desiredImage = new Texture2D(trimXEnd - trimX, screenShot.height - heightSkip);
		desiredImage.SetPixels(data);
		desiredImage.Apply();
		byte[] bytes = desiredImage.EncodeToPNG();
		File.WriteAllBytes(filename, bytes);
		// Unity textures are not freed by normal garbage collection, so both per-card textures are
		// destroyed explicitly.
		Destroy(screenShot);
		Destroy(desiredImage);
	}

	/// <summary>
	/// Called by Update after the wait: it captures card screenShotCardIndex-1, shows the next card
	/// if there is one, and restarts the wait. With 3 cards, indexes 1, 2 and 3 capture cards 0, 1
	/// and 2. The index then becomes 4, which exceeds the count and ends the run: the card editor
	/// closes and the game editor reopens.
	/// </summary>
	void resumeCardImages() {

		if (screenShotCardIndex <= screenShotCards.Count) {
			// Removes every character other than letters, digits, space and hyphen, so a card
			// named Seer's Eye! is saved as Seers Eye.png.
			Regex rgx = new Regex("[^a-zA-Z0-9 -]");
			takeScreenshot(Path.Combine (screenshotSaveLocation, (rgx.Replace(screenShotCards[screenShotCardIndex - 1].cardName, String.Empty) + ".png")));

			if (screenShotCardIndex < screenShotCards.Count) {
				updateEditCardMenu(null, screenShotCards[screenShotCardIndex]);
			}

			screenShotCardIndex++;
			screenShotCycleCount = 0;
		}

		if (screenShotCardIndex > screenShotCards.Count) {
			resetScreenshots();
			singleCardEditor.SetActive(false);
			singleGameEditor.SetActive(true);
		}
	}

	/// <summary>
	/// Returns all export state to idle values; the -1 cycle count stops Update from calling
	/// resumeCardImages again.
	/// </summary>
	void resetScreenshots() {
		// reset resolution
		setAndroidResolution ();

		screenshotHideBackgroundObjects(false);

		screenShotsInProgress = false;
		screenShotCycleCount = -1;
		screenShotCardIndex = -1;
		screenshotSaveLocation = String.Empty;
		screenShotCards = new List<CardClass>();
		screenshotCamera.depth = 5;
		exportBlocker.SetActive(false);
	}

	/// <summary>
	/// Runs two independent jobs each frame: a periodic file-window size check and the export wait
	/// counter.
	/// </summary>
	void Update () {

        // event sink ios workaround
		workaroundTimer++;
		// The check runs only when the counter passes workaroundTimerMax, and only while the file
		// window is open. A change of orientation, or of either dimension from the recorded
		// values, triggers Resize.
		if (workaroundTimer > workaroundTimerMax) {
			workaroundTimer = 0;
			if (UniFileBrowser.use.FileWindowOpen()) {
				if (Screen.orientation != screenOrientation) {
					Resize();
				} else if (Screen.width != screenX || Screen.height != screenY) {
					Resize();
				}
			}
		}

		if (screenShotsInProgress) {
			// Counts from 0 up to screenShotCycleMax, one step per frame. On the following frame
			// the count is set to -1 before resumeCardImages runs, and that method sets it back to
			// 0 if another card is shown. The capture therefore happens on the eleventh frame
			// after a card appears.
			if (screenShotCycleCount > -1 && screenShotCycleCount < screenShotCycleMax) {
				screenShotCycleCount++;
			} else if (screenShotCycleCount >= screenShotCycleMax) {
				screenShotCycleCount = -1;
				resumeCardImages();
			}
		}
	}

	public void populateEditGameGrid() {

	}

	/// <summary>
	/// Finds the lowest free number by exact, case-sensitive name match: with New Game 1 and New
	/// Game 2 present, it returns New Game 3.
	/// </summary>
	string getNewGameName() {
		string returnMe = "New Game";
		int number = 1;
		GameClass test = games.FirstOrDefault(d => d.gameName == (returnMe + " " + number));

		while (test != null) {
			number++;
			test = games.FirstOrDefault (d => d.gameName == (returnMe + " " + number)); 
		}

		return (returnMe + " " + number);
	}

	/// <summary>
	/// Same numbering as getNewGameName, checked only against the cards of parentGame.
	/// </summary>
	string getNewCardName (GameClass parentGame) {
		string returnMe = "New Card";
		int number = 1;
		CardClass test = parentGame.cards.FirstOrDefault(d => d.cardName == (returnMe + " " + number));

		while (test != null) {
			number++;
			test = parentGame.cards.FirstOrDefault (d => d.cardName == (returnMe + " " + number)); 
		}

		return (returnMe + " " + number);	
	}

	/// <summary>
	/// Resolves the ID in the grid entry's GameClassUnityHolder to its game in games before naming.
	/// </summary>
	string getNewCardName (GameObject parentGame) {
		GameClassUnityHolder gameClassHolder = parentGame.GetComponent<GameClassUnityHolder>();
		GameClass test = games.FirstOrDefault(d => d.uniqueID == gameClassHolder.uniqueID);

		return getNewCardName(test);
	}

	/// <summary>
	/// Builds a grid entry for an existing game. The SGH suffix on the object name is what
	/// guiRemoveAllSingleGames looks for, and the uniqueID links the entry back to the data. The
	/// picture is set only when the game has a texture; otherwise the prefab's own image remains.
	/// </summary>
	public void addExistingGame(GameClass game) {
		GameObject newGameHolder = NGUICustomHelpers.NGUIAddToGrid(allGamesGridObject, singleGameHolderPrefab);
		GameClassUnityHolder gameClassHolder = newGameHolder.GetComponent<GameClassUnityHolder>();
		if (gameClassHolder != null) {
			gameClassHolder.uniqueID = game.uniqueID;
			UILabel TitleLabel = newGameHolder.GetComponentInChildren<UILabel>();
			TitleLabel.text = game.gameName;

			newGameHolder.name = game.gameName + "SGH";

			if (game.gameTexture != null) {
				UITexture GameTexture = newGameHolder.GetComponentInChildren<UITexture>();
				GameTexture.mainTexture = game.gameTexture;
			}
		}
	}

	/// <summary>
	/// Creates the grid entry and the data object with one shared fresh ID and the next free
	/// default name. The game is added to games even if the holder lookup fails.
	/// </summary>
	public void addNewGame() {
		GameObject newGameHolder = NGUICustomHelpers.NGUIAddToGrid(allGamesGridObject, singleGameHolderPrefab);

		GameClass tempGameClass = new GameClass();

		newGameHolder.AddComponent<GameClassUnityHolder>();
		GameClassUnityHolder gameClassHolder = newGameHolder.GetComponent<GameClassUnityHolder>();
		if (gameClassHolder != null) {
			string newGameID = getNewGameGuid();
			gameClassHolder.uniqueID = newGameID;
			tempGameClass.uniqueID = newGameID;
			string newGameName = getNewGameName();
			tempGameClass.gameName = newGameName;
			newGameHolder.name = tempGameClass.gameName + "SGH";

			UILabel TitleLabel = newGameHolder.GetComponentInChildren<UILabel>();
			TitleLabel.text = tempGameClass.gameName;
		}

		games.Add(tempGameClass);
	}

	public void addExistingCard(CardClass card) {
		GameObject newCardHolder = NGUICustomHelpers.NGUIAddToGrid(allCardsGridObject, singleCardHolderPrefab);
		CardClassUnityHolder cardClassHolder = newCardHolder.GetComponent<CardClassUnityHolder>();
		if (cardClassHolder != null) {
			cardClassHolder.uniqueID = card.uniqueID;
			UILabel TitleLabel = newCardHolder.GetComponentInChildren<UILabel>();
			TitleLabel.text = card.cardName;

			newCardHolder.name = card.cardName + "SCH";

			if (card.cardTexture != null) {
				UITexture CardTexture = newCardHolder.GetComponentInChildren<UITexture>();
				CardTexture.mainTexture = card.cardTexture;
			}
		}
	}

	/// <summary>
	/// parentGame must carry a GameClassUnityHolder whose ID is in games. The new card gets an ID
	/// unique within that game, the next free default name and the default texture, and the parent
	/// game is marked dirty.
	/// </summary>
	public void addNewCard(GameObject parentGame) {
		GameObject newCardHolder = NGUICustomHelpers.NGUIAddToGrid(allCardsGridObject, singleCardHolderPrefab);
		string gameID = parentGame.GetComponent<GameClassUnityHolder>().uniqueID;
		GameClass parent = games.FirstOrDefault(d => d.uniqueID == gameID);

		CardClass tempCardClass = new CardClass();

		newCardHolder.AddComponent<CardClassUnityHolder>();
		CardClassUnityHolder cardClassHolder = newCardHolder.GetComponent<CardClassUnityHolder>();
		if (cardClassHolder != null) {
			string newCardID = getNewCardGuid(parentGame);
			cardClassHolder.uniqueID = newCardID;
			tempCardClass.uniqueID = newCardID;
			string newCardName = getNewCardName(parentGame);
			tempCardClass.cardName = newCardName;

			UILabel TitleLabel = newCardHolder.GetComponentInChildren<UILabel>();
			TitleLabel.text = tempCardClass.cardName;

			newCardHolder.name = tempCardClass.cardName + "SCH";

			UITexture CardTexture = newCardHolder.GetComponentInChildren<UITexture>();
			CardTexture.mainTexture = defaultCardTexture;
		}

		parent.cards.Add(tempCardClass);
		parent.isDirty = true;
	}

	/// <summary>
	/// Clears the card grid by name suffix. Entries are collected first and destroyed afterwards,
	/// so the transform is not changed while it is being enumerated. Ends with Save, so closing or
	/// deleting a game through this path writes all games to disk.
	/// </summary>
	public void guiRemoveAllSingleCards() {
		UIScrollView sv = allCardsGridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();

		List<GameObject> removeMe = new List<GameObject>();

		foreach (Transform child in grid.gameObject.transform) {
			if (child.gameObject.name.EndsWith("SCH")) {
				removeMe.Add(child.gameObject);
			}
		}

		for (int i = 0; i < removeMe.Count; i++) {
			NGUITools.Destroy(removeMe[i]);
		}

		Save ();
	}

	/// <summary>
	/// Same pattern as guiRemoveAllSingleCards, applied to game entries and also followed by Save.
	/// </summary>
	public void guiRemoveAllSingleGames() {
		UIScrollView sv = allGamesGridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();

		List<GameObject> removeMe = new List<GameObject>();
		
		foreach (Transform child in grid.gameObject.transform) {
			if (child.gameObject.name.EndsWith("SGH")) {
				removeMe.Add(child.gameObject);
			}
		}

		for (int i = 0; i < removeMe.Count; i++) {
			NGUITools.Destroy(removeMe[i]);
		}

		Save ();
	}

	/// <summary>
	/// Deletes the open game's stored data and removes it from games and from the grid. It then
	/// clears the card grid, whose Save writes the list without the deleted game.
	/// </summary>
	public void deleteEditGameMenu () {
		currentGame.DeleteAll ();
		games.Remove(currentGame);
		NGUITools.Destroy (guiCurrentGame);
		guiRemoveAllSingleCards();
		singleGameEditor.SetActive (false);
		allGamesGridObject.SetActive (true);
		UIScrollView sv = allGamesGridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();
		// The scroll view and grid are refreshed so the remaining entries close the gap.
		sv.UpdatePosition ();
		sv.UpdateScrollbars ();
		grid.repositionNow = true;
	}

	/// <summary>
	/// Copies the game editor's fields into currentGame. With dontCloseMenu the editor stays open
	/// and nothing is saved to disk. Otherwise the card grid is cleared, which saves, and the
	/// matching game entry's label, name and picture are refreshed.
	/// </summary>
	public void saveEditGameMenu(bool dontCloseMenu = false) {
		string newName = singleGameEditor.transform.Find("GameName").GetComponent<UIInput>().value;
		// A changed name is stripped to letters, digits, spaces and hyphens, then given a numeric
		// suffix until it matches no game, ignoring case. If village exists, Village becomes
		// Village 1, or Village 2 if village 1 also exists.
		if (newName != currentGame.gameName) {
			Regex rgx = new Regex("[^a-zA-Z0-9 -]");
			newName = rgx.Replace(newName, String.Empty);
			if (games.Exists(d => d.gameName.ToLower () == newName.ToLower ())) {
				int addMe = 1;
				while (games.Exists(d => d.gameName.ToLower () == (newName + " " + addMe.ToString()).ToLower ())) {
					addMe++;
				}

				newName = newName + " " + addMe.ToString();
			}
			
			currentGame.RenameAndUpdateSave(newName);
		}

		currentGame.gameDescription = singleGameEditor.transform.Find("GameDescription").GetComponent<UIInput>().value;
		// The picture is copied back only when EditGameTexture reports a custom choice, so an
		// editor showing the default texture does not overwrite the game's own.
		bool retrieveGameTexture = singleGameEditor.GetComponentInChildren<EditGameTexture>().customTextureSelected;
		if (retrieveGameTexture) {
			currentGame.gameTexture = (Texture2D)singleGameEditor.transform.Find("GamePic").gameObject.GetComponentInChildren<UITexture>().mainTexture;
		}

		if (!dontCloseMenu) {
			guiRemoveAllSingleCards();
			singleGameEditor.SetActive (false);
			allGamesGridObject.SetActive (true);
			UIScrollView sv = allGamesGridObject.GetComponentInChildren<UIScrollView>();
			UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();
			foreach (Transform child in grid.gameObject.transform) {
				GameClassUnityHolder gameClassHolder = child.gameObject.GetComponent<GameClassUnityHolder>();
				if (gameClassHolder != null) {
					if (gameClassHolder.uniqueID == currentGame.uniqueID) {
						UILabel TitleLabel = child.GetComponentInChildren<UILabel>();
						TitleLabel.text = currentGame.gameName;
						child.gameObject.name = currentGame.gameName + "SGH";

						if (retrieveGameTexture) {
							UITexture GameTexture = child.GetComponentInChildren<UITexture>();
							GameTexture.mainTexture = currentGame.gameTexture;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Deletes the open card's stored properties under the current game name, removes the card from
	/// the game and the grid, and marks the game dirty; nothing is written to disk here.
	/// </summary>
	public void deleteEditCardMenu () {
		currentCard.DeleteAllProps(currentGame.gameName);
		currentGame.cards.Remove(currentCard);
		currentGame.isDirty = true;
		NGUITools.Destroy (guiCurrentCard);
		singleCardEditor.SetActive (false);
		allCardsGridObject.SetActive (true);
		UIScrollView sv = allCardsGridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();
		sv.UpdatePosition ();
		sv.UpdateScrollbars ();
		grid.repositionNow = true;
	}

	/// <summary>
	/// Copies the card editor's fields into currentCard and refreshes the matching grid entry.
	/// Renames follow the same stripping and case-insensitive suffix rule as saveEditGameMenu,
	/// checked within the current game only.
	/// </summary>
	public void saveEditCardMenu () {
		string newName = singleCardEditor.transform.Find("CardTitle").GetComponent<UIInput>().value;
		if (newName != currentCard.cardName) {
			Regex rgx = new Regex("[^a-zA-Z0-9 -]");
			newName = rgx.Replace(newName, String.Empty);
			if (currentGame.cards.Exists(d => d.cardName.ToLower () == newName.ToLower ())) {
				int addMe = 1;
				while (currentGame.cards.Exists(d => d.cardName.ToLower () == (newName + " " + addMe.ToString()).ToLower ())) {
					addMe++;
				}
				
				newName = newName + " " + addMe.ToString();
			}
			
			currentCard.RenameAndUpdateSave(currentGame.gameName, newName);
			currentGame.isDirty = true;
		}

		currentCard.cardDescription = singleCardEditor.transform.Find("CardDescription").GetComponent<UIInput>().value;
		// The cost is read from the input's label text rather than from its value.
		string tempCost = singleCardEditor.transform.Find("Cost").gameObject.GetComponentInChildren<UIInput>().label.text;
		bool retrieveCustomCardTexture = singleCardEditor.GetComponent<EditCardTexture>().customTextureSelected;
		if (retrieveCustomCardTexture) {
			currentCard.cardTexture = (Texture2D)singleCardEditor.transform.Find("CardBGHolder").gameObject.GetComponentInChildren<UITexture>().mainTexture;
		}

		currentCard.isStaple = singleCardEditor.transform.Find("IsStaple").GetComponent<UIToggle>().value;
		currentCard.special = singleCardEditor.transform.Find("IsSpecial").GetComponent<UIToggle>().value;

		// Both night toggles are made active before their values are read. Their values are stored
		// whether or not the card is special.
		GameObject checkboxBox = singleCardEditor.transform.Find("Goes Last At Night").gameObject;
		if (!checkboxBox.activeSelf) {
			checkboxBox.SetActive(true);
		}
		currentCard.wakesUpLast = checkboxBox.GetComponent<UIToggle>().value;

		checkboxBox = singleCardEditor.transform.Find("Goes First At Night").gameObject;
		if (!checkboxBox.activeSelf) {
			checkboxBox.SetActive(true);
		}
		currentCard.wakesUpFirst = singleCardEditor.transform.Find("Goes First At Night").GetComponent<UIToggle>().value;

		// An empty or non-numeric cost stores 0: 3 gives 3, abc gives 0.
		if (!String.IsNullOrEmpty(tempCost)) {
			int cost;
			if (!Int32.TryParse(tempCost, out cost)) {
				currentCard.value = 0;
			} else {
				currentCard.value = cost;
			}
		} else {
			currentCard.value = 0;
		}

		singleCardEditor.SetActive (false);
		allCardsGridObject.SetActive (true);
		UIScrollView sv = allCardsGridObject.GetComponentInChildren<UIScrollView>();
		UIGrid grid = sv.gameObject.GetComponentInChildren<UIGrid>();
		foreach (Transform child in grid.gameObject.transform) {
			CardClassUnityHolder cardClassHolder = child.gameObject.GetComponent<CardClassUnityHolder>();
			if (cardClassHolder != null) {
				if (cardClassHolder.uniqueID == currentCard.uniqueID) {
					UILabel cardTitleLabel = child.GetComponentInChildren<UILabel>();
					cardTitleLabel.text = currentCard.cardName;
					child.gameObject.name = currentCard.cardName + "SCH";

					if (retrieveCustomCardTexture) {
						UITexture CardTexture = child.GetComponentInChildren<UITexture>();
						CardTexture.mainTexture = currentCard.cardTexture;
					}
				}
			}
		}
	}

	string removeNewLines(string input) {
		return input.Replace("\r", String.Empty).Replace("\n", String.Empty);
	}

	public void updateEditConfig () {
		foreach (GameClass currentGame in games) {
			addExistingGame(currentGame);
		}
	}

	/// <summary>
	/// With a current card, both night toggles are made active and, on first load only, set from
	/// the card. Both are then shown only if IsSpecial is on. Toggle-click handlers pass false so
	/// the user's current choices are kept.
	/// </summary>
	public void formatGoesFirstBoxes(bool firstLoad = true) {
		GameObject goesFirstBox = singleCardEditor.transform.Find("Goes First At Night").gameObject;
		GameObject goesLastBox = singleCardEditor.transform.Find("Goes Last At Night").gameObject;

		if (currentCard != null) {
			if (!goesFirstBox.activeSelf) {
				goesFirstBox.SetActive(true);
			}
			if (firstLoad) {
				goesFirstBox.GetComponent<UIToggle>().value = currentCard.wakesUpFirst;
			}

			if (!goesLastBox.activeSelf) {
				goesLastBox.SetActive(true);
			}
			if (firstLoad) {
				goesLastBox.GetComponent<UIToggle>().value = currentCard.wakesUpLast;
			}
		}

		if (singleCardEditor.transform.Find("IsSpecial").GetComponent<UIToggle>().value) {
			goesLastBox.SetActive(true);
			goesFirstBox.SetActive(true);
		} else {
			goesLastBox.SetActive(false);
			goesFirstBox.SetActive(false);
		}
	}

	public void updateEditCardPlaymaker (GameObject clickedCard) {
		updateEditCardMenu(clickedCard);
	}

	/// <summary>
	/// Fills the card editor either from a clicked grid entry, looked up by ID in currentGame, or
	/// directly from suppliedClass. The export loop passes null for clickedCard, so guiCurrentCard
	/// is null during an export. Nothing happens when neither a holder nor a card is found.
	/// </summary>
	public void updateEditCardMenu(GameObject clickedCard, CardClass suppliedClass = null) {
		CardClassUnityHolder cardClassHolder = null;
		if (suppliedClass == null) {
			cardClassHolder = clickedCard.GetComponent<CardClassUnityHolder>();
		}
		if (cardClassHolder != null || suppliedClass != null) {
			CardClass relevantCardClass = null;
			if (suppliedClass == null) {
				relevantCardClass = currentGame.cards.FirstOrDefault(d => d.uniqueID == cardClassHolder.uniqueID);
			} else {
				relevantCardClass = suppliedClass;
			}

			if (relevantCardClass != null) {
				singleCardEditor.SetActive (true);
				UIInput relevantCardTitleLabel = singleCardEditor.transform.Find("CardTitle").GetComponent<UIInput>();
				relevantCardTitleLabel.value = relevantCardClass.cardName;
				relevantCardTitleLabel.UpdateLabel();
				UIInput relevantCardDescInput = singleCardEditor.transform.Find("CardDescription").GetComponent<UIInput>();
				relevantCardDescInput.value = relevantCardClass.cardDescription;
				relevantCardDescInput.UpdateLabel();
				UIInput relevantCardCost = singleCardEditor.transform.Find("Cost").GetComponent<UIInput>();
				relevantCardCost.value = relevantCardClass.value.ToString();
				relevantCardCost.UpdateLabel();
				singleCardEditor.transform.Find("IsSpecial").GetComponent<UIToggle>().value = relevantCardClass.special;
				singleCardEditor.transform.Find("IsStaple").GetComponent<UIToggle>().value = relevantCardClass.isStaple;
				UITexture cardTexture = singleCardEditor.transform.Find("CardBGHolder").GetComponentInChildren<UITexture>();
				if (relevantCardClass.cardTexture == null) {
					cardTexture.mainTexture = defaultCardTexture;
				} else {
					cardTexture.mainTexture = relevantCardClass.cardTexture;
				}
				currentCard = relevantCardClass;
				guiCurrentCard = clickedCard;

				formatGoesFirstBoxes(true);
			}
		}
	}

	/// <summary>
	/// Fills the game editor from the clicked entry, makes it currentGame, and adds a grid entry
	/// for each of its cards. It does not clear the card grid first; closing and deleting clear it
	/// through guiRemoveAllSingleCards.
	/// </summary>
	public void updateEditGameMenu(GameObject clickedGame) {
		GameClassUnityHolder gameClassHolder = clickedGame.GetComponent<GameClassUnityHolder>();
		if (gameClassHolder != null) {
			GameClass relevantGameClass = games.FirstOrDefault(d => d.uniqueID == gameClassHolder.uniqueID);

			if (relevantGameClass != null) {
				singleGameEditor.SetActive (true);
				UIInput relevantGameTitleLabel = singleGameEditor.transform.Find("GameName").GetComponent<UIInput>();
				relevantGameTitleLabel.value = relevantGameClass.gameName;
				relevantGameTitleLabel.UpdateLabel();
				UIInput relevantGameDescInput = singleGameEditor.transform.Find("GameDescription").GetComponent<UIInput>();
				relevantGameDescInput.value = relevantGameClass.gameDescription;
				relevantGameDescInput.UpdateLabel();
				UITexture gameTexture = singleGameEditor.transform.Find("GamePic").GetComponentInChildren<UITexture>();
				if (relevantGameClass.gameTexture == null) {
					gameTexture.mainTexture = defaultGameTexture;
				} else {
					gameTexture.mainTexture = relevantGameClass.gameTexture;
				}
				currentGame = relevantGameClass;
				guiCurrentGame = clickedGame;

				// get all cards within the selected game
				foreach (CardClass currentCard in relevantGameClass.cards) {
					addExistingCard(currentCard);
				}
			}
		}
	}

	/// <summary>
	/// Gives every game and card a fresh ID. It runs after Load, so IDs differ between sessions and
	/// only hold meaning while the app runs.
	/// </summary>
	public void updateUniqueIDs() {
		foreach (GameClass currentGame in games) {
			currentGame.uniqueID = getNewGameGuid();
			foreach (CardClass currentCard in currentGame.cards) {
				currentCard.uniqueID = getNewCardGuid(currentGame);
			}
		}
	}

	/// <summary>
	/// Draws GUIDs until one is unused among games; a repeat is practically impossible, so the loop
	/// body almost never runs.
	/// </summary>
	public String getNewGameGuid() {
		String newGuid = Guid.NewGuid().ToString();
		GameClass testIt = games.FirstOrDefault(d => d.uniqueID == newGuid);

		while (testIt != null) {
			newGuid = Guid.NewGuid().ToString();
			testIt = games.FirstOrDefault(d => d.uniqueID == newGuid);
		}

		return newGuid;
	}

	public String getNewCardGuid(GameClass gameParent) {		
		String newGuid = Guid.NewGuid().ToString();
		CardClass testIt = gameParent.cards.FirstOrDefault(d => d.uniqueID == newGuid);
		
		while (testIt != null) {
			newGuid = Guid.NewGuid().ToString();
			testIt = gameParent.cards.FirstOrDefault(d => d.uniqueID == newGuid);
		}
		
		return newGuid;
	}

	/// <summary>
	/// Resolves the entry's holder ID to its game, then draws a card ID unique within that game.
	/// </summary>
	public String getNewCardGuid(GameObject gameParent) {
		GameClassUnityHolder gameClassHolder = gameParent.GetComponent<GameClassUnityHolder>();
		GameClass parentGame = games.FirstOrDefault(d => d.uniqueID == gameClassHolder.uniqueID);

		return getNewCardGuid(parentGame);
	}
	
	public void openEditMenu(GameClass gameClass) {
		
	}

	/// <summary>
	/// Commits the editor fields to currentGame without closing the editor, then asks for a folder;
	/// onGameExportSelected writes the game there.
	/// </summary>
	public void exportGame() {
		saveEditGameMenu(true);

		openFolderBrowser(onGameExportSelected);
	}

	public void onGameExportSelected (string selectedFolder) {
		currentGame.SaveToSpecificDirectory(selectedFolder);
	}

	/// <summary>
	/// Only files with the vlw extension are offered.
	/// </summary>
	public void importGame () {
		openFileBrowser(onGameImportSelected, null, new string[] { "vlw" });
	}

	/// <summary>
	/// Loads a file into a new game with a fresh ID. Numbers are then appended to its loaded name
	/// until there is no exact match: Wolves becomes Wolves 2, then Wolves 3. Each card gets a new
	/// ID, and isDirty is set so a later Save writes the game.
	/// </summary>
	public void onGameImportSelected (string selectedFile) {
		GameClass newGame = new GameClass();
		newGame.uniqueID = getNewGameGuid();
		newGame.LoadFromFile(selectedFile);
		int dupeCheck = 1;
		string originalGameName = newGame.gameName;
		while (games.Exists(d => d.gameName == newGame.gameName)) {
			dupeCheck++;
			newGame.gameName = originalGameName + " " + dupeCheck.ToString();
		}
		newGame.isDirty = true;
		foreach (CardClass currentCard in newGame.cards) {
			currentCard.uniqueID = getNewCardGuid(newGame);
		}
		games.Add(newGame);
		addExistingGame(newGame);
	}

	/// <summary>
	/// Places the file window at the top-left, turns off resizing and dragging, and sizes it to the
	/// screen rounded down to even numbers: 1081 by 1920 gives 1080 by 1920.
	/// </summary>
	void Resize() {
		ufb.defaultFileWindowRect.x = 0;
		ufb.defaultFileWindowRect.y = 0;
		ufb.allowWindowResize = false;
		ufb.allowWindowDrag = false;

		int fixedWidth = Screen.width % 2 > 0 ? Screen.width - 1 : Screen.width;
		int fixedHeight = Screen.height % 2 > 0 ? Screen.height - 1 : Screen.height;

		UniFileBrowser.use.SetFileWindowSize(new Vector2(fixedWidth, fixedHeight));
		UniFileBrowser.use.SetFileWindowPosition(new Vector2(0, 0));
	}

	public bool isFileBrowserOpen() {
		return UniFileBrowser.use.FileWindowOpen();
	}

	/// <summary>
	/// Both UI cameras are disabled while the browser is open and are re-enabled in OpenFile or
	/// CloseFile. Without acceptedFiles, only png, jpg and jpeg are listed. The callbacks live in
	/// fields, so a second call before the first finishes replaces them.
	/// </summary>
	public void openFileBrowser(FileCallBack openFinish = null, FileCallBack closeFinish = null, String[] acceptedFiles = null) {
		uiCamera.enabled = false;
		uiScreenshotCamera.enabled = false;

		Resize();

		// set extensions
		if (acceptedFiles != null) {
			UniFileBrowser.use.SetFileExtensions (acceptedFiles);
		} else {
			UniFileBrowser.use.SetFileExtensions(new string[] { "png", "jpg", "jpeg"});
		}
		
		openFileCallBack = openFinish;
		closeFileCallBack = closeFinish;
		UniFileBrowser.use.OpenFileWindow(OpenFile);
	}

	/// <summary>
	/// Folder variant: the camera handling is the same, and OpenFolder re-enables the cameras.
	/// </summary>
	public void openFolderBrowser(FolderCallBack openFinish = null) {
		uiCamera.enabled = false;
		uiScreenshotCamera.enabled = false;

		Resize();
		
		openFolderCallBack = openFinish;
		UniFileBrowser.use.OpenFolderWindow (false, OpenFolder);
	}

	/// <summary>
	/// Registered in Start to run on every window close. It re-enables the cameras and calls the
	/// stored close callback once, with null.
	/// </summary>
	void CloseFile() {
		uiCamera.enabled = true;
		uiScreenshotCamera.enabled = true;

		if (closeFileCallBack != null) {
			closeFileCallBack(null);
		}

		closeFileCallBack = null;
	}

	/// <summary>
	/// Hands the chosen path to the stored callback, clears the callback so it fires only once,
	/// then restores the cameras.
	/// </summary>
	void OpenFile(string pathToFile) {
		int lastSlash = pathToFile.LastIndexOf(pathChar);
		string fileName = "You selected file: " + pathToFile.Substring(lastSlash + 1, pathToFile.Length - lastSlash - 1);

		if (openFileCallBack != null) {
			openFileCallBack(pathToFile);
		}

		openFileCallBack = null;

		uiCamera.enabled = true;
		uiScreenshotCamera.enabled = true;
	}
	
	/// <summary>
	/// An empty or null path skips the callback; the cameras are restored in either case.
	/// </summary>
	void OpenFolder(string pathToFolder) {
		if (!String.IsNullOrEmpty(pathToFolder)) {
			int lastSlash = pathToFolder.LastIndexOf (pathChar);
			string folderName = "Selected folder: " + pathToFolder.Substring (lastSlash + 1, pathToFolder.Length - lastSlash - 1);

			if (openFolderCallBack != null) {
				openFolderCallBack (pathToFolder);
			}

			openFolderCallBack = null;
		}

		uiCamera.enabled = true;
		uiScreenshotCamera.enabled = true;
	}

	/// <summary>
	/// Writes each game, then stores the list of names in the globals file. Load reads games back
	/// by these names, so a game absent from games at this point is no longer listed.
	/// </summary>
	public void Save() {
		gameNames.Clear();
		foreach (GameClass currentGame in games) {
			currentGame.Save();
			gameNames.Add(currentGame.gameName);
		}

		ES2.Save(gameNames, System.IO.Path.Combine(Application.persistentDataPath, "globals"));
	}
	
	/// <summary>
	/// Returns with nothing loaded if there is no globals file. Games whose Load reports failure
	/// are left out of games, and updateUniqueIDs then assigns new IDs to all loaded games and
	/// cards.
	/// </summary>
	public void Load() {
		if (!ES2.Exists(System.IO.Path.Combine(Application.persistentDataPath, "globals"))) {
			return;
		}

		gameNames = ES2.LoadList<string>(System.IO.Path.Combine(Application.persistentDataPath, "globals"));

		foreach (string currentGameName in gameNames) {
			GameClass tempGameClass = new GameClass();
			tempGameClass.gameName = currentGameName;
			tempGameClass.Load();
			if (tempGameClass.loadedSuccessfully) {
				games.Add(tempGameClass);
			}
		}

		updateUniqueIDs();

		loadedSuccessfully = true;
	}
}

/*
 * Drives the game editor scene through scripted commands and checks the games, cards, files and
 * widgets that result. Each test runs commands through Run: calling a method on a named object,
 * typing into inputs, ticking toggles, answering the file window with pick or cancel, and running
 * frames. It then asserts on the editor's game list, on the tiles in the grids, on which panels
 * are shown and on files in the data folder. Restart checks that what was saved is read back on
 * the next start. Grid tiles are named after their game or card with SGH or SCH appended.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : SceneTest
{
	[Fact]
	public void FirstStartInstallsTheDefaultGamesAndEveryStartLoadsAllGames()
	{
		// A fresh start holds the two default games in this order; Wolfnight has eight cards and
		// its own game_ file. After a game is added and saved, Restart reads back all three, the
		// new one last.
		Assert.Equal(new[] { "New Players Wolfnight", "Wolfnight" }, scene.editor.games.Select(d => d.gameName));
		Assert.Equal(8, scene.editor.games[1].cards.Count);
		Assert.True(File.Exists(Path.Combine(dataFolder, "game_Wolfnight")));
		Run("call CustomGameHolder addNewGame", "call CustomGameHolder Save");
		Restart();
		Assert.Equal(new[] { "New Players Wolfnight", "Wolfnight", "New Game 1" }, scene.editor.games.Select(d => d.gameName));
	}

	[Fact]
	public void ListsAllGamesInTheGrid()
	{
		Run("call CustomGameHolder updateEditConfig");
		// Each game gets one tile named after the game plus SGH, while the tile's label shows the
		// bare name.
		Assert.Equal(new[] { "New Players WolfnightSGH", "WolfnightSGH" }, Tiles("AllGamesGrid"));
		Assert.Equal("Wolfnight", Obj("WolfnightSGH").GetComponentInChildren<UILabel>().text);
		Run("call CustomGameHolder guiRemoveAllSingleGames");
		Assert.Empty(Tiles("AllGamesGrid"));
	}

	[Fact]
	public void CreatesGamesNamedNewGameN()
	{
		Run("call CustomGameHolder addNewGame", "call CustomGameHolder addNewGame");
		Assert.Equal(new[] { "New Game 1SGH", "New Game 2SGH" }, Tiles("AllGamesGrid"));
		Assert.Equal("New Game 2", scene.editor.games.Last().gameName);
	}

	[Fact]
	public void OpensAGameWithItsCards()
	{
		// Opening a tile fills GameEditor from that game: name, description, the default picture
		// because none was chosen, and one tile per card in the game's card order.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH");
		Assert.True(Shown("GameEditor"));
		Assert.Equal("Wolfnight", Input("GameName"));
		Assert.StartsWith("The full deck", Input("GameDescription"));
		Assert.Same(scene.editor.defaultGameTexture, Obj("GamePic").GetComponent<UITexture>().mainTexture);
		Assert.Equal(new[] { "Villager", "Werewolf", "Seer", "Doctor", "Witch", "Minion", "Hunter", "Tanner" }.Select(d => d + "SCH"), Tiles("AllCardsGrid"));
	}

	[Fact]
	public void SavesTheGameEditorAndKeepsItAfterARestart()
	{
		// Saving strips the apostrophe and the exclamation mark, so the game is stored as Nights
		// Watch, and the file under its old name is gone. Restart then reads back the description,
		// the 20-pixel-wide picked picture and all eight cards.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH",
			"type GameName \"Night's Watch!\"", "type GameDescription \"Long nights\"",
			"call GamePic selectCustomTexture", "pick \"" + Picture() + "\"", "call CustomGameHolder saveEditGameMenu");
		Assert.False(Shown("GameEditor"));
		Assert.Equal("Nights Watch", Obj("Nights WatchSGH").GetComponentInChildren<UILabel>().text);
		Assert.False(File.Exists(Path.Combine(dataFolder, "game_Wolfnight")));
		Restart();
		GameClass game = scene.editor.games.Single(d => d.gameName == "Nights Watch");
		Assert.Equal(("Long nights", 20, 8), (game.gameDescription, game.gameTexture.width, game.cards.Count));
	}

	[Fact]
	public void RenamedGamesAndCardsAreCleanedAndNeverClash()
	{
		// The asterisk is dropped, and the result clashes with Wolfnight regardless of case, so it
		// is stored with the suffix 1.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu \"New Players WolfnightSGH\"",
			"type GameName \"wolf*night\"", "call CustomGameHolder saveEditGameMenu true");
		Assert.Equal("wolfnight 1", scene.editor.games[0].gameName);
		// Both added cards start as New Card 1, because the first was renamed before the second
		// was added. seer? loses its question mark and clashes with Seer, giving seer 1; a plain
		// seer then gives seer 2.
		Run("call CustomGameHolder addNewCard \"New Players WolfnightSGH\"", "call CustomGameHolder updateEditCardPlaymaker \"New Card 1SCH\"",
			"type CardTitle \"seer?\"", "call CustomGameHolder saveEditCardMenu",
			"call CustomGameHolder addNewCard \"New Players WolfnightSGH\"", "call CustomGameHolder updateEditCardPlaymaker \"New Card 1SCH\"",
			"type CardTitle \"seer\"", "call CustomGameHolder saveEditCardMenu");
		Assert.Equal(new[] { "Villager", "Werewolf", "Seer", "Doctor", "seer 1", "seer 2" }, scene.editor.games[0].cards.Select(d => d.cardName));
	}

	[Fact]
	public void DeletesAGameForGood()
	{
		// Deleting removes the tile and the game's file at once, so Restart loads only the other
		// default game.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH", "call CustomGameHolder deleteEditGameMenu");
		Assert.Equal(new[] { "New Players WolfnightSGH" }, Tiles("AllGamesGrid"));
		Assert.False(File.Exists(Path.Combine(dataFolder, "game_Wolfnight")));
		Restart();
		Assert.Equal("New Players Wolfnight", scene.editor.games.Single().gameName);
	}

	[Fact]
	public void CreatesCardsNamedNewCardN()
	{
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH",
			"call CustomGameHolder addNewCard WolfnightSGH", "call CustomGameHolder addNewCard WolfnightSGH");
		// The new cards' tiles come after Wolfnight's eight existing ones.
		Assert.Equal(new[] { "New Card 1SCH", "New Card 2SCH" }, Tiles("AllCardsGrid").Skip(8));
		Assert.Equal("New Card 2", scene.editor.games[1].cards.Last().cardName);
	}

	[Fact]
	public void OpensACardInTheCardEditor()
	{
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH", "call CustomGameHolder updateEditCardPlaymaker SeerSCH");
		// The Seer opens with cost 7, special and not staple, with Goes First At Night ticked and
		// shown. For the staple Villager both night options are hidden.
		Assert.Equal(("Seer", "7", true, false), (Input("CardTitle"), Input("Cost"), Ticked("IsSpecial"), Ticked("IsStaple")));
		Assert.StartsWith("Wakes first", Input("CardDescription"));
		Assert.True(Ticked("Goes First At Night") && Shown("Goes First At Night") && !Ticked("Goes Last At Night"));
		Assert.Same(scene.editor.defaultCardTexture, Obj("CardBGHolder").GetComponentInChildren<UITexture>().mainTexture);
		Run("call CustomGameHolder updateEditCardPlaymaker VillagerSCH");
		Assert.True(Ticked("IsStaple"));
		Assert.False(Shown("Goes First At Night") || Shown("Goes Last At Night"));
	}

	[Fact]
	public void SavesTheCardEditorAndKeepsItAfterARestart()
	{
		// Hunter, the seventh card, is renamed Trapper and given a non-numeric cost. Tanner's cost
		// is then cleared, and saveEditGameMenu writes both edits for Restart to read back.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH", "call CustomGameHolder Save",
			"call CustomGameHolder updateEditCardPlaymaker HunterSCH", "type CardTitle Trapper", "type CardDescription Traps",
			"type Cost abc", "tick IsStaple on", "tick IsSpecial on", "tick \"Goes Last At Night\" on",
			"call EditCardTexture selectCustomTexture", "pick \"" + Picture() + "\"", "call CustomGameHolder saveEditCardMenu");
		Assert.Equal("Trapper", Obj("TrapperSCH").GetComponentInChildren<UILabel>().text);
		Run("call CustomGameHolder updateEditCardPlaymaker TannerSCH", "type Cost \"\"", "call CustomGameHolder saveEditCardMenu", "call CustomGameHolder saveEditGameMenu");
		Restart();
		CardClass card = scene.editor.games[1].cards[6];
		// A cost of abc and an empty cost are both stored as 0, and ticking Goes Last At Night
		// leaves wakesUpFirst false.
		Assert.Equal(("Trapper", "Traps", 0, true, true, true, false, 20), (card.cardName, card.cardDescription, card.value, card.isStaple, card.special, card.wakesUpLast, card.wakesUpFirst, card.cardTexture.width));
		Assert.Equal(0, scene.editor.games[1].cards[7].value);
	}

	[Fact]
	public void DeletesACardAndLeavesTheRestOfItsGameWhole()
	{
		// Deleting the Seer closes CardEditor and drops its tile. After saving, the later cards
		// move up one, so index 3 is the Witch, with its value and flags unchanged.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH",
			"call CustomGameHolder updateEditCardPlaymaker SeerSCH", "call CustomGameHolder deleteEditCardMenu");
		Assert.False(Shown("CardEditor"));
		Assert.DoesNotContain("SeerSCH", Tiles("AllCardsGrid"));
		Run("call CustomGameHolder saveEditGameMenu");
		Restart();
		GameClass game = scene.editor.games[1];
		Assert.Equal(new[] { "Villager", "Werewolf", "Doctor", "Witch", "Minion", "Hunter", "Tanner" }, game.cards.Select(d => d.cardName));
		Assert.Equal((4, true, true), (game.cards[3].value, game.cards[3].special, game.cards[3].wakesUpLast));
		Assert.StartsWith("The full deck", game.gameDescription);
	}

	[Fact]
	public void GoesFirstAndGoesLastExcludeEachOtherAndShowOnlyForSpecialCards()
	{
		// Ticking one night option and calling its click handler unticks the other. Clearing
		// IsSpecial hides both options; ticking it again shows them, with Goes First At Night
		// ticked.
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH", "call CustomGameHolder updateEditCardPlaymaker SeerSCH",
			"tick \"Goes Last At Night\" on", "call CustomGameHolder onGoesLastAtNightClicked");
		Assert.False(Ticked("Goes First At Night"));
		Run("tick \"Goes First At Night\" on", "call CustomGameHolder onGoesFirstAtNightClicked");
		Assert.False(Ticked("Goes Last At Night"));
		Run("tick IsSpecial off", "call CustomGameHolder onSpecialCheckboxChanged");
		Assert.False(Shown("Goes First At Night") || Shown("Goes Last At Night"));
		Run("tick IsSpecial on", "call CustomGameHolder onSpecialCheckboxChanged");
		Assert.True(Shown("Goes First At Night") && Ticked("Goes First At Night"));
	}

	[Fact]
	public void PicksACustomPictureThroughTheFileWindow()
	{
		// A .txt file matches none of png, jpg or jpeg, so the pick is refused and the window
		// stays open. The save called while the window was open leaves CardEditor shown.
		string text = Path.Combine(dataFolder, "notes.txt");
		File.WriteAllText(text, "not a picture");
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH", "call CustomGameHolder updateEditCardPlaymaker SeerSCH",
			"call EditCardTexture selectCustomTexture", "call CustomGameHolder saveEditCardMenu", "pick \"" + text + "\"");
		Assert.True(scene.editor.isFileBrowserOpen());
		Assert.Equal(new[] { "png", "jpg", "jpeg" }, scene.fileBrowser.extensions);
		Assert.True(Shown("CardEditor"));
		// A picture closes the window and marks the texture as custom, and opening another card
		// clears the mark. The saved Seer, cards[2] of Wolfnight, keeps the 20-pixel-wide picture.
		Run("pick \"" + Picture() + "\"");
		Assert.False(scene.editor.isFileBrowserOpen());
		Assert.True(Obj("CardEditor").GetComponent<EditCardTexture>().customTextureSelected);
		Assert.Equal(20, Obj("CardBGHolder").GetComponentInChildren<UITexture>().mainTexture.width);
		Run("call CustomGameHolder saveEditCardMenu", "call CustomGameHolder updateEditCardPlaymaker DoctorSCH");
		Assert.False(Obj("CardEditor").GetComponent<EditCardTexture>().customTextureSelected);
		Assert.Equal(20, scene.editor.games[1].cards[2].cardTexture.width);
	}

	[Fact]
	public void ExportsThenImportsAGameUnderAFreeName()
	{
		// Export writes the game as its name plus .vlw, with the typed description though the
		// editor was not saved. Each import of that file takes the next free name, Wolfnight 2 and
		// then Wolfnight 3, with all eight cards.
		string folder = Directory.CreateDirectory(Path.Combine(dataFolder, "export")).FullName;
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu WolfnightSGH",
			"type GameDescription Exported", "call CustomGameHolder exportGame", "pick \"" + folder + "\"");
		string file = Path.Combine(folder, "Wolfnight.vlw");
		Assert.True(File.Exists(file));
		Run("call CustomGameHolder importGame", "pick \"" + file + "\"", "call CustomGameHolder importGame", "pick \"" + file + "\"");
		Assert.Equal(new[] { "Wolfnight 2", "Wolfnight 3" }, scene.editor.games.Skip(2).Select(d => d.gameName));
		Assert.Equal(("Exported", 8), (scene.editor.games[2].gameDescription, scene.editor.games[2].cards.Count));
		Assert.Contains("Wolfnight 3SGH", Tiles("AllGamesGrid"));
		Run("call CustomGameHolder Save");
		Restart();
		Assert.Equal("Seer", scene.editor.games[3].cards[2].cardName);
	}

	[Fact]
	public void ExportsOneImageOfEachCardTrimmedToTheCard()
	{
		// New Players Wolfnight has four cards, and one PNG named after each card is written.
		// ExportBlocker and ExportLogo show during the export and are gone after 50 frames,
		// leaving GameEditor open and CardEditor closed.
		string folder = Directory.CreateDirectory(Path.Combine(dataFolder, "images")).FullName;
		Run("call CustomGameHolder updateEditConfig", "call CustomGameHolder updateEditGameMenu \"New Players WolfnightSGH\"",
			"call CustomGameHolder updateEditCardPlaymaker SeerSCH", "call EditCardTexture selectCustomTexture", "pick \"" + Picture() + "\"",
			"call CustomGameHolder saveEditCardMenu", "call CustomGameHolder exportCardImages", "pick \"" + folder + "\"");
		Assert.True(Shown("ExportBlocker") && Shown("ExportLogo"));
		Run("frames 50");
		Assert.False(Shown("ExportBlocker") || Shown("ExportLogo") || Shown("CardEditor"));
		Assert.True(Shown("GameEditor"));
		Assert.Equal(new[] { "Doctor.png", "Seer.png", "Villager.png", "Werewolf.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(d => d));
		Texture2D seer = Png(Path.Combine(folder, "Seer.png"));
		Texture2D villager = Png(Path.Combine(folder, "Villager.png"));
		// Each image is 1069 pixels high, but its width depends on the card. The Seer with the
		// custom picture is 713 wide and red at both far corners; the default Villager is 764.
		Assert.Equal((713, 1069), (seer.width, seer.height));
		Assert.Equal((764, 1069), (villager.width, villager.height));
		Assert.Equal(Color.red, seer.GetPixel(0, 0));
		Assert.Equal(Color.red, seer.GetPixel(712, 1068));
		Assert.Equal(0.9f, villager.GetPixel(0, 0).r, 2);
		// A card whose red matches the background all along the scanned row has no edge to find: it is not trimmed sideways.
		scene.editor.screenshotCamera.backgroundColor = Color.red;
		Run("call CustomGameHolder exportCardImages", "pick \"" + folder + "\"", "frames 50");
		Assert.False(Shown("ExportBlocker"));
		seer = Png(Path.Combine(folder, "Seer.png"));
		villager = Png(Path.Combine(folder, "Villager.png"));
		// With the red background the Seer comes out 1903 wide, while the Villager stays at 764.
		Assert.Equal((1903, 1069), (seer.width, seer.height));
		Assert.Equal((764, 1069), (villager.width, villager.height));
	}

	[Fact]
	public void SizesTheScreenAndTheFileWindow()
	{
		// setHugeAndroidResolution sets the screen to 1920 by 1152, and the file window opened by
		// importGame takes that size.
		Run("call CustomGameHolder setHugeAndroidResolution");
		Assert.Equal((1920, 1152), (Screen.width, Screen.height));
		Run("call CustomGameHolder importGame");
		Assert.Equal((1920f, 1152f), (scene.fileBrowser.windowSize.x, scene.fileBrowser.windowSize.y));
		// After the screen changes to 1001 by 1501, the window follows within 60 frames and ends
		// at 1000 by 1500, with dragging off.
		Screen.SetResolution(1001, 1501, true);
		Run("frames 60");
		Assert.Equal((1000f, 1500f), (scene.fileBrowser.windowSize.x, scene.fileBrowser.windowSize.y));
		Assert.False(scene.fileBrowser.allowWindowDrag);
		// Cancel closes the file window. After setAndroidResolution the browser's original
		// resolution is 1920 by 1080.
		Run("cancel", "call CustomGameHolder setAndroidResolution");
		Assert.False(scene.editor.isFileBrowserOpen());
		Assert.Equal((1920, 1080), (scene.fileBrowser.originalWidth, scene.fileBrowser.originalHeight));
	}
}

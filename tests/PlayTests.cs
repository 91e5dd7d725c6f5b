/*
 * Plays the game screens through command lines and checks labels, tiles and visibility: choosing a
 * game, building a deck by hand or at random, dealing, the night script, the day status, deaths
 * and resurrections, game over, the round timer, the vote countdown, themes and menus. Most tests
 * first call Play to open a game and add roles. They then call PlayGameScript steps in the order
 * the game needs, such as startGame before firstRoundCleanup and triggerRoundEnd. A second class
 * builds the scene at 1024x768 to check the square layout.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
	/// <summary>
	/// Both Werewolf entries become one grouped night line and two numbered tiles, Werewolf10SCS
	/// and Werewolf11SCS.
	/// </summary>
	static readonly string[] deck = { "Witch", "Werewolf", "Werewolf", "Hunter", "Seer", "Villager" };

	[Fact]
	public void ChoosesAGameToPlayAndGoesBack()
	{
		Run("call PlayGameScript populateGameSelect");
		Assert.Equal(new[] { "New Players WolfnightSGH", "WolfnightSGH" }, Tiles("GameSelectGrid"));
		Run("call PlayGameScript populatePlayerSelect WolfnightSGH");
		Assert.False(Shown("GameSelect"));
		Assert.Equal("Wolfnight", Text("GameNameLabel"));
		Assert.Equal(8, Tiles("DeckHolder").Length);
		// Adding a role and then leaving player select must clear both the deck and the confirmed
		// cards, so nothing carries over into the next game.
		Run("call PlayGameScript addPlayerPlaymaker SeerSCS", "call PlayGameScript depopulatePlayerSelectPlaymaker");
		Assert.True(Shown("GameSelect") && !Shown("PersonSelect"));
		Assert.Empty(Tiles("DeckHolder"));
		Assert.Empty(Tiles("ConfHolder"));
		Run("call PlayGameScript depopulateGameSelect", "call PlayGameScript activatePersonSelect true");
		Assert.Empty(Tiles("GameSelectGrid"));
		Assert.True(Shown("PersonSelect") && !Shown("GameSelect"));
	}

	[Fact]
	public void BuildsTheDeckByHandWithABalanceWarning()
	{
		Play("Wolfnight", "Werewolf", "Werewolf", "Villager", "Villager");
		// Duplicates are grouped as (x2). The -10 balance fits Werewolf -6 and Villager +1, since
		// the three-player random deck below gives 2*1 - 6 = -4 and this deck gives 2*(-6) + 2*1 =
		// -10.
		Assert.Equal(("(x2) Werewolf", "x2", "4", "-10"), (Text("WerewolfCCS/Label"), Text("WerewolfSCS/Number"), Text("NumPlayers/Label"), Text("Balance/Label")));
		Assert.False(Shown("Balance/Border"));
		// A third Villager brings the balance to -9, which turns the warning border on and colors
		// the number red; adding a Seer then turns the border off.
		Run("call PlayGameScript addPlayerPlaymaker VillagerSCS");
		Assert.True(Obj("Balance/Border").activeSelf);
		Assert.Equal(Color.red, scene.play.balanceNumberIndicator.color);
		Run("call PlayGameScript addPlayerPlaymaker SeerSCS");
		Assert.False(Obj("Balance/Border").activeSelf);
		// This leaves three Villagers. When a role's count reaches zero, its confirmed tile goes
		// away and its number label becomes empty.
		Run("call PlayGameScript removePlayerPlaymaker SeerSCS", "call PlayGameScript removePlayerPlaymaker WerewolfSCS", "call PlayGameScript removePlayerPlaymaker WerewolfSCS");
		Assert.DoesNotContain("WerewolfCCS", Tiles("ConfHolder"));
		Assert.Equal("", Text("WerewolfSCS/Number"));
		Assert.Equal("3", scene.play.playerNumberIndicator.text);
	}

	[Fact]
	public void ShowsARolesDescriptionAndValue()
	{
		Play("Wolfnight");
		Run("call PlayGameScript setupCardDescription WitchSCS");
		Assert.Equal(("", "Witch - Value: 4"), (Text("InitialDescription"), Text("DescriptionTitle")));
		Assert.StartsWith("Wakes last", Text("Description"));
		// Only the selected card's border is active, and choosing another card turns the previous
		// border off.
		Assert.True(Obj("WitchSCS/Border").activeSelf);
		Run("call PlayGameScript setupCardDescription SeerSCS");
		Assert.False(Obj("WitchSCS/Border").activeSelf);
	}

	[Fact]
	public void RandomDeckHasTheAskedPlayerCountAndIsBalancedFromTheStaples()
	{
		Play("Wolfnight");
		Assert.True(scene.play.isRandomizationPossible());
		// Both non-numeric and zero counts are rejected: the prompt closes and no cards are
		// confirmed.
		foreach (string bad in new[] { "abc", "0" })
		{
			Run("call RandomizePrompt SetActive true", "type PlayerCount " + bad, "call PlayGameScript randomizePlayerSelect");
			Assert.False(Shown("RandomizePrompt"));
			Assert.Empty(Tiles("ConfHolder"));
		}
		// Three players get only staple roles: two Villagers and one Werewolf, for a balance of
		// -4.
		Run("call RandomizePrompt SetActive true", "type PlayerCount 3", "call PlayGameScript randomizePlayerSelect");
		Assert.Equal(new[] { "VillagerCCS", "WerewolfCCS" }, Tiles("ConfHolder"));
		Assert.Equal(("(x2) Villager", "-4"), (Text("VillagerCCS/Label"), scene.play.balanceNumberIndicator.text));
		Run("call RandomizePrompt SetActive true", "type PlayerCount 8", "call PlayGameScript randomizePlayerSelect");
		Assert.Equal("8", scene.play.playerNumberIndicator.text);
		// At eight players, exactly two tiles are roles other than Villager and Werewolf.
		Assert.Equal(2, Tiles("ConfHolder").Count(d => d != "VillagerCCS" && d != "WerewolfCCS"));
		// The newly added custom game, opened by its default name, must report that randomization
		// is not possible.
		Run("call PlayGameScript depopulatePlayerSelectPlaymaker", "call CustomGameHolder addNewGame");
		Play("New Game 1");
		Assert.False(scene.play.isRandomizationPossible());
	}

	[Fact]
	public void DealsEachPlayerTheirCardInTurn()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript setupCardDistribution");
		Assert.Equal("PLAYER 1\n\nPress here to see your card", Text("DigitalDistribution/Description"));
		string[] dealt = new string[6];
		for (int i = 0; i < 6; i++)
		{
			// The Next Player button shows for the first five players and AllDone only for the
			// sixth.
			Assert.Equal(i < 5, Shown("Next Player"));
			Assert.Equal(i == 5, Shown("AllDone"));
			Run("call PlayGameScript showCurrentCard");
			Assert.False(Shown("DigitalDistribution") || Shown("TimerTopPanel"));
			dealt[i] = Input("CardTitle");
			Run("call PlayGameScript hideCurrentCard");
			Assert.False(Shown("CardEditor"));
			// The counter reports cards left after each of the first five increments and false
			// after the sixth.
			Assert.Equal(i < 5, scene.play.incrementDistributionCardsAndCheckIfAnyAreLeft());
		}
		// The sorted comparison lets the order be shuffled but requires every role to be dealt
		// exactly once.
		Assert.Equal(deck.OrderBy(d => d), dealt.OrderBy(d => d));
	}

	[Fact]
	public void RunsTheOpeningNightScriptInWakingOrder()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame");
		Assert.True(scene.play.isItFirstRound() && scene.play.isItNight() && scene.play.isMoreThanOneCard());
		Assert.False(scene.play.isCurrentDescriptionCardClickable());
		Assert.True(Shown("Next") && !Shown("Finished"));
		// The first night introduces each role in turn: Seer, the grouped Werewolves, Hunter, then
		// Witch, between the village sleep and wake lines. NightLines keeps stepping until no
		// instruction is left.
		Assert.Equal(new[] {
			"Village go to sleep!",
			"The Seer please wake up and look at me so I know who you are.", "Seer go to sleep.",
			"The 2 Werewolf(s) please wake up and look at me and each other so everyone knows each other.", "Werewolf(s) go to sleep.",
			"The Hunter please wake up and look at me so I know who you are.", "Hunter go to sleep.",
			"The Witch please wake up and look at me so I know who you are.", "Witch go to sleep.",
			"Village wake up!" }, NightLines());
		Assert.True(Shown("Finished") && !Shown("Next"));
		// Stepping back one instruction from the end returns to the Witch line, which makes the
		// description card clickable and opens the Witch card in the editor.
		Run("call PlayGameScript showPreviousRoundDescription");
		Assert.True(Shown("Next") && !Shown("Finished"));
		Assert.Equal("Witch go to sleep.", Text("Description"));
		Assert.True(scene.play.isCurrentDescriptionCardClickable());
		Run("call PlayGameScript showCurrentDescriptionCard");
		Assert.Equal("Witch", Input("CardTitle"));
		Run("call PlayGameScript hideCurrentDescriptionCard");
		Assert.True(Shown("RoundDescriptions") && !Shown("CardEditor"));
	}

	[Fact]
	public void FirstDayShowsWhoLivesAndTheStatus()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame", "call PlayGameScript firstRoundCleanup");
		Assert.False(scene.play.isItNight());
		Assert.True(Shown("PlayStatus") && !Shown("RoundDescriptions"));
		// The day panel shows six active players, round 1, a balance of 3 and a decrement counter
		// of 3.
		Assert.Equal(new[] { "6", "1", "3", "3" }, new[] { "ActivePlayers", "Round Number", "Balance", "DecrementCounter" }.Select(d => Text("PlayStatus/" + d + "/Number")));
		Run("call PlayGameScript showNonDeadPlayers");
		Assert.Equal(new[] { "Witch10SCS", "Werewolf10SCS", "Werewolf11SCS", "Hunter10SCS", "Seer10SCS", "Villager10SCS" }, Tiles("NonDeadGrid"));
		// Marking the Witch dead leaves five players and moves the balance from 3 to -1, a change
		// of 4, which is the Witch's value shown in the description test.
		Run("call PlayGameScript deadPlayerSelectClicked Witch10SCS", "call PlayGameScript updatePlayScreenStatus");
		Assert.True(scene.timer.isTimerRunning());
		Assert.Equal(("5", "3", "-1"), (Text("ActivePlayers/Number"), Text("DecrementCounter/Number"), Text("PlayStatus/Balance/Number")));
	}

	[Fact]
	public void RoundEndMarksTheDeadAndTheNextNightCallsOnlyTheLiving()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame", "call PlayGameScript firstRoundCleanup", "call PlayGameScript triggerRoundEnd");
		Assert.True(Shown("NonDeadSelect") && !Shown("PlayStatus"));
		Assert.Equal("Did someone die?", Text("Title"));
		// Hunter is clicked twice, which toggles it back to alive, so only the Seer and one
		// Werewolf die; the grid check below still lists Hunter.
		Run("call PlayGameScript deadPlayerSelectClicked Seer10SCS", "call PlayGameScript deadPlayerSelectClicked Werewolf11SCS", "call PlayGameScript deadPlayerSelectClicked Hunter10SCS", "call PlayGameScript deadPlayerSelectClicked Hunter10SCS");
		Run("call PlayGameScript roundEndFollowUp");
		// Later nights give only living roles an action line. The dead Seer gets none, and the
		// Hunter, though alive, gets none either.
		Assert.Equal(new[] {
			"Village go to sleep!",
			"The remaining Werewolf please wake up and perform their action!", "Werewolf go to sleep.",
			"The Witch please wake up and perform their action!", "Witch go to sleep.",
			"Village wake up!" }, NightLines());
		Run("call PlayGameScript triggerRoundEnd");
		// Only the four survivors are listed, in deck order.
		Assert.Equal(new[] { "Witch10SCS", "Werewolf10SCS", "Hunter10SCS", "Villager10SCS" }, Tiles("NonDeadGrid"));
		Run("call PlayGameScript guiRemoveAllNonDeadPlayerCards");
		Assert.Empty(Tiles("NonDeadGrid"));
	}

	[Fact]
	public void ExtrasResurrectAPlayerOrMarkADeathByHand()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame", "call PlayGameScript firstRoundCleanup", "call PlayGameScript openPlayExtrasMenu");
		Assert.True(Shown("PlayExtras") && !Shown("PlayStatus"));
		Run("call PlayGameScript closePlayExtrasMenu");
		Assert.True(Shown("PlayStatus") && !Shown("PlayExtras"));
		// Marking a death by hand from the extras menu leaves five players. The resurrect menu
		// then lists only the dead Hunter, and clicking it brings the count back to six.
		Run("call PlayGameScript openPlayExtrasMenu", "call PlayGameScript openDeadMenuManually",
			"call PlayGameScript deadPlayerSelectClicked Hunter10SCS", "call PlayGameScript closeResurrectMenu");
		Assert.Equal("5", Text("ActivePlayers/Number"));
		Run("call PlayGameScript openPlayExtrasMenu", "call PlayGameScript openResurrectMenu");
		Assert.Equal("Did someone resurrect?", Text("Title"));
		Assert.Equal(new[] { "Hunter10SCS" }, Tiles("NonDeadGrid"));
		Run("call PlayGameScript deadPlayerSelectClicked Hunter10SCS", "call PlayGameScript closeResurrectMenu");
		Assert.True(Shown("PlayStatus") && !Shown("NonDeadSelect"));
		Assert.Equal("6", Text("ActivePlayers/Number"));
	}

	[Fact]
	public void GameOverResetsEverything()
	{
		Play("Wolfnight", deck);
		// Reaching gameOver from a game in progress, with the timer reset first, checks the reset
		// from a real play state.
		Run("call PlayGameScript startGame", "call PlayGameScript firstRoundCleanup", "call PlayGameScript manualTimerReset", "call PlayGameScript gameOver");
		Assert.False(scene.timer.isTimerRunning());
		Assert.False(scene.play.isMoreThanOneCard());
		Assert.Empty(Tiles("GameSelectGrid"));
		Assert.Empty(Tiles("DeckHolder"));
		Assert.False(Shown("GameSelect") || Shown("PersonSelect"));
		Assert.True(Shown("DayTheme") && !Shown("NightTheme"));
	}

	[Fact]
	public void RoundTimerPlaysPausesAndResets()
	{
		Run("call TimerControl toggleTimer");
		Assert.True(scene.timer.isTimerRunning());
		Assert.Equal("Buttons_Pause", Obj("PlayPause").GetComponent<UISprite>().spriteName);
		// Setting the start 3725 seconds back gives 3600 + 120 + 5 seconds, so after one frame the
		// clock reads 01:02:05.
		typeof(TimerControl).GetField("startTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene.timer, DateTime.Now.AddSeconds(-3725));
		Run("frames 1");
		Assert.Equal("01:02:05", Text("Clock"));
		Run("call TimerControl toggleTimer");
		// Pausing changes both the sprite and the button's normal sprite to Buttons_Next.
		Assert.Equal(("Buttons_Next", "Buttons_Next"), (Obj("PlayPause").GetComponent<UISprite>().spriteName, Obj("PlayPause").GetComponent<UIButton>().normalSprite));
		Run("call TimerControl resetTimer");
		Assert.Equal("00:00:00", Text("Clock"));
		Assert.False(scene.timer.isTimerRunning());
		Run("call TimerControl triggerRoundStart");
		Assert.True(scene.timer.isTimerRunning());
		// Calling triggerRoundStart while the timer is running leaves it running instead of
		// toggling it off.
		Run("call TimerControl triggerRoundStart");
		Assert.True(scene.timer.isTimerRunning());
	}

	[Fact]
	public void EachVoteIntervalLowersTheVotesNeededWithASoundAndAHighlight()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame", "call PlayGameScript firstRoundCleanup", "call PlayGameScript manualTimerReset", "call TimerControl ToggleTimerMenu");
		Assert.True(Shown("BigTimer") && !Shown("SmallTimer"));
		Assert.Equal("00:10:00", Text("Interval"));
		Run("call TimerControl add5Min", "call TimerControl sub30Sec");
		Assert.Equal("00:14:30", Text("Interval"));
		// 14:30 minus three 5-minute steps would fall below zero; ending at 00:00:30 after adding
		// 30 seconds shows the interval stops at zero.
		Run("call TimerControl sub5Min", "call TimerControl sub5Min", "call TimerControl sub5Min", "call TimerControl add30Sec");
		Assert.Equal("00:00:30", Text("Interval"));
		// With a 30-second interval, 61 seconds spans two intervals. The adjustment reads -2 and
		// the counter drops from 3 to 1.
		typeof(TimerControl).GetField("startTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene.timer, DateTime.Now.AddSeconds(-61));
		Run("frames 2");
		Assert.Equal("-2", Text("VoteAdjustment"));
		Assert.Equal("1", Text("DecrementCounter/Number"));
		Assert.True(Obj("DecrementCounter/Border").activeSelf);
		Assert.Contains("Playing sound: vote countdown", output.ToString());
		// Once the interval is zero, the adjustment reads 0.
		Run("call TimerControl sub5Min", "frames 2");
		Assert.Equal(("00:00:00", "0"), (Text("Interval"), Text("VoteAdjustment")));
		Run("call TimerControl ToggleTimerMenu");
		Assert.True(Shown("SmallTimer") && !Shown("BigTimer"));
		Assert.Contains("Playing sound: timer shrinks", output.ToString());
	}

	[Fact]
	public void NightAndDayThemesFollowThePlay()
	{
		Play("Wolfnight", deck);
		Run("call PlayGameScript startGame");
		Assert.True(Shown("NightTheme") && !Shown("DayTheme"));
		Run("call PlayGameScript firstRoundCleanup");
		Assert.True(Shown("DayTheme") && !Shown("NightTheme"));
	}

	[Fact]
	public void MenusOpenCloseQuitAndOpenAWebPage()
	{
		Run("call TimerControl toggleGameHolderMenu");
		Assert.True(Shown("GameHolderMenu"));
		Run("call TimerControl toggleGameHolderMenu", "call PlayGameScript openWebsite https://example.org");
		Assert.False(Shown("GameHolderMenu"));
		Assert.Contains("Opening web page: https://example.org", output.ToString());
		// quitApplication is expected to make Execute report false.
		Assert.False(player.Execute("call TimerControl quitApplication"));
	}
}

public class SquareScreenTests : SceneTest
{
	/// <summary>
	/// Passing a 4:3 size sets UNITY_SCREEN before the scene is built, so the square layout is
	/// used.
	/// </summary>
	public SquareScreenTests() : base("1024x768")
	{
	}

	[Fact]
	public void SquareScreensUseTheBackupPlayerSelect()
	{
		Play("Wolfnight", "Seer");
		Assert.True(Shown("PersonSelectSquare") && !Shown("PersonSelect"));
		Assert.Equal(8, Tiles("PersonSelectSquare/DeckHolder").Length);
		Assert.Equal("1", Text("NumPlayers/Label"));
	}
}

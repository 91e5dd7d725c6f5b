/*
 * Runs a card-role party game session: choosing a saved game, building a deck by hand or with a
 * value-balancing randomizer, dealing shuffled cards one player at a time, then alternating night
 * narration with day play while tracking deaths. Shared fields carry state between screens:
 * currentGame is the picked game, currentSelectedCards holds one entry per player whose isDead
 * flags drive counts, narration and the dead/resurrect grid, and currentRound with isNight decide
 * what setRoundDescription builds. Grid items are found by name suffix: SGH for games, SCS for
 * selectors, CCS for summary rows. checkAndDisplayPlayGameAds and interstitialSetup request ads
 * when storeManageScript reports no payment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Linq.Expressions;

public class PlayGameScript : MonoBehaviour
{
	//variables/settings for script+
	public GameObject singleCardSelectorPrefab;
	/// <summary>
	/// Prefab for the summary rows (named with a CCS suffix) that show how many copies of each role
	/// are in the deck.
	/// </summary>
	public GameObject confCardSelectorPrefab;
	public GameObject singleGameHolderPrefab;
	/// <summary>
	/// Supplies the saved games list that populateGameSelect and populatePlayerSelect read, and the
	/// single card view used to reveal a dealt card or a narration card full screen.
	/// </summary>
	public CustomGameHolder CGH;
	public GameObject gameSelectGridObject;
	public GameObject cardSelectGridObject;
	public GameObject cardConfirmGridObject;
	public GameObject nonDeadPlayersGridObject;
	/// <summary>
	/// Screen roots switched on and off with SetActive to move between game select, deck building,
	/// narration, dead/resurrect selection, status, extras and dealing views.
	/// </summary>
	public GameObject guiGameHolderSelect;
	public GameObject guiPersonSelect;
	public GameObject guiRandomizePrompt;
	public GameObject guiNonDeadPlayersSelect;
	public GameObject guiPlayStatus;
	public GameObject guiRoundDescriptions;
	public GameObject guiDigitalDistribution;
	public GameObject guiDigitalDistributionConfirmation;
	public GameObject guiTimerTopPanel;
	public GameObject guiPlayExtras;
	public GameObject guiRoundOverConfirmation;
	/// <summary>
	/// These three, along with guiPersonSelect and the two card grids, are replaced in Start by
	/// their counterparts under backupPersonSelectSquare on 4:3 or narrower screens.
	/// </summary>
	public UILabel playerNumberIndicator;
	public UILabel balanceNumberIndicator;
	public GameObject balanceWarningBorder;
	public GameObject backupPersonSelectSquare;
	public TimerControl timerControl;
	public ThemeSwitch themeSwitch;
	public StoreManageScript storeManageScript;
	/// <summary>
	/// Set in populatePlayerSelect and cleared in gameOver; every card lookup by uniqueID goes
	/// through its cards list, so those lookups need a game to have been picked.
	/// </summary>
	private GameClass currentGame;
	/// <summary>
	/// One entry per player in the deck. Copies of one role share a uniqueID and are told apart
	/// only by their position, and their isDead flags feed every alive and dead count on the play
	/// screens.
	/// </summary>
	private List<CardClass> currentSelectedCards;
	/// <summary>
	/// Shuffled list of the deck's entries used only for dealing; it shares entries with
	/// currentSelectedCards rather than holding its own.
	/// </summary>
	private List<CardClass> currentDistributionCards;
	/// <summary>
	/// 0 until the first night narration is built; roundEndFollowUp builds the narration before
	/// incrementing, so the first night uses round-0 rules and the status then shows round 1.
	/// </summary>
	private int currentRound = 0;
	/// <summary>
	/// Parallel with cardsForCycleInCurrentRound: entry i of that list is the card for narration
	/// line i, or null for lines with no card. Both are read with currentDescriptionIndex, so they
	/// must stay the same length.
	/// </summary>
	private List<string> descriptionsForCycleInCurrentRound = new List<string>();
	private List<CardClass> cardsForCycleInCurrentRound = new List<CardClass>();
	/// <summary>
	/// -1 means no line shown yet; showNextRoundDescription increments before reading, so the first
	/// line shown is index 0.
	/// </summary>
	private int currentDescriptionIndex = -1;
	/// <summary>
	/// Index of the player currently being dealt; it is 0-based, while the on-screen label is
	/// 1-based.
	/// </summary>
	private int currentDistributionIndex = -1;
	/// <summary>
	/// Starts true. When true, setRoundDescription wraps the role lines with the village sleep and
	/// wake lines.
	/// </summary>
	private bool isNight = true;
	/// <summary>
	/// When true, deadPlayerConfirmClicked revives the selected players instead of killing them;
	/// populateDeadPlayers sets it, while closeResurrectMenu and guiRemoveAllNonDeadPlayerCards
	/// clear it.
	/// </summary>
	private bool isResurrectingPlayers;
	/// <summary>
	/// Captured in Start so that depopulatePlayerSelect can restore the hint text that
	/// setupCardDescription blanks.
	/// </summary>
	private string initialDescriptionValue = string.Empty;
	/// <summary>
	/// Source of the random indices for the dealing shuffle and the randomizer's non-staple picks.
	/// </summary>
	private RealRandom random = new RealRandom();

	//Ad stuff

	private GoogleMobileAds.Api.BannerView bannerViewBottom;
	/// <summary>
	/// One banner per screen edge; bannerSetup loads and shows only the one that is asked for.
	/// </summary>
	private GoogleMobileAds.Api.BannerView bannerViewTop;
	private GoogleMobileAds.Api.InterstitialAd interstitial;
	/// <summary>
	/// Labels under guiPlayStatus whose y positions bannerSetup and checkAndDisplayPlayGameAds set,
	/// to leave or close a gap for a banner.
	/// </summary>
	private GameObject guiAdComplete;
	private GameObject guiAdBalance;
	private GameObject guiAdResurrect;
	private GameObject guiAdRoundInProgress;
	/// <summary>
	/// Set when an interstitial is shown and cleared when it closes; playmakerCanIProceedWithoutAds
	/// reads it to hold the flow while the ad is up.
	/// </summary>
	private bool interstitialStillVisible = false;

	/// <summary>
	/// Executed on Playmaker start to initialize base views, screens, and variables
	/// </summary>
	private void Start ()
	{
		//Initialize basic properties
		currentSelectedCards = new List<CardClass> ();
		currentDistributionCards = new List<CardClass> ();
		// Read before the square-layout swap below, so the saved hint text always comes from the
		// original guiPersonSelect.
		UILabel initialDescriptionLabel = guiPersonSelect.transform.Find ("InitialDescription").GetComponent<UILabel> ();
		this.initialDescriptionValue = initialDescriptionLabel.text;
			
		//Get backup person select
		if ((double)Screen.width / Screen.height <= 4.0 / 3.0) {
			// The object is activated only for the swap and is set back afterwards, so its active
			// state after Start is the same as before it.
			bool isSelfActive = gameObject.activeSelf;
			if (!isSelfActive) { //Player select also turned off
				this.gameObject.SetActive (true);
			}
				
			// From here on, every deck-building method works on the square layout's grids and
			// labels, because they all read these fields.
			this.guiPersonSelect = this.backupPersonSelectSquare;
			this.cardSelectGridObject = guiPersonSelect.transform.Find ("DeckHolder").gameObject;
			this.cardConfirmGridObject = guiPersonSelect.transform.Find ("ConfHolder").gameObject;
			this.playerNumberIndicator = guiPersonSelect.transform.Find ("NumPlayers").Find ("Label").GetComponent<UILabel> ();
			this.balanceNumberIndicator = guiPersonSelect.transform.Find ("Balance").Find ("Label").GetComponent<UILabel> ();
			this.balanceWarningBorder = guiPersonSelect.transform.Find ("Balance").Find ("Border").gameObject;
			if (!isSelfActive) { //Player select also turned off
				this.gameObject.SetActive (false);
			}
		}


		// Get Ad stuffs - SETUP IN GUI
		this.guiAdComplete = this.guiPlayStatus.transform.Find ("Complete").gameObject;
		this.guiAdBalance = this.guiPlayStatus.transform.Find ("Balance").gameObject;
		this.guiAdResurrect = this.guiPlayStatus.transform.Find ("Resurrect").gameObject;
		this.guiAdRoundInProgress = this.guiPlayStatus.transform.Find ("RoundInProgress").gameObject;

		//Banner
		this.bannerViewBottom = new GoogleMobileAds.Api.BannerView ("YOUR_BANNER_AD_UNIT_ID", GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
		this.bannerViewTop = new GoogleMobileAds.Api.BannerView ("YOUR_BANNER_AD_UNIT_ID", GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);
		this.bannerViewBottom.AdLoaded += onBannerViewAdLoaded;
		this.bannerViewBottom.AdFailedToLoad += onBannerViewAdFailedToLoad;
		this.bannerViewTop.AdLoaded += onBannerViewAdLoaded;
		this.bannerViewTop.AdFailedToLoad += onBannerViewAdFailedToLoad;

		// Interstitial demand
		interstitial = new GoogleMobileAds.Api.InterstitialAd ("YOUR_INTERSTITIAL_AD_UNIT_ID");
		interstitial.AdClosed += HandleInterstitialClosed;
		// Loading right after creation gives the first ad time to be ready before openInterstitial
		// is called.
		this.interstitialSetup ();
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
	}

	void HandleInterstitialFailedToLoad (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
	{
		UnityEngine.Debug.Log (e.Message);
	}

	/// <summary>
	/// Clears the visibility flag so playmakerCanIProceedWithoutAds lets the flow continue, then
	/// requests the next interstitial.
	/// </summary>
	void HandleInterstitialClosed (object sender, EventArgs e)
	{
		interstitialStillVisible = false;
		this.interstitialSetup ();
	}

	/// <summary>
	/// Shows the preloaded interstitial to unpaid users. If none has loaded yet, nothing happens
	/// and the flag stays false, so the flow is not held.
	/// </summary>
	public void openInterstitial ()
	{
		if (!storeManageScript.hasUserAlreadyPaid ()) {
			if (interstitial.IsLoaded ()) {
				interstitialStillVisible = true;
				interstitial.Show ();
			}
		}
	}

	/// <summary>
	/// Releases the ad views; the null checks cover the case where Start did not run to create
	/// them.
	/// </summary>
	void OnDestroy ()
	{
		if (this.bannerViewBottom != null) {
			this.bannerViewBottom.Destroy ();
		}
		if (this.bannerViewTop != null) {
			this.bannerViewTop.Destroy ();
		}
		if (this.interstitial != null) {
			this.interstitial.Destroy ();
		}
	}

	private void onBannerViewAdLoaded (object sender, EventArgs e)
	{
		print ("AD LOADED.");
	}

	private void onBannerViewAdFailedToLoad (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
	{
		print ("AD FAILED TO LOAD: " + e.Message);
	}

	/// <summary>
	/// Returns false only while an unpaid user's interstitial is on screen; paid users always get
	/// true.
	/// </summary>
	public bool playmakerCanIProceedWithoutAds ()
	{
		if (!storeManageScript.hasUserAlreadyPaid ()) {
			return !interstitialStillVisible;
		}
		return true;
	}

	/// <summary>
	/// Builds a request with the test device and keywords and loads it into the single
	/// interstitial; this is skipped for paid users.
	/// </summary>
	public void interstitialSetup ()
	{
		//Ad request builder/loader for banner (if not)
		if (!storeManageScript.hasUserAlreadyPaid ()) {
			print ("AD CODE: User has not yet paid.-interstitial");
			GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder ()
					.AddTestDevice ("YOUR_TEST_DEVICE_ID") // My Test device
					.AddKeyword ("werewolf")
					.AddKeyword ("board games")
					.AddKeyword ("party games")
					.AddKeyword ("gencon")
					.Build ();
			interstitial.LoadAd (request);
		}
	}

	/// <summary>
	/// Loads and shows the top banner when topOfScreen is true and the bottom one otherwise, then
	/// moves the four status labels to their ad-gap positions. It does not check payment itself;
	/// checkAndDisplayPlayGameAds does that before calling it.
	/// </summary>
	public void bannerSetup (bool topOfScreen)
	{
		//Ad request builder/loader for banner (if not)
		print ("AD CODE: User has not yet paid.");
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder ()
						.AddTestDevice ("YOUR_TEST_DEVICE_ID") // My Test device
						.AddKeyword ("werewolf")
						.AddKeyword ("board games")
						.AddKeyword ("party games")
						.AddKeyword ("gencon")
						.Build ();
		if (!topOfScreen) {
			print ("AD CODE: Requesting ad.");
			this.bannerViewBottom.LoadAd (request);
			print ("AD CODE: Showing ad.");
			this.bannerViewBottom.Show ();
		} else {
			print ("AD CODE: Requesting ad.");
			this.bannerViewTop.LoadAd (request);
			print ("AD CODE: Showing ad.");
			this.bannerViewTop.Show ();
		}

		//Shift labels with top or bottom ads
		this.guiAdComplete.transform.localPosition = new Vector3 (guiAdComplete.transform.localPosition.x, 182f, guiAdComplete.transform.localPosition.z);
		guiAdBalance.transform.localPosition = new Vector3 (guiAdBalance.transform.localPosition.x, 325f, guiAdBalance.transform.localPosition.z);
		guiAdResurrect.transform.localPosition = new Vector3 (guiAdResurrect.transform.localPosition.x, 325f, guiAdResurrect.transform.localPosition.z);
		guiAdRoundInProgress.transform.localPosition = new Vector3 (guiAdRoundInProgress.transform.localPosition.x, 186f, guiAdRoundInProgress.transform.localPosition.z);
	}

	/// <summary>
	/// Paid users get no banner, and the labels are set to the positions that close the gap
	/// instead.
	/// </summary>
	public void checkAndDisplayPlayGameAds (bool topOfScreen)
	{
		//Ad with outer ifs, because if the user has paid, we don't need to run this
		if (!storeManageScript.hasUserAlreadyPaid ()) {
			bannerSetup (topOfScreen);
		} else { // Remove gap for ads
			// These are the no-ad counterparts of bannerSetup's values: Balance and Resurrect go
			// to 143 instead of 325, and RoundInProgress goes to 9 instead of 186.
			this.guiAdComplete.transform.localPosition = new Vector3 (guiAdComplete.transform.localPosition.x, 5f, guiAdComplete.transform.localPosition.z);
			guiAdBalance.transform.localPosition = new Vector3 (guiAdBalance.transform.localPosition.x, 143f, guiAdBalance.transform.localPosition.z);
			guiAdResurrect.transform.localPosition = new Vector3 (guiAdResurrect.transform.localPosition.x, 143f, guiAdResurrect.transform.localPosition.z);
			guiAdRoundInProgress.transform.localPosition = new Vector3 (guiAdRoundInProgress.transform.localPosition.x, 9f, guiAdRoundInProgress.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Hides the banners without destroying them, so a later bannerSetup can load and show them
	/// again.
	/// </summary>
	public void closeAds ()
	{
		if (this.bannerViewBottom != null) {
			this.bannerViewBottom.Hide ();
		}

		if (this.bannerViewTop != null) {
			this.bannerViewTop.Hide ();
		}
	}

	public void activatePersonSelect (bool active)
	{
		this.guiPersonSelect.SetActive (active);
	}
		
	/// <summary>
	/// Polls a flag that timerControl raises when its decrement amount changes, so the sound, the
	/// highlight and the refreshed counts follow each change.
	/// </summary>
	private void Update ()
	{
		//Player count change
		if (timerControl.decrementAmountHasChanged) {
			// Cleared first, so the sound and highlight fire once per change rather than on every
			// frame.
			timerControl.decrementAmountHasChanged = false;
			AudioSource.PlayClipAtPoint (timerControl.decrementAmountChangedSound, this.transform.position);
			//Highlight area
			guiPlayStatus.transform.Find ("DecrementCounter").Find ("Border").gameObject.SetActive (true);
			updateStatusPlayerCount ();
		}
	}

	/// <summary>
	/// Resets the round, the game and the deck, switches to the day theme, and clears the game and
	/// deck grids. If the deck screen was visible, depopulatePlayerSelect(true) turns game select
	/// back on.
	/// </summary>
	public void gameOver ()
	{
		currentRound = 0;
		currentGame = null;
		currentSelectedCards.Clear ();
		descriptionsForCycleInCurrentRound.Clear ();
		themeSwitch.SwitchThemeDay ();
		depopulateGameSelect ();
		depopulatePlayerSelect (true);
		// toggleTimer is called only while the timer runs, so it cannot start a stopped timer;
		// resetTimer then runs in either case.
		if (timerControl.isTimerRunning ()) {
			timerControl.toggleTimer ();
		}
		timerControl.resetTimer ();
	}

	/// <summary>
	/// Hides the dealing and deck screens, sets the round to 0 and hands off to roundEndFollowUp,
	/// which builds the first-night narration with round-0 rules and moves the count to round 1.
	/// </summary>
	public void startGame ()
	{
		guiDigitalDistributionConfirmation.SetActive (false);
		guiDigitalDistribution.SetActive (false);
		currentRound = 0;
		descriptionsForCycleInCurrentRound.Clear ();
		guiPersonSelect.SetActive (false);
		this.roundEndFollowUp ();
	}

	/// <summary>
	/// Copies the deck into the dealing list, shuffles it, and opens the dealing screen at player
	/// 1.
	/// </summary>
	public void setupCardDistribution ()
	{
		currentDistributionCards.Clear ();
		currentDistributionCards.AddRange (currentSelectedCards);
		int n = currentDistributionCards.Count;
		// Fisher–Yates style shuffle: for n from Count-1 down to 1, it swaps slot n with slot
		// random.Next(n + 1). With 3 cards, n=2 then n=1 take one swap each; with 0 or 1 card the
		// loop does not run.
		while (n > 1) {
			n--;
			int k = random.Next (n + 1);
			CardClass value = currentDistributionCards [k];
			currentDistributionCards [k] = currentDistributionCards [n];
			currentDistributionCards [n] = value;
		}
		// The shuffle reorders only the dealing list, so the deck's own order, which setDead and
		// the grids depend on, is unchanged.
		currentDistributionIndex = 0;
		guiDigitalDistributionConfirmation.SetActive (false);
		guiDigitalDistribution.SetActive (true);
		populateDigitalDistribution ();
	}

	/// <summary>
	/// Advances to the next player and redraws the prompt. It returns false once the index passes
	/// the last card; with 4 cards, the call that moves the index to 4 returns false.
	/// </summary>
	public Boolean incrementDistributionCardsAndCheckIfAnyAreLeft ()
	{
		currentDistributionIndex ++;
		populateDigitalDistribution ();
		return currentDistributionIndex < currentDistributionCards.Count;
	}

	/// <summary>
	/// The label is 1-based, so index 0 reads PLAYER 1.
	/// </summary>
	private void populateDigitalDistribution ()
	{
		guiDigitalDistributionConfirmation.SetActive (false);
		guiDigitalDistribution.transform.Find ("Description").GetComponent<UILabel> ().text = "PLAYER " + (currentDistributionIndex + 1).ToString () + "\n\nPress here to see your card";
		this.checkAndSetNextDigitalDistributionButton ();
	}

	/// <summary>
	/// On the last player (index Count-1), Next Player is swapped for AllDone; with 5 cards, index
	/// 4 shows AllDone.
	/// </summary>
	public void checkAndSetNextDigitalDistributionButton ()
	{
		if (this.currentDistributionIndex == this.currentDistributionCards.Count - 1) {
			guiDigitalDistribution.transform.Find ("Next Player").gameObject.SetActive (false);
			guiDigitalDistribution.transform.Find ("AllDone").gameObject.SetActive (true);
		} else {
			guiDigitalDistribution.transform.Find ("Next Player").gameObject.SetActive (true);
			guiDigitalDistribution.transform.Find ("AllDone").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Reveals the dealt card in CGH's single card view and hides the timer panel and background
	/// objects; hideCurrentCard undoes each of these steps.
	/// </summary>
	public void showCurrentCard ()
	{
		guiTimerTopPanel.SetActive (false);
		guiDigitalDistribution.SetActive (false);
		this.CGH.singleCardEditor.SetActive (true);
		this.CGH.updateEditCardMenu (null, currentDistributionCards [currentDistributionIndex]);
		this.CGH.screenshotHideBackgroundObjects (true);
	}

	public void hideCurrentCard ()
	{
		guiDigitalDistribution.SetActive (true);
		this.CGH.screenshotHideBackgroundObjects (false);
		this.CGH.singleCardEditor.SetActive (false);
		guiTimerTopPanel.SetActive (true);
	}

	/// <summary>
	/// Same reveal for the card paired with the current narration line, read from
	/// cardsForCycleInCurrentRound at currentDescriptionIndex.
	/// </summary>
	public void showCurrentDescriptionCard ()
	{
		guiTimerTopPanel.SetActive (false);
		guiRoundDescriptions.SetActive (false);
		this.CGH.singleCardEditor.SetActive (true);
		this.CGH.updateEditCardMenu (null, cardsForCycleInCurrentRound [currentDescriptionIndex]);
		this.CGH.screenshotHideBackgroundObjects (true);
	}

	public void hideCurrentDescriptionCard ()
	{
		guiRoundDescriptions.SetActive (true);
		this.CGH.screenshotHideBackgroundObjects (false);
		this.CGH.singleCardEditor.SetActive (false);
		guiTimerTopPanel.SetActive (true);
	}

	/// <summary>
	/// False for narration lines paired with null: the village sleep and wake lines and the two
	/// warning lines.
	/// </summary>
	public bool isCurrentDescriptionCardClickable ()
	{
		return this.cardsForCycleInCurrentRound [currentDescriptionIndex] != null;
	}

	/// <summary>
	/// Index Count-1 or above counts as the last line; with 6 lines, index 5 shows Finished. With
	/// an empty list, Count-1 is -1, so any index shows Finished.
	/// </summary>
	private void setNextButtonToFinish ()
	{
		bool areWeDone = this.currentDescriptionIndex >= this.descriptionsForCycleInCurrentRound.Count - 1;
		if (areWeDone) {
			guiRoundDescriptions.transform.Find ("Next").gameObject.SetActive (false);
			guiRoundDescriptions.transform.Find ("Finished").gameObject.SetActive (true);
		} else {
			guiRoundDescriptions.transform.Find ("Finished").gameObject.SetActive (false);
			guiRoundDescriptions.transform.Find ("Next").gameObject.SetActive (true);
		}
	}
		
	public void populateStatusTimerScreen ()
	{
			
	}

	/// <summary>
	/// Starts a day: it applies the deaths selected in the grid, hides the grid, shows the status
	/// panel, restarts the round timer and refreshes the counts.
	/// </summary>
	public void updatePlayScreenStatus ()
	{
		themeSwitch.SwitchThemeDay ();
		isNight = false;
		this.deadPlayerConfirmClicked ();
		guiNonDeadPlayersSelect.SetActive (false);
		guiPlayStatus.SetActive (true);
		timerControl.triggerRoundStart ();
		updateStatusPlayerCount ();
	}

	/// <summary>
	/// Switches to day and rebuilds the narration lists with isNight false, so they hold the
	/// special-role lines for the current round without the sleep and wake bookends.
	/// </summary>
	public void firstRoundCleanup ()
	{
		themeSwitch.SwitchThemeDay ();
		isNight = false;
		setRoundDescription ();
		guiRoundDescriptions.SetActive (false);
		guiPlayStatus.SetActive (true);
		updateStatusPlayerCount ();
	}

	/// <summary>
	/// Restarts the round timer without any other phase change, then refreshes the counts.
	/// </summary>
	public void manualTimerReset ()
	{
		timerControl.triggerRoundStart ();
		updateStatusPlayerCount ();
	}

	/// <summary>
	/// Writes the living count, the round, the balance (the sum of living players' values) and the
	/// decrement counter, which is ceil(living / 2) minus timerControl.decrementAmount. For
	/// example, 7 living with decrementAmount 1 gives ceil(3.5) = 4, and 4 - 1 = 3; the double cast
	/// keeps 7/2 from becoming 3.
	/// </summary>
	public void updateStatusPlayerCount () //use dead
	{
		guiPlayStatus.transform.Find ("ActivePlayers").Find ("Number").GetComponent<UILabel> ().text = currentSelectedCards.Where (d => d.isDead == false).Count ().ToString ();
		guiPlayStatus.transform.Find ("Round Number").Find ("Number").GetComponent<UILabel> ().text = currentRound.ToString ();
		guiPlayStatus.transform.Find ("Balance").Find ("Number").GetComponent<UILabel> ().text = currentSelectedCards.Where (d => d.isDead == false).Select (d => d.value).Sum ().ToString ();
		//Calc decrement amount
		guiPlayStatus.transform.Find ("DecrementCounter").Find ("Number").GetComponent<UILabel> ().text = (
			Math.Ceiling (((double)currentSelectedCards.Where (d => d.isDead == false).Count ()) / 2) - timerControl.decrementAmount).ToString ();
	}
		
	/// <summary>
	/// Ends the day: it hides status, shows the grid of living players so deaths can be picked, and
	/// pauses the timer if it is running.
	/// </summary>
	public void triggerRoundEnd ()
	{
			
				
		//Player not dead
		guiPlayStatus.SetActive (false);
		guiRoundOverConfirmation.SetActive (false);
		guiNonDeadPlayersSelect.SetActive (true);
		populateNonDeadPlayers ();
		if (timerControl.isTimerRunning ()) {
			timerControl.toggleTimer ();
		}
	}

	/// <summary>
	/// Starts a night by switching the theme, applying the deaths picked in the grid, building the
	/// narration, moving the round count on and showing the first line.
	/// </summary>
	public void roundEndFollowUp ()
	{
				
		isNight = true;
		//Enu and disable relevant boards
		themeSwitch.SwitchThemeNight ();
		// Skipped on round 0, the call from startGame, before any round has ended.
		if (currentRound != 0) {
			deadPlayerConfirmClicked ();
		}
		guiNonDeadPlayersSelect.SetActive (false);
		guiRoundDescriptions.SetActive (true);
		// Built after deaths are applied so that dead players drop out of the night's lines, and
		// before the increment so that the first night uses round-0 rules.
		setRoundDescription ();
		currentRound++;
		showNextRoundDescription ();
	}

	//Helpers and checkers
	public bool isAnyRoundInstructionStillAvailable ()
	{
		// True while at least one line remains after the current one; this is the same Count-1
		// bound that setNextButtonToFinish uses.
		return currentDescriptionIndex < descriptionsForCycleInCurrentRound.Count - 1;
	}

	/// <summary>
	/// currentRound becomes 1 during startGame's roundEndFollowUp, so this is true through the
	/// first night and the day after it.
	/// </summary>
	public bool isItFirstRound ()
	{
		return currentRound == 1;
	}

	public bool isItNight ()
	{
		return isNight;
	}

	/// <summary>
	/// Counts all players in the deck, dead or alive.
	/// </summary>
	public bool isMoreThanOneCard ()
	{
		//Could potentially never be false
		return currentSelectedCards.Count () > 1;
	}

	/// <summary>
	/// Steps back one narration line and refreshes the Next/Finished button.
	/// </summary>
	public void showPreviousRoundDescription ()
	{
		currentDescriptionIndex--;
		// Clamped at 0 so stepping back from the first line cannot index -1.
		currentDescriptionIndex = currentDescriptionIndex < 0 ? 0 : currentDescriptionIndex;
		guiRoundDescriptions.transform.Find ("Description").GetComponent<UILabel> ().text = descriptionsForCycleInCurrentRound [currentDescriptionIndex];
		this.setNextButtonToFinish ();
	}

	public void showNextRoundDescription ()
	{
		currentDescriptionIndex++;
		guiRoundDescriptions.transform.Find ("Description").GetComponent<UILabel> ().text = descriptionsForCycleInCurrentRound [currentDescriptionIndex];
		this.setNextButtonToFinish ();
	}

	/// <summary>
	/// Moves from narration to the grid of living players so deaths can be picked.
	/// </summary>
	public void showNonDeadPlayers ()
	{
		guiRoundDescriptions.SetActive (false);
		guiNonDeadPlayersSelect.SetActive (true);
		this.populateNonDeadPlayers ();
	}

	/// <summary>
	/// Rebuilds the narration from the living players. Each qualifying role gets a wake line and a
	/// sleep line, each paired with a CardClass.GetCopy of that role's game card; a night adds
	/// village sleep and wake bookends paired with null, and a warning line is added when nobody is
	/// alive or no role qualifies.
	/// </summary>
	private void setRoundDescription ()
	{
		descriptionsForCycleInCurrentRound.Clear ();
		cardsForCycleInCurrentRound.Clear ();
		this.currentDescriptionIndex = -1;
		//First Round Stuffz
		if (isNight) {
			descriptionsForCycleInCurrentRound.Add ("Village go to sleep!");
			cardsForCycleInCurrentRound.Add (null);
		}
		List<string> distinctNightClasses;
		// Round 0, the first night, takes every living role that is non-staple or special, and
		// later rounds take only living special roles. Distinct collapses copies, so three living
		// copies of one role give a single uniqueID.
		if (currentRound == 0) {
			distinctNightClasses = currentSelectedCards.Where (d => d.isDead == false && (d.isStaple == false || d.special == true)).Select (d => d.uniqueID).Distinct ().ToList ();
		} else {
			distinctNightClasses = currentSelectedCards.Where (d => d.isDead == false && d.special == true).Select (d => d.uniqueID).Distinct ().ToList ();
		}
		int distinctNightClassesCount = distinctNightClasses.Count;

		// At most one warning is added: the everyone-dead case is checked first, and with nobody
		// alive the role list is empty anyway.
		if (currentSelectedCards.Where (d => d.isDead == false).Count () <= 0) {
			descriptionsForCycleInCurrentRound.Add ("Everyone is dead!\r\nIs the game over?");
			cardsForCycleInCurrentRound.Add (null);
		} else if (distinctNightClassesCount == 0) {
			descriptionsForCycleInCurrentRound.Add ("You have no night classes!! Did you set up your deck correctly?");
			cardsForCycleInCurrentRound.Add (null);
		}

		List<CardClass> orderedNightClasses = new List<CardClass> ();
		for (int i = 0; i < distinctNightClassesCount; i++) {
			// Looks up the game's own card for the uniqueID rather than a player entry, so the
			// wording and ordering come from the game's card.
			CardClass addCardClass = currentGame.cards.FirstOrDefault (d => d.uniqueID == distinctNightClasses [i]);
			orderedNightClasses.Add (addCardClass);
		}
		//Move dude who wakes up lowest to the front.
		orderedNightClasses = orderedNightClasses.OrderBy (d => d.wakesUpFirst == false).ThenBy (d => d.wakesUpLast).ToList ();

		for (int i = 0; i < orderedNightClasses.Count; i++) {
			// listNumber counts the living copies of this role, and numberString adds "remaining "
			// when any copy is dead. For example, 3 copies with 1 dead give "The remaining 2
			// <name>(s) please wake up and perform their action!" in later rounds.
			int listNumber = currentSelectedCards.Where (d => d.isDead == false && d.uniqueID == orderedNightClasses [i].uniqueID).Count ();
			string numberString = currentSelectedCards.Where (d => d.isDead == true && d.uniqueID == orderedNightClasses [i].uniqueID).Count () > 0 ? "remaining " : string.Empty;
			if (currentRound == 0) {
				// The round-0 wording asks the role to reveal itself and ignores numberString.
				// With 2 living copies it reads "The 2 <name>(s) please wake up and look at me and
				// each other so everyone knows each other."; with 1 copy, the count, "(s)" and
				// "and each other" are dropped.
				descriptionsForCycleInCurrentRound.Add ("The " + (listNumber > 1 ? listNumber.ToString () + " " : string.Empty) + orderedNightClasses [i].cardName + (listNumber > 1 ? "(s)" : string.Empty) + " please wake up and look at me" + (listNumber > 1 ? " and each other" : string.Empty) + " so " + (listNumber > 1 ? "everyone knows each other." : "I know who you are."));
				cardsForCycleInCurrentRound.Add (CardClass.GetCopy (orderedNightClasses [i]));
			} else {
				descriptionsForCycleInCurrentRound.Add ("The " + numberString + (listNumber > 1 ? listNumber.ToString () + " " : string.Empty) + orderedNightClasses [i].cardName + (listNumber > 1 ? "(s)" : string.Empty) + " please wake up and perform their action!");
				cardsForCycleInCurrentRound.Add (CardClass.GetCopy (orderedNightClasses [i]));
			}
			// Each wake line is followed by a sleep line for the same card, which keeps the two
			// lists the same length.
			descriptionsForCycleInCurrentRound.Add (orderedNightClasses [i].cardName + (listNumber > 1 ? "(s)" : string.Empty) + " go to sleep.");
			cardsForCycleInCurrentRound.Add (CardClass.GetCopy (orderedNightClasses [i]));	
		}
		//End descriptions depending on night
		if (isNight) {
			// Closes the night with a line paired with null, matching the opening sleep line.
			descriptionsForCycleInCurrentRound.Add ("Village wake up!");
			cardsForCycleInCurrentRound.Add (null);
		}
	}

	/// <summary>
	/// Grid items carry only a role's uniqueID, so this flips the first matching player in deck
	/// order: with setAlive false, the first living copy dies; with setAlive true, the first dead
	/// copy lives again. For example, with three copies and the first already dead, another kill
	/// marks the second.
	/// </summary>
	public void setDead (GameObject selectedCard, bool setAlive = false)
	{
		CardClassUnityHolder classHolder = selectedCard.GetComponent<CardClassUnityHolder> ();
		if (setAlive == false) {
			if (classHolder != null) {
				//We want the first one in this case
				CardClass card = currentSelectedCards.FirstOrDefault (d => d.isDead == false && d.uniqueID == classHolder.uniqueID);
				if (card != null)
					card.isDead = true;
			}
		} else {
			CardClass card = currentSelectedCards.FirstOrDefault (d => d.isDead == true && d.uniqueID == classHolder.uniqueID);
			if (card != null)
				card.isDead = false;
		}
			

	}

	/// <summary>
	/// Gathers the SCS items before destroying any, so the child list is not changed while it is
	/// being walked.
	/// </summary>
	public void depopulateDeadPlayers ()
	{
		UIScrollView nonDeadPlayers = this.nonDeadPlayersGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid nonDeadPlayerGrid = nonDeadPlayers.gameObject.GetComponentInChildren<UIGrid> ();
		List<GameObject> guiCardsToDelete = new List<GameObject> ();
		foreach (Transform child in nonDeadPlayerGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("SCS")) {
				guiCardsToDelete.Add (child.gameObject);
			}
		}
		for (int i = 0; i < guiCardsToDelete.Count; i++) {
			NGUITools.Destroy (guiCardsToDelete [i]);
		}
	}

	public void openPlayExtrasMenu ()
	{
		this.guiPlayExtras.SetActive (true);
		this.guiPlayStatus.SetActive (false);
	}

	public void closePlayExtrasMenu ()
	{
		this.guiPlayExtras.SetActive (false);
		this.guiPlayStatus.SetActive (true);
	}

	/// <summary>
	/// populateDeadPlayers fills the grid with dead players and sets isResurrectingPlayers, so the
	/// later confirm revives instead of kills.
	/// </summary>
	public void openResurrectMenu ()
	{
		this.guiPlayExtras.SetActive (false);
		this.guiNonDeadPlayersSelect.SetActive (true);
		this.populateDeadPlayers ();
	}

	public void openDeadMenuManually ()
	{
		this.guiPlayExtras.SetActive (false);
		this.guiNonDeadPlayersSelect.SetActive (true);
		//Smart populate that adds dead flag if dead.
		this.populateNonDeadPlayers ();
	}

	/// <summary>
	/// Shared close for the resurrect menu and the manual dead menu; it applies the selection,
	/// clears the resurrect flag and returns to status.
	/// </summary>
	public void closeResurrectMenu ()
	{
		// Runs before the flag is cleared; the other way round, a resurrection would be applied as
		// further deaths.
		this.deadPlayerConfirmClicked ();
		this.isResurrectingPlayers = false;
		this.guiNonDeadPlayersSelect.SetActive (false);
		this.guiPlayStatus.SetActive (true);
		this.updateStatusPlayerCount ();
	}

	/// <summary>
	/// Rebuilds the grid with one item per dead player and retitles the screen for resurrection.
	/// </summary>
	public void populateDeadPlayers ()
	{
		this.depopulateDeadPlayers ();
		this.isResurrectingPlayers = true;
		IEnumerable<CardClass> deadCards = currentSelectedCards.Where (d => d.isDead == true);
		CardClass lastCard = null;
		// nameMod numbers repeated neighbouring roles from 10 so that item names differ, e.g. dead
		// entries A, A, B become A10SCS, A11SCS and B10SCS; two digits keep the suffix the same
		// length up to 89 repeats.
		int nameMod = 10; // Units up to 9, tens after
		foreach (CardClass d in deadCards) {
			if (lastCard != null) { //If not first time, check name
				if (d.cardName == lastCard.cardName) {
					nameMod += 1;
				} else {
					lastCard = d; //change to new card (will need to iterate from 10
					nameMod = 10; //first one should be 10, next 11 and so on
				}
			} else {
				lastCard = d;
				nameMod = 10; //first one should be 10, next 11 and so on
			}
			
			addToNonDeadPlayersGrid (d, nameMod);
		}
		this.guiNonDeadPlayersSelect.transform.Find ("Title").GetComponent<UILabel> ().text = "Did someone resurrect?";
		this.guiNonDeadPlayersSelect.transform.Find ("Description").GetComponent<UILabel> ().text = "Please select a player to restore to life.";
	}

	/// <summary>
	/// Rebuilds the grid with one item per living player, numbered like populateDeadPlayers, and
	/// retitles the screen for deaths.
	/// </summary>
	public void populateNonDeadPlayers ()
	{
		this.depopulateDeadPlayers ();
		IEnumerable<CardClass> actualCards = currentSelectedCards.Where (d => d.isDead == false);
		CardClass lastCard = null;
		int nameMod = 10; // Units up to 9, tens after
		foreach (CardClass d in actualCards) {
			if (lastCard != null) { //If not first time, check name
				if (d.cardName == lastCard.cardName) {
					nameMod += 1;
				} else {
					lastCard = d; //change to new card (will need to iterate from 10
					nameMod = 10; //first one should be 10, next 11 and so on
				}
			} else {
				lastCard = d;
				nameMod = 10; //first one should be 10, next 11 and so on
			}
			this.addToNonDeadPlayersGrid (d, nameMod);
		}
		this.guiNonDeadPlayersSelect.transform.Find ("Title").GetComponent<UILabel> ().text = "Did someone die?";
		this.guiNonDeadPlayersSelect.transform.Find ("Description").GetComponent<UILabel> ().text = "Please select any player(s) that died.";
	}

	/// <summary>
	/// The Border child serves as the selection flag; clicking toggles it, and
	/// deadPlayerConfirmClicked reads it back.
	/// </summary>
	public void deadPlayerSelectClicked (GameObject selectedCard)
	{
		if (selectedCard != null) {
			GameObject borderObj = selectedCard.transform.Find ("Border").gameObject;
			borderObj.SetActive (!borderObj.activeSelf);
		}
	}

	/// <summary>
	/// Passes every bordered SCS item to setDead, which kills or revives according to
	/// isResurrectingPlayers. Items and borders are left in place, so a second call on the same
	/// grid applies the selection again and flips another copy of each role.
	/// </summary>
	public void deadPlayerConfirmClicked ()
	{
		List<GameObject> selectedGO = new List<GameObject> ();
		UIScrollView currentCardGridScrollView = this.nonDeadPlayersGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		foreach (Transform child in currentCardGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("SCS")) {
				bool isBorderSelected = child.Find ("Border").gameObject.activeSelf;
				if (isBorderSelected) {
					selectedGO.Add (child.gameObject);
					setDead (child.gameObject, this.isResurrectingPlayers);
				}
			}
		}
	}

	/// <summary>
	/// Reads the player count typed into the prompt and closes the prompt either way.
	/// </summary>
	public void randomizePlayerSelect ()
	{
		string fieldVal = guiRandomizePrompt.GetComponentInChildren<UIInput> ().value;
		int numPlayers = -1;
		// Non-numeric, zero or negative input leaves the deck unchanged.
		if (int.TryParse (fieldVal, out numPlayers) && numPlayers > 0)
			this.runRandomization (numPlayers);
		this.guiRandomizePrompt.SetActive (false);			
	}

	/// <summary>
	/// Needs at least one staple with positive value and one with negative value, because
	/// runRandomization starts its best-fit search from a staple of the goal's sign. Zero-value
	/// staples count for neither.
	/// </summary>
	public bool isRandomizationPossible ()
	{
		//At least one good one and one bad one
		return !(currentGame.cards.Where (d => d.value > 0 && d.isStaple == true).Count () < 1 || currentGame.cards.Where (d => d.value < 0  && d.isStaple == true).Count () < 1);
	}


	/// <summary>
	/// Builds a deck of numPlayers cards: a quarter of them (rounded down) are distinct non-staples
	/// drawn at random, and the rest are staples picked one at a time to pull the running value sum
	/// toward zero.
	/// </summary>
	private void runRandomization (int numPlayers)
	{
		guiPersonSelect.SetActive (true);
		// false keeps the selector items and clears only their counts, the deck and the summary
		// rows.
		this.depopulatePlayerSelect (false);
		List<CardClass> staplesavailable = currentGame.cards.Where (d => d.isStaple == true).ToList ();
		List<CardClass> randomableCards = currentGame.cards.Where (d => d.isStaple == false).ToList ();
		List<CardClass> chosen = new List<CardClass> ();
		//25% NeutralRandomizer cards, formed by integer division
		int neutralRandomizer = numPlayers / 4;
		int randomizerRemaining = numPlayers;
		// When the game has no more non-staples than the picks wanted, all of them are taken and
		// the shortfall goes to staples. For example, 2 wanted and 2 available: both are taken and
		// 8 places remain for 10 players.
		if (randomableCards.Count <= neutralRandomizer) {
			chosen.AddRange (randomableCards);
			randomizerRemaining = randomizerRemaining - randomableCards.Count;
		} else if (neutralRandomizer > 0) {
			for (int i = 0; i < neutralRandomizer; i++) {
				//Also ensure not dupes
				int addIndex = random.Next (randomableCards.Count);
				// Redraws while the drawn card's uniqueID is already chosen; this branch runs only
				// when more non-staples exist than picks.
				while (chosen.Any (d => d.uniqueID == randomableCards [addIndex].uniqueID)) {
					addIndex = random.Next (randomableCards.Count);
				}
				chosen.Add (randomableCards [addIndex]);
				randomizerRemaining--;
			}
		}
		//Get difference
		int goalCount = ((chosen.Select (d => d.value)).Sum () * -1); //reverse this, we want to balance it out.

		for (; randomizerRemaining > 0; randomizerRemaining--) { //well... whats left, should make 1 so dont use sum
			//Get initial
			CardClass lastCheck;
			// The starting candidate is the first positive staple when the goal is zero or above,
			// and the first negative staple otherwise; isRandomizationPossible reports whether
			// both kinds exist.
			if (goalCount >= 0) {
				lastCheck = staplesavailable.FirstOrDefault (d => d.value > 0);   
			} else {
				lastCheck = staplesavailable.FirstOrDefault (d => d.value < 0);   
			}
			//Look for best fit
			for (int i = 0; i < staplesavailable.Count; i++) {
				// Takes a staple only if it is strictly closer to the goal and has the goal's
				// sign, or any sign when the goal is 0. For example, with goal 2 and staples +1,
				// +3 and -1, the start is +1 (distance 1), +3 ties at 1 and is not taken, and -1
				// is at distance 3.
				if (Math.Abs (staplesavailable [i].value - goalCount) < Math.Abs (lastCheck.value - goalCount)) {
					if (Math.Sign (goalCount) == 0 || Math.Sign (goalCount) == Math.Sign (staplesavailable [i].value)) {
						lastCheck = staplesavailable [i];
					}
				}
			}
			//Add randoomizer and salt it.
			chosen.Add (lastCheck);
			// Recomputed from the whole chosen list, so each pick sees the last one; for example,
			// goal 2 plus a +1 card leaves goal 1.
			goalCount = ((chosen.Select (d => d.value)).Sum () * -1);
		}
		//Add to player pool.
		foreach (CardClass c in chosen) {
			// Goes through addPlayer, so summary rows, selector counts and the balance label
			// update as they do for picks made by hand.
			this.addPlayer (c);
		}
	}

	/// <summary>
	/// Adds one grid item per saved game without clearing first; depopulateGameSelect is what
	/// removes existing items.
	/// </summary>
	public void populateGameSelect ()
	{
		guiGameHolderSelect.SetActive (true);
		foreach (GameClass game in CGH.games) {
			this.addGameToGrid (game);
		}
	}
		
	/// <summary>
	/// The screen is activated for the removal and left hidden afterwards, whatever its state was
	/// before.
	/// </summary>
	public void depopulateGameSelect ()
	{
		bool isEnabled = guiGameHolderSelect.activeSelf;
		if (!isEnabled) {
			guiGameHolderSelect.SetActive (true);
		}
		this.guiRemoveAllSingleGames ();
		guiGameHolderSelect.SetActive (false);
	}

	/// <summary>
	/// Resolves the clicked item to a saved game by uniqueID, makes it currentGame and lists one
	/// selector per card. A missing holder or an unknown ID leaves the deck screen hidden and
	/// currentGame unchanged.
	/// </summary>
	public void populatePlayerSelect (GameObject selectedGame)
	{
		this.guiGameHolderSelect.SetActive (false);
		GameClassUnityHolder gameClassHolder = selectedGame.GetComponent<GameClassUnityHolder> ();
		if (gameClassHolder != null) {			
			GameClass classToFind = CGH.games.FirstOrDefault (d => d.uniqueID == gameClassHolder.uniqueID);
			if (classToFind != null) {
				guiPersonSelect.SetActive (true);
				UILabel titleLabel = this.guiPersonSelect.transform.Find ("GameNameLabel").GetComponent<UILabel> ();
				titleLabel.text = classToFind.gameName;
				currentGame = classToFind;
				foreach (CardClass c in classToFind.cards) {
					this.addToCardSelectGrid (c);
				}
			} else {
				//error, game not found
			}
		} else {
			//error/weird, can't read game's unity object
		}
	}

	/// <summary>
	/// Maps a clicked selector to the current game's card by uniqueID and adds one player of that
	/// role; a null object, a missing holder or an unknown ID does nothing.
	/// </summary>
	public void addPlayerPlaymaker (GameObject selectedCard)
	{
		if (selectedCard != null) {
			CardClassUnityHolder cardClassHolder = selectedCard.GetComponent<CardClassUnityHolder> ();
			if (cardClassHolder != null) {			
				CardClass classToFind = currentGame.cards.FirstOrDefault (d => d.uniqueID == cardClassHolder.uniqueID);
				if (classToFind != null) {
					this.addPlayer (classToFind);
				} else {
					//error, game not found
				}
			} else {
				//error/weird, can't read game's unity object
			}
		}
	}

	/// <summary>
	/// Removes one player of the clicked selector's role; it has the same lookup and the same no-op
	/// cases as addPlayerPlaymaker.
	/// </summary>
	public void removePlayerPlaymaker (GameObject selectedCard)
	{
		if (selectedCard != null) {
			CardClassUnityHolder cardClassHolder = selectedCard.GetComponent<CardClassUnityHolder> ();
			if (cardClassHolder != null) {			
				CardClass classToFind = currentGame.cards.FirstOrDefault (d => d.uniqueID == cardClassHolder.uniqueID);
				if (classToFind != null) {
					this.removePlayer (classToFind);
				} else {
					//error, game not found
				}
			} else {
				//error/weird, can't read game's unity object
			}
		}
	}

	/// <summary>
	/// Adds one player of the given role, updating the summary rows, the selector counts, the
	/// player total and the balance.
	/// </summary>
	private void addPlayer (CardClass card)
	{
		//Get number for multi-mod
		int matchesExisting = currentSelectedCards.Where (d => d.uniqueID == card.uniqueID).Count ();
		// Counted before the new entry is added, so the new total is matchesExisting + 1; two
		// existing copies relabel the row to (x3).
		if (matchesExisting > 0) {
			//change quantity on summary view
			updateSummaryGridItem (card, matchesExisting + 1);
		} else {
			//Create it, already 1 that is created and already added to selectedcards
			GameObject objToAdd = NGUICustomHelpers.NGUIAddToGrid (cardConfirmGridObject, confCardSelectorPrefab);
			CardClassUnityHolder classHolder = objToAdd.GetComponent<CardClassUnityHolder> ();
			classHolder.uniqueID = card.uniqueID;
			UILabel cardLabel = objToAdd.GetComponentInChildren<UILabel> ();
			cardLabel.text = "(x1) " + card.cardName;
			// The CCS suffix is how updateSummaryGridItem, deleteSummaryCardItem and
			// guiRemoveAllSingleCards find this row.
			objToAdd.name = card.cardName + "CCS";
			//Reposition grid
			UIScrollView currentCardGridScrollView = cardConfirmGridObject.GetComponentInChildren<UIScrollView> ();
			UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
			currentCardGridScrollView.UpdatePosition ();
			currentCardGridScrollView.UpdateScrollbars ();
			currentCardGrid.repositionNow = true;
			//Update selected screen num for cards
			currentCardGridScrollView = cardSelectGridObject.GetComponentInChildren<UIScrollView> ();
			currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
			foreach (Transform child in currentCardGrid.gameObject.transform) {
				if (child.gameObject.name.EndsWith ("SCS")) {
					CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
					if (tmpClsHolder != null && tmpClsHolder.uniqueID == card.uniqueID) {
						this.setPlayerNumberForSCS (child.gameObject, 1);
					}
				}
			}
		}
		// Added after the summary and selector labels are set; updatePlayerNumberLabel then reads
		// the new count and balance.
		currentSelectedCards.Add (CardClass.GetCopy (card));
		updatePlayerNumberLabel ();
	}

	/// <summary>
	/// Removes the first entry with the role's uniqueID and relabels the summary row, or deletes it
	/// when the count reaches zero. It does nothing when no player of that role is in the deck.
	/// </summary>
	private void removePlayer (CardClass card)
	{
		//If current card > 1, reduce modifier and change text of other thing
		//Get number for multi-mod
		int matchesExisting = currentSelectedCards.Where (d => d.uniqueID == card.uniqueID).Count ();
		if (matchesExisting > 0) {
			//change quantity on summary view
			CardClass slateForRemoval = currentSelectedCards.First (d => d.uniqueID == card.uniqueID);
			currentSelectedCards.Remove (slateForRemoval);
			updateSummaryGridItem (card, matchesExisting - 1);
			updatePlayerNumberLabel ();
		}
	}

	/// <summary>
	/// Writes number into the role's summary row as "(xN) name" and into its selector as "xN"; a
	/// number of 0 or below deletes the row instead.
	/// </summary>
	private void updateSummaryGridItem (CardClass card, int number)
	{
		if (number <= 0) {
			//delete
			this.deleteSummaryCardItem (card);
		} else {
			UIScrollView currentCardGridScrollView = cardConfirmGridObject.GetComponentInChildren<UIScrollView> ();
			UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
			foreach (Transform child in currentCardGrid.gameObject.transform) {
				if (child.gameObject.name.EndsWith ("CCS")) {
					CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
					if (tmpClsHolder != null && tmpClsHolder.uniqueID == card.uniqueID) {
						UILabel cardLabel = child.gameObject.GetComponentInChildren<UILabel> ();
						cardLabel.text = "(x" + number + ") " + card.cardName;
					}
				}
			}
			//Update selected screen num for cards
			currentCardGridScrollView = cardSelectGridObject.GetComponentInChildren<UIScrollView> ();
			currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
			foreach (Transform child in currentCardGrid.gameObject.transform) {
				if (child.gameObject.name.EndsWith ("SCS")) {
					CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
					if (tmpClsHolder != null && tmpClsHolder.uniqueID == card.uniqueID) {
						//log selected number thingy
						this.setPlayerNumberForSCS (child.gameObject, number);
					}
				}
			}
		}
	}

	/// <summary>
	/// Destroys the role's summary row, refreshes that scroll view and grid, and clears the count
	/// on the matching selector.
	/// </summary>
	private void deleteSummaryCardItem (CardClass card)
	{
		UIScrollView currentCardGridScrollView = cardConfirmGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		foreach (Transform child in currentCardGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("CCS")) {
				CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
				if (tmpClsHolder != null && tmpClsHolder.uniqueID == card.uniqueID) {
					//delete obj
					NGUITools.Destroy (child.gameObject);
					currentCardGridScrollView.UpdatePosition ();
					currentCardGridScrollView.UpdateScrollbars ();
					currentCardGrid.repositionNow = true;
				}
			}
		}

		//Delete associated SCS OBJ
		//Update selected screen num for cards
		currentCardGridScrollView = this.cardSelectGridObject.GetComponentInChildren<UIScrollView> ();
		currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		foreach (Transform child in currentCardGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("SCS")) {
				CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
				if (tmpClsHolder != null && tmpClsHolder.uniqueID == card.uniqueID) {
					//log selected number thingy
					this.setPlayerNumberForSCS (child.gameObject, 0);
				}
			}
		}
	}

	/// <summary>
	/// Shows the player count and the value sum. The sum turns red with a border once its absolute
	/// value is 5 or more and the deck holds at least 5 cards; for example, 6 cards summing to -5
	/// warn, while 4 cards summing to 8 do not.
	/// </summary>
	private void updatePlayerNumberLabel ()
	{
		playerNumberIndicator.text = currentSelectedCards.Count.ToString ();
		//balance stuff
		int balance = (currentSelectedCards.Select (d => d.value)).Sum ();
		balanceNumberIndicator.text = balance.ToString ();
		// Count() is the LINQ extension here and returns the same number as the Count property
		// used above.
		if (Math.Abs (balance) >= 5 && currentSelectedCards.Count () >= 5) {
			balanceNumberIndicator.color = Color.red;
			this.balanceWarningBorder.SetActive (true);
		} else {
			balanceNumberIndicator.color = Color.white;
			this.balanceWarningBorder.SetActive (false);
		}
	}

	/// <summary>
	/// Adds one item to the dead/resurrect grid for a player, labelled with the role name and its
	/// texture when present.
	/// </summary>
	public void addToNonDeadPlayersGrid (CardClass card, int nameAddition)
	{
		GameObject objToAdd = NGUICustomHelpers.NGUIAddToGrid (nonDeadPlayersGridObject, this.singleCardSelectorPrefab);
		CardClassUnityHolder classHolder = objToAdd.GetComponent<CardClassUnityHolder> ();
		if (classHolder != null) {
			classHolder.uniqueID = card.uniqueID;
			UILabel cardLabel = objToAdd.transform.Find ("Label").GetComponent<UILabel> ();
			cardLabel.text = card.cardName;
			// nameAddition sits before the SCS suffix, so the suffix checks still match these
			// items.
			objToAdd.name = card.cardName + nameAddition.ToString () + "SCS";
			//add texture if exists
			if (card.cardTexture != null) {
				UITexture cardImage = objToAdd.GetComponentInChildren<UITexture> ();
				cardImage.mainTexture = card.cardTexture;
			}
			//Hide whatever is unnecessary for this case
			objToAdd.transform.Find ("Number").gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Adds one selector to the deck-building grid with the role's name, its texture when present
	/// and an empty count.
	/// </summary>
	public void addToCardSelectGrid (CardClass card)
	{
		GameObject objToAdd = NGUICustomHelpers.NGUIAddToGrid (cardSelectGridObject, singleCardSelectorPrefab);
		CardClassUnityHolder classHolder = objToAdd.GetComponent<CardClassUnityHolder> ();
		if (classHolder != null) {
			classHolder.uniqueID = card.uniqueID;
			UILabel cardLabel = objToAdd.transform.Find ("Label").GetComponent<UILabel> ();
			cardLabel.text = card.cardName;
			objToAdd.name = card.cardName + "SCS";
			// Starts with an empty count label; addPlayer and updateSummaryGridItem fill it in as
			// copies are added.
			setPlayerNumberForSCS (objToAdd, 0);
			//add texture if exists
			if (card.cardTexture != null) {
				UITexture cardImage = objToAdd.GetComponentInChildren<UITexture> ();
				cardImage.mainTexture = card.cardTexture;
			}
		}
	}

	/// <summary>
	/// A number of 0 or below clears the label rather than showing x0.
	/// </summary>
	public void setPlayerNumberForSCS (GameObject currentSCS, int number)
	{
		UILabel numIndLabel = currentSCS.transform.Find ("Number").GetComponent<UILabel> ();
		if (number > 0) {
			numIndLabel.text = "x" + number.ToString ();
		} else {
			numIndLabel.text = string.Empty;
		}
	}

	public void setupSecondaryCard (GameObject selectedCard)
	{
	}

	/// <summary>
	/// Shows the clicked card's name, value and description, blanks the starting hint, and puts a
	/// border only on selectors with the clicked uniqueID.
	/// </summary>
	public void setupCardDescription (GameObject selectedCard)
	{
		if (selectedCard != null) {
			UIScrollView currentCardGridScrollView = cardSelectGridObject.GetComponentInChildren<UIScrollView> ();
			UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
			CardClassUnityHolder cardClassHolder = selectedCard.GetComponent<CardClassUnityHolder> ();
			if (cardClassHolder != null) {			
				CardClass classToFind = currentGame.cards.FirstOrDefault (d => d.uniqueID == cardClassHolder.uniqueID);
				if (classToFind != null) {
					UILabel initialDescriptionLabel = guiPersonSelect.transform.Find ("InitialDescription").GetComponent<UILabel> ();
					initialDescriptionLabel.text = string.Empty;
					UILabel titleLabel = guiPersonSelect.transform.Find ("DescriptionTitle").GetComponent<UILabel> ();
					titleLabel.text = classToFind.cardName + " - Value: " + classToFind.value;
					UILabel descriptionLabel = guiPersonSelect.transform.Find ("Description").GetComponent<UILabel> ();
					// Trim removes leading and trailing CR, LF and space characters only.
					descriptionLabel.text = classToFind.cardDescription.Trim (new char[] {'\r', '\n', ' '});
				} else {
					//error, game not found
				}
			} else {
				//error/weird, can't read game's unity object
			}

			//Hide all spCards
			foreach (Transform child in currentCardGrid.gameObject.transform) {
				if (child.gameObject.name.EndsWith ("SCS")) {
					CardClassUnityHolder tmpClsHolder = child.gameObject.GetComponent<CardClassUnityHolder> ();
					GameObject borderObj = child.Find ("Border").gameObject;
					// Only selectors with the same uniqueID as the clicked one keep a border; all
					// the others are cleared.
					if (cardClassHolder.uniqueID == tmpClsHolder.uniqueID) {
						borderObj.SetActive (true);
					} else {
						borderObj.SetActive (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the deck screen and goes back to game select.
	/// </summary>
	public void depopulatePlayerSelectPlaymaker ()
	{
		this.depopulatePlayerSelect (true);
	}
	
	/// <summary>
	/// Restores the hint text saved in Start, clears the description, the deck and the counts, then
	/// removes the selector items (true) or only their counts (false).
	/// </summary>
	private void depopulatePlayerSelect (bool returnToPreviousScreen)
	{
		bool isEnabled = guiPersonSelect.activeSelf;
		if (!isEnabled) {
			guiPersonSelect.SetActive (true);
		}
		UILabel initialDescriptionLabel = this.guiPersonSelect.transform.Find ("InitialDescription").GetComponent<UILabel> ();
		initialDescriptionLabel.text = this.initialDescriptionValue;
		UILabel descriptionLabel = guiPersonSelect.transform.Find ("Description").GetComponent<UILabel> ();
		descriptionLabel.text = string.Empty;
		UILabel titleLabel = guiPersonSelect.transform.Find ("DescriptionTitle").GetComponent<UILabel> ();
		titleLabel.text = string.Empty;
		currentSelectedCards.Clear ();
		updatePlayerNumberLabel ();
		this.guiRemoveAllSingleCards (returnToPreviousScreen);
		// A screen that started hidden is hidden again. A visible one closes and reopens game
		// select when returnToPreviousScreen is true, and otherwise stays open, as
		// runRandomization needs.
		if (!isEnabled) {
			guiPersonSelect.SetActive (false);
		} else if (returnToPreviousScreen) {
			guiPersonSelect.SetActive (false);
			guiGameHolderSelect.SetActive (true);
		}
	}

	/// <summary>
	/// Gathers the SGH items before destroying any, as depopulateDeadPlayers does.
	/// </summary>
	public void guiRemoveAllSingleGames ()
	{
		UIScrollView currentGameGridScrollView = gameSelectGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid currentGameGrid = currentGameGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		List<GameObject> guiCardsToDelete = new List<GameObject> ();
		foreach (Transform child in currentGameGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("SGH")) {
				guiCardsToDelete.Add (child.gameObject);
			}
		}
		for (int i = 0; i < guiCardsToDelete.Count; i++) {
			NGUITools.Destroy (guiCardsToDelete [i]);
		}
	}

	/// <summary>
	/// Empties the dead/resurrect grid and resets isResurrectingPlayers, so the next confirm kills.
	/// </summary>
	public void guiRemoveAllNonDeadPlayerCards ()
	{
		UIScrollView nonDeadCardGridScrollView = nonDeadPlayersGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid nonDeadCardGrid = nonDeadCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		List<GameObject> guiNonDeadCards = new List<GameObject> ();
		foreach (Transform child in nonDeadCardGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("SCS")) {
				guiNonDeadCards.Add (child.gameObject);
			}
		}
		for (int i = 0; i < guiNonDeadCards.Count; i++) {
			NGUITools.Destroy (guiNonDeadCards [i]);
		}
		// Reset here so a later populateNonDeadPlayers grid is not confirmed in resurrect mode.
		this.isResurrectingPlayers = false;
	}

	//Removes all single card item scs objects
	public void guiRemoveAllSingleCards (bool returnToPreviousScreen)
	{
		// With false, selectors stay and only their Number labels are cleared; the CCS summary
		// rows below are removed in both cases.
		UIScrollView currentCardGridScrollView = cardSelectGridObject.GetComponentInChildren<UIScrollView> ();
		UIGrid currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		List<GameObject> guiCardsToDelete = new List<GameObject> ();
		foreach (Transform child in currentCardGrid.gameObject.transform) {
			if (returnToPreviousScreen) { //full deletion
				if (child.gameObject.name.EndsWith ("SCS")) {
					guiCardsToDelete.Add (child.gameObject);
				}
			} else { //clear number otherwise
				if (child.gameObject.name.EndsWith ("SCS")) {
					UILabel numberLabel = child.Find ("Number").GetComponent<UILabel> ();
					numberLabel.text = string.Empty;
				}
			}
		}
		for (int i = 0; i < guiCardsToDelete.Count; i++) {
			NGUITools.Destroy (guiCardsToDelete [i]);
		}

		//Confirm card holder
		currentCardGridScrollView = cardConfirmGridObject.GetComponentInChildren<UIScrollView> ();
		currentCardGrid = currentCardGridScrollView.gameObject.GetComponentInChildren<UIGrid> ();
		guiCardsToDelete = new List<GameObject> ();
		foreach (Transform child in currentCardGrid.gameObject.transform) {
			if (child.gameObject.name.EndsWith ("CCS")) {
				guiCardsToDelete.Add (child.gameObject);
			}
		}
		for (int i = 0; i < guiCardsToDelete.Count; i++) {
			NGUITools.Destroy (guiCardsToDelete [i]);
		}
	}

	/// <summary>
	/// Adds one game item to the select grid with its name and texture when present.
	/// </summary>
	public void addGameToGrid (GameClass game)
	{
		GameObject objToAdd = NGUICustomHelpers.NGUIAddToGrid (gameSelectGridObject, singleGameHolderPrefab);
		GameClassUnityHolder classHolder = objToAdd.GetComponent<GameClassUnityHolder> ();
		if (classHolder != null) {
			classHolder.uniqueID = game.uniqueID;
			UILabel gameLabel = objToAdd.GetComponentInChildren<UILabel> ();
			gameLabel.text = game.gameName;
			// The SGH suffix is what guiRemoveAllSingleGames matches.
			objToAdd.name = game.gameName + "SGH";
			//add texture if exists
			if (game.gameTexture != null) {
				UITexture gameImage = objToAdd.GetComponentInChildren<UITexture> ();
				gameImage.mainTexture = game.gameTexture;
			}
		}
	}

	/// <summary>
	/// Passes the given URL to Application.OpenURL unchanged.
	/// </summary>
	public void openWebsite (string websiteURL)
	{
		Application.OpenURL (websiteURL);
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Round timer that counts up from startTime and derives how many decrement intervals have passed.
/// </summary>
public class TimerControl : MonoBehaviour {

	//a single object to know how to print out a given clock item
	//each timer clock should have an instance of this clock holder
	//clock
	//	panel
	//	label => ClocHolder
	//		=> text 
	public class ClockHolder
	{
		//holds all aspects of the panel that is rendering the text
		public GameObject parent;
		//UILabel is the text holder
		public UILabel clock;


		/// <summary>
		/// parent's active state decides whether the label is redrawn.
		/// </summary>
		public ClockHolder(GameObject parent, UILabel clock){
			this.parent = parent;
			this.clock = clock;
		}
	}
  // ---------------------------------------------------
	// public variables
	// --------------------------------------------------- 
	//holds all objects connected to the small timer hud
	public GameObject[] TimerHolders;

	//Menu objects
	public GameObject quitMenuHolder;
	public GameObject gameHolderMenu;

	//Timer control objects
	public GameObject playPauseButton;

  // ---------------------------------------------------
	// private variables
	// --------------------------------------------------- 
	//Timer Objects
	private bool timeIsDirty = true;
	/// <summary>
	/// Rebuilt from the clocks array by initClocks whenever the time is marked dirty.
	/// </summary>
	private List<ClockHolder> _clocks = new List<ClockHolder>();

	//Menu display control variables
	public bool bigMenuOpen = false;
	private bool quitMenuOpen = false;
	private bool gameHolderMenuOpen = false;

	//timer variables
	private DateTime startTime;
	private TimeSpan timeElapsed;
	/// <summary>
	/// Interval after which the decrement count rises by one; starts at ten minutes and never goes
	/// below zero.
	/// </summary>
	private TimeSpan decrementTime;
	private DateTime pauseTime;

	//used to know when the user has paused the clock
	private bool timeFirstStarted = false;
	private bool isPauseActive = false;
	private bool clockIsRunning = false;
	
	private bool updateTimeRequested = false;
	
	//Timer list
	public GameObject[] clocks;
	
	//Decrement variables
	public UILabel decrementLabel;
	public bool decrementAmountHasChanged = false;
	public AudioClip decrementAmountChangedSound;
	public AudioClip downsizeTimerSound;
	public int decrementAmount;
	public UILabel voteRequirementAdjustmentLabel;
	
	//  ---------------------------------------------------
	//	functions
	// --------------------------------------------------- 	
	
	// Use this for initialization
	void Start () {
		
		timeElapsed = TimeSpan.Zero;
		decrementTime = new TimeSpan(0,10,0);
		decrementAmount = 0;
		
		// create initial time
		startTime = DateTime.Now;
		
		//iniatlize each clock holder object
		initClocks();
	}
	
	private void initClocks() {
		//iniitalize the clocks
		_clocks = new List<ClockHolder>();
		foreach(GameObject holder in clocks)
		{
			// Assumes each entry in clocks carries a UILabel on the same object.
			_clocks.Add( new ClockHolder(holder, holder.GetComponent<UILabel>() ));
		}
		
	}

	public void toggleGameHolderMenu() {
		gameHolderMenuOpen = !gameHolderMenuOpen;
		
		if (gameHolderMenuOpen) {
			
			//set main menu to active
			gameHolderMenu.SetActive(true);
			
		} //end if
		else {
			gameHolderMenu.SetActive(false);
		} //end else
	} //end method definition
	
	public void quitApplication()
	{
		Application.Quit();
	}
	
	public bool isTimerRunning()
	{
		return clockIsRunning;
	}
	
	public void resetTimer() {
		//reset time elapsed to 0
		decrementAmount = 0;
		// Setting pauseTime too means that if the clock is paused, resuming adds only the time
		// since this reset.
		startTime = DateTime.Now;
		pauseTime = DateTime.Now;
		// Forces one redraw in Update even when the clock is stopped, so the zeroed time appears.
		updateTimeRequested = true;
	}
	
	public void toggleTimer() {
		
		//flip the variable
		clockIsRunning = !clockIsRunning;	
		//access the latest info in the button objects
		UISprite toggleButton = playPauseButton.GetComponent<UISprite>();
		UIButton btn = playPauseButton.GetComponent<UIButton>();
		
		//if this is the first time the timer has started
		if(!timeFirstStarted) {
			// The first start always runs the clock, since clockIsRunning was false and has just
			// been flipped to true.
			timeFirstStarted = true;
			startTime = DateTime.Now;
			toggleButton.spriteName = "Buttons_Pause";
			
			//also update hover, normal and pressed state
			btn.hoverSprite = "Buttons_Pause";
			btn.normalSprite = "Buttons_Pause";
			btn.pressedSprite = "Buttons_Pause";

			//pause is inactive
			isPauseActive = false;
			
			
		} //end if
		else {//its not the first time
			
			if(clockIsRunning) {//if the clock should continue running
				if(isPauseActive) {
					//reset start time - remove the difference from the
					// begining of the start time
					startTime = startTime.Add(DateTime.Now - pauseTime);
				}

				toggleButton.spriteName = "Buttons_Pause";

				//also update hover, normal and pressed state
				btn.hoverSprite = "Buttons_Pause";
				btn.normalSprite = "Buttons_Pause";
				btn.pressedSprite = "Buttons_Pause";

				//stop pause - if one is on
				isPauseActive = false;
				
				
				
				
				
				
			} //end if
			else {//it should stop running
				// Records when the pause began so resuming can skip the paused span.
				pauseTime = DateTime.Now;
				isPauseActive = true;
				toggleButton.spriteName = "Buttons_Next";
				
				//also update hover, normal and pressed state
				btn.hoverSprite = "Buttons_Next";
				btn.normalSprite = "Buttons_Next";
				btn.pressedSprite = "Buttons_Next";
				
				
				
			} //end else
			
			
			
		} //end else


	} //end method definition
	
	// Update is called once per frame
	void Update () {
		
		
		// While paused, startTime stays fixed, so the display is only refreshed by an explicit
		// request.
		if( this.clockIsRunning || this.updateTimeRequested ) {
			
			//reset request
			updateTimeRequested = false;
			
			//show the time
			TimeSpan ts = DateTime.Now - startTime;

			//update the visual representation of the time
			foreach(ClockHolder cHolder in _clocks) {
				if(cHolder.parent.activeSelf) {
					cHolder.clock.text = String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				}	
			} //end for

			//update the elapsed time
			timeElapsed = ts;
			 
			int lastDecrementAmount = this.decrementAmount;
			//every 10 mins a player is forced to vote
			//figure out how long that is in miliseconds
			if(decrementTime > TimeSpan.Zero) {
				// Whole intervals elapsed, truncated; e.g. 25 minutes with a 10 minute interval
				// gives 2.
				this.decrementAmount = (int)((timeElapsed.TotalMilliseconds / decrementTime.TotalMilliseconds)  );
			} else {
				// A zero interval would divide by zero, so no decrement applies.
				this.decrementAmount = 0; 
			} //end else
			
			
			// Flag is only ever set here; clearing it is left to whoever reads it.
			if(lastDecrementAmount != this.decrementAmount ) {
				this.decrementAmountHasChanged = true;
			} //end if 
			
			if (bigMenuOpen) {
				
				// Shown as a negative number, since each interval lowers the required vote count
				// by one.
				this.voteRequirementAdjustmentLabel.text = (this.decrementAmount * -1).ToString();
				
			} //end if
			
			
		} //end timer running
		
		/*
		 * if the time is dirty
		 */
		if(timeIsDirty) {
			
			//refetch the clocks since they may have changed
			initClocks();

			timeIsDirty = false;
			foreach(ClockHolder cHolder in _clocks) {
				if(cHolder.parent.activeSelf)
				{
					// Draws the last computed elapsed time, so a paused clock shows correctly on a
					// newly shown panel.
					cHolder.clock.text = String.Format("{0:D2}:{1:D2}:{2:D2}", timeElapsed.Hours, timeElapsed.Minutes, timeElapsed.Seconds);
				}
			}
			
			//also check the decrement timer
			decrementLabel.text = String.Format("{0:D2}:{1:D2}:{2:D2}", decrementTime.Hours, decrementTime.Minutes, decrementTime.Seconds);
			
		} //end if

	} //end update 
	
	public void triggerRoundStart() {
		
		// Reset first so a running clock restarts from zero rather than toggling into a pause.
		this.resetTimer();
		
		// Only start if stopped; toggling a running clock would pause it instead.
		if(!clockIsRunning) {
			this.toggleTimer();
		} //end if
		
	} //end method definition
    
	public void ToggleTimerMenu()
	{
		bigMenuOpen = !bigMenuOpen;
		
		if(bigMenuOpen == false) {

			AudioSource.PlayClipAtPoint(downsizeTimerSound, this.transform.position);

		}
		
		if(TimerHolders.Length > 0) {
			//do only if there are any holders
			foreach(GameObject go in TimerHolders)				
			{
				//flip the active state - when accessed there will be two items
				// 0 = timer widget just a clock
				// 1 = timer widget with + - controls
				go.SetActive(!go.activeSelf);
			}
		}
		
		// Marks the time dirty so the newly shown labels get drawn on the next frame.
		this.timeIsDirty = true;
	} //end method definition
    
	public void add5Min()
	{
		this.alterTime(new TimeSpan(0,5,0));

	}//end method definition

	public void sub5Min()
	{
		this.alterTime(-new TimeSpan(0,5,0));

	}//end method definition

	public void add30Sec()
	{
		this.alterTime(new TimeSpan(0,0,30));

	}//end method definition

	public void sub30Sec() 
	{
		this.alterTime(-new TimeSpan(0,0,30));

	}//end method definition
    
	private void alterTime(TimeSpan ts) {
		
		timeIsDirty = true;
		// Changes only the decrement interval, not the elapsed round time.
		decrementTime = decrementTime.Add(ts);
		
		// Clamp to zero, e.g. 0:20 minus 0:30 becomes 0:00, which turns decrementing off.
		if(decrementTime.TotalMilliseconds < 0) {
			decrementTime = TimeSpan.Zero;
		}
		
	} //end method definition



} //end class definition

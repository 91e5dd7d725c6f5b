using UnityEngine;
using Soomla.Store;

public class StoreCreationWork : MonoBehaviour {

//  ---------------------------------------------------
//	public variables
//	--------------------------------------------------- 
	//store reference
	public WolfnightAssets wolfnightAssets;
//  ---------------------------------------------------
//	private variables
//	--------------------------------------------------- 
	
//	---------------------------------------------------
//	functions
//	--------------------------------------------------- 
	// Use this for initialization
	void Start () {
		//initialize store object
		wolfnightAssets = new WolfnightAssets ();		
		// Subscribe before Initialize so the initialized event cannot fire before this handler is
		// attached.
		StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
		// Assets are created here in Start, so the store is not ready until this object's Start
		// has run.
		SoomlaStore.Initialize(wolfnightAssets);
				
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Handler for the store-initialized event; it takes no action, so nothing waits on store
	/// readiness.
	/// </summary>
	public void onSoomlaStoreInitialized() {
		//do nothing here
	
	}
}

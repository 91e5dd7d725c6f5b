using UnityEngine;

using Soomla.Store;

public class StoreManageScript : MonoBehaviour {

	private PlayGameScript playGameScript;

//  ---------------------------------------------------------------------
//	public variables
//	--------------------------------------------------------------------- 
	public StoreCreationWork storeReference;
	
//  ---------------------------------------------------------------------
//	private variables
//	--------------------------------------------------------------------- 
	
//	---------------------------------------------------------------------
//	functions
//	--------------------------------------------------------------------- 	
	// Use this for initialization
	void Start () {
		// Expects a PlayGameScript on the same GameObject; the lookup gives null if it is missing.
		playGameScript =  gameObject.GetComponent<PlayGameScript>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//has the user already paid for the game?
	public bool hasUserAlreadyPaid()
	{
		int balance;
		// A lifetime good holds a balance of at most one once bought; zero means not owned.
		balance =StoreInventory.GetItemBalance(WolfnightAssets.NO_ADS_LIFETIME_PRODUCT_ID);		
		Debug.Log("Checking SOOMLA ads status: "  + balance );
		
		// Any positive balance counts as paid, so a duplicate balance above one still reads as
		// paid.
		if(balance >= 1 )
		{
			
			return true;
		}
	
		return false;

	}//end method definition
	
	public void startStorePurchase()
	{
		// Purchase errors thrown here are only logged, so the caller gets no failure signal.
		try
		{
			StoreInventory.BuyItem(WolfnightAssets.NO_ADS_LIFETIME_PRODUCT_ID);	
		}
		catch(System.Exception e)
		{
			Debug.Log("SOOMLA/UNITY:" + e.Message);
		}
	}
}

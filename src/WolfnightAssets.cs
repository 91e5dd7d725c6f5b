/*
 * Defines the store catalog that StoreCreationWork passes to SoomlaStore.Initialize: a single
 * lifetime good, bought through the market under one product id, with empty currency, pack and
 * category lists. StoreManageScript uses the same id constant to check the good's balance and
 * start its purchase.
 */
using UnityEngine;
using Soomla.Store;

public class WolfnightAssets : IStoreAssets
{

	public const string NO_ADS_LIFETIME_PRODUCT_ID 	= "no_ads_product_wolfnight";

	/**
	 * Virtual Goods
	 */
	public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
		//name
		"No Ads For Wolfnight",
		//description
		"This removes all ads in Wolfnight permanently for your account.",		
		//item id
		NO_ADS_LIFETIME_PRODUCT_ID,  
		//purchase type
		new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 3.99)
	);


	/** IStoreAssets **/
	public int GetVersion() {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}

	public VirtualGood[] GetGoods() {
		// Each call returns a new array, but it always holds the one shared static good.
		return new [] { NO_ADS_LTVG };
	}
}

/*
 * Drives the player scene with command lines and checks what happens for unpaid and paid users
 * with ads, the store's single no-ads item, a notice that hides itself after a timeout, and the
 * rocking logo. Tests reach private state by reflection, either setting a store balance or moving
 * a start time back, so they never wait in real time. Assertions read the console text captured by
 * the base class, so they depend on the exact strings the scene prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class MiscTests : SceneTest
{
	[Fact]
	public void UnpaidUsersSeeBannersAndInterstitials()
	{
		Run("call PlayGameScript checkAndDisplayPlayGameAds false");
		Assert.Contains("AD LOADED.\nAD CODE: Showing ad.\nShowing a blank placeholder 320x50 banner at the bottom", output.ToString());
		// These are the panel heights with the ad gap in place; the paid-user test expects lower
		// heights once the gap is removed.
		Assert.Equal((182f, 325f, 186f), (Obj("Complete").transform.localPosition.y, Obj("Resurrect").transform.localPosition.y, Obj("RoundInProgress").transform.localPosition.y));
		Run("call PlayGameScript checkAndDisplayPlayGameAds true", "call PlayGameScript openInterstitial");
		Assert.Contains("banner at the top", output.ToString());
		Assert.Contains("Showing a blank placeholder interstitial", output.ToString());
		Assert.True(scene.play.playmakerCanIProceedWithoutAds());
		Run("call PlayGameScript openInterstitial", "call PlayGameScript closeAds");
		// Splitting gives one more piece than there are matches, so subtracting one counts them:
		// one interstitial for each of the two opens.
		Assert.Equal(2, output.ToString().Split("interstitial (").Length - 1);
		Assert.Contains("Hiding the 320x50 banner at the bottom", output.ToString());
	}

	[Fact]
	public void PaidUsersGetTheAdGapRemovedAndNoAds()
	{
		// balances is a private static dictionary; a count of 1 for the no-ads product marks it as
		// owned for this test.
		Dictionary<string, int> balances = (Dictionary<string, int>)typeof(StoreInventory).GetField("balances", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		balances[WolfnightAssets.NO_ADS_LIFETIME_PRODUCT_ID] = 1;
		try
		{
			Run("call PlayGameScript checkAndDisplayPlayGameAds false", "call PlayGameScript openInterstitial");
			Assert.Equal((5f, 143f, 9f), (Obj("Complete").transform.localPosition.y, Obj("Resurrect").transform.localPosition.y, Obj("RoundInProgress").transform.localPosition.y));
			Assert.DoesNotContain("Showing a blank", output.ToString());
			Assert.True(scene.play.playmakerCanIProceedWithoutAds());
		}
		finally
		{
			// The dictionary is static and outlives the test, so it is cleared in finally even
			// when an assertion fails; otherwise later tests would see a paid user.
			balances.Clear();
		}
	}

	[Fact]
	public void TheStoreOffersTheNoAdsItemAndAPurchaseDoesNotComplete()
	{
		Assert.Contains("Store initialized with 1 item(s)", output.ToString());
		Assert.Equal(WolfnightAssets.NO_ADS_LIFETIME_PRODUCT_ID, scene.editor.GetComponent<StoreManageScript>().storeReference.wolfnightAssets.GetGoods().Single().itemId);
		Run("call StoreManageScript startStorePurchase");
		Assert.Contains("SOOMLA/UNITY:No market is reachable", output.ToString());
		Assert.False(scene.editor.GetComponent<StoreManageScript>().hasUserAlreadyPaid());
	}

	[Fact]
	public void NoticeHidesFiveSecondsAfterItShowsAndStartsAgain()
	{
		FieldInfo startTime = typeof(ActivateAndStopAfterAWhile).GetField("startTime", BindingFlags.NonPublic | BindingFlags.Instance);
		ActivateAndStopAfterAWhile notice = Obj("Notice").GetComponent<ActivateAndStopAfterAWhile>();
		// Four seconds ago keeps the notice shown after a frame; 5.1 seconds passes the
		// five-second limit, so the next frame hides it.
		startTime.SetValue(notice, DateTime.Now.AddSeconds(-4));
		Run("frames 1");
		Assert.True(Shown("Notice"));
		startTime.SetValue(notice, DateTime.Now.AddSeconds(-5.1));
		Run("frames 1");
		Assert.False(Shown("Notice"));
		Run("call Notice startMeUp");
		Assert.True(Shown("Notice"));
	}

	[Fact]
	public void LogoRocksWithinFifteenDegrees()
	{
		List<float> angles = new List<float>();
		for (int i = 0; i < 90; i++)
		{
			Run("frames 1");
			angles.Add(Obj("Logo").transform.eulerAngles.z);
		}
		// Angles wrap at 360, so a tilt of -15 reads as 345; the band allows 16.2 on either side,
		// a 1.2-degree margin.
		Assert.All(angles, d => Assert.True(d < 16.2f || d > 343.8f, d.ToString()));
		// Over 90 frames both ends near +15 and 345 must be reached, so the logo has to swing both
		// ways.
		Assert.Contains(angles, d => d > 13f && d < 17f);
		Assert.Contains(angles, d => d > 343f && d < 347f);
	}
}

// Stand-in for the Google Mobile Ads plugin (ad service). No ad network is reached: a load gives a blank
// placeholder ad, showing prints what would show, and an interstitial is closed at once after it shows.
// BannerView and InterstitialAd get their device clients from src's GoogleMobileAdsClientFactory.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public readonly int width;
		public readonly int height;

		AdSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class AdRequest
	{
		public readonly List<string> testDevices = new List<string>();
		public readonly List<string> keywords = new List<string>();

		public class Builder
		{
			readonly AdRequest request = new AdRequest();

			public Builder AddTestDevice(string deviceId)
			{
				request.testDevices.Add(deviceId);
				return this;
			}

			public Builder AddKeyword(string keyword)
			{
				request.keywords.Add(keyword);
				return this;
			}

			public AdRequest Build()
			{
				return request;
			}
		}
	}

	public class BannerView : IAdListener
	{
		readonly IGoogleMobileAdsBannerClient client;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(this);
			client.CreateBannerView(adUnitId, adSize, position);
		}

		public void LoadAd(AdRequest request) => client.LoadAd(request);
		public void Show() => client.ShowBannerView();
		public void Hide() => client.HideBannerView();
		public void Destroy() => client.DestroyBannerView();

		void IAdListener.FireAdLoaded() => AdLoaded?.Invoke(this, EventArgs.Empty);
		void IAdListener.FireAdFailedToLoad(string message) => AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message });
		void IAdListener.FireAdClosed()
		{
		}
	}

	public class InterstitialAd : IAdListener
	{
		readonly IGoogleMobileAdsInterstitialClient client;

		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
			client = GoogleMobileAdsClientFactory.GetGoogleMobileAdsInterstitialClient(this);
			client.CreateInterstitialAd(adUnitId);
		}

		public void LoadAd(AdRequest request) => client.LoadAd(request);
		public bool IsLoaded() => client.IsLoaded();
		public void Show() => client.ShowInterstitial();
		public void Destroy() => client.DestroyInterstitial();

		void IAdListener.FireAdLoaded()
		{
		}
		void IAdListener.FireAdFailedToLoad(string message) => AdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = message });
		void IAdListener.FireAdClosed() => AdClosed?.Invoke(this, EventArgs.Empty);
	}
}

namespace GoogleMobileAds.Common
{
	public interface IAdListener
	{
		void FireAdLoaded();
		void FireAdFailedToLoad(string message);
		void FireAdClosed();
	}

	public interface IGoogleMobileAdsBannerClient
	{
		void CreateBannerView(string adUnitId, Api.AdSize adSize, Api.AdPosition position);
		void LoadAd(Api.AdRequest request);
		void ShowBannerView();
		void HideBannerView();
		void DestroyBannerView();
	}

	public interface IGoogleMobileAdsInterstitialClient
	{
		void CreateInterstitialAd(string adUnitId);
		void LoadAd(Api.AdRequest request);
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}
}

namespace GoogleMobileAds.Android
{
	/// <summary>
	/// The device side of a banner: loads a blank placeholder ad and prints what it would show.
	/// </summary>
	public class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		readonly IAdListener listener;
		string description;
		bool loaded;

		public AndroidBannerClient(IAdListener listener)
		{
			this.listener = listener;
		}

		public void CreateBannerView(string adUnitId, Api.AdSize adSize, Api.AdPosition position)
		{
			description = adSize.width + "x" + adSize.height + " banner at the " + position.ToString().ToLower() + " (" + adUnitId + ")";
		}

		public void LoadAd(Api.AdRequest request)
		{
			// The request is ignored, and AdLoaded is raised before LoadAd returns. No client here
			// ever raises AdFailedToLoad. The real plugin fetches the ad from the network and
			// reports success or failure later.
			loaded = true;
			listener.FireAdLoaded();
		}

		public void ShowBannerView()
		{
			Debug.Log(loaded ? "Showing a blank placeholder " + description : "No ad loaded for the " + description);
		}

		public void HideBannerView()
		{
			Debug.Log("Hiding the " + description);
		}

		public void DestroyBannerView()
		{
			loaded = false;
		}
	}

	/// <summary>
	/// The device side of an interstitial: loads a blank placeholder ad, prints it and closes it at once.
	/// </summary>
	public class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		readonly IAdListener listener;
		string adUnitId;
		bool loaded;

		public AndroidInterstitialClient(IAdListener listener)
		{
			this.listener = listener;
		}

		public void CreateInterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(Api.AdRequest request)
		{
			loaded = true;
			listener.FireAdLoaded();
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void ShowInterstitial()
		{
			if (loaded)
			{
				loaded = false;
				Debug.Log("Showing a blank placeholder interstitial (" + adUnitId + ")");
				// AdClosed is raised before Show returns, with no user action. The real plugin
				// raises it only when the user dismisses the full-screen ad.
				listener.FireAdClosed();
			}
		}

		public void DestroyInterstitial()
		{
			loaded = false;
		}
	}
}

// Stand-in for the Soomla store (billing service). No market is reached: nothing is ever bought, so every
// balance is 0 and a purchase fails with an exception.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public class PurchaseWithMarket
	{
		public readonly string productId;
		public readonly double price;

		public PurchaseWithMarket(string productId, double price)
		{
			this.productId = productId;
			this.price = price;
		}
	}

	public abstract class VirtualGood
	{
		public readonly string name;
		public readonly string description;
		public readonly string itemId;
		public readonly PurchaseWithMarket purchaseType;

		protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType)
		{
			this.name = name;
			this.description = description;
			this.itemId = itemId;
			this.purchaseType = purchaseType;
		}
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCurrency
	{
	}

	public class VirtualCurrencyPack
	{
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized = delegate { };
	}

	public static class SoomlaStore
	{
		internal static readonly Dictionary<string, VirtualGood> goods = new Dictionary<string, VirtualGood>();

		public static void Initialize(IStoreAssets storeAssets)
		{
			foreach (VirtualGood good in storeAssets.GetGoods())
			{
				goods[good.itemId] = good;
			}
			Debug.Log("Store initialized with " + goods.Count + " item(s)");
			StoreEvents.OnSoomlaStoreInitialized();
		}
	}

	public static class StoreInventory
	{
		// Balances as the market reports them; no market is reached here, so none is ever credited.
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId)
		{
			int balance;
			return balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		public static void BuyItem(string itemId)
		{
			// An unknown item id throws InvalidOperationException in this stub, where the Soomla
			// store throws its own VirtualItemNotFoundException.
			if (!SoomlaStore.goods.ContainsKey(itemId))
			{
				throw new InvalidOperationException("No store item " + itemId);
			}
			throw new InvalidOperationException("No market is reachable: the purchase of " + itemId + " did not complete");
		}
	}
}

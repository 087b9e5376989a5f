// Stand-in for UnityEngine.Purchasing (Unity IAP, the app-store billing service): unpaid. The store initializes with the
// products asked for; a purchase fails as declined unless a test's own call TestStore.Approve(id) has approved it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { NoProductsAvailable }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<string> ids = new List<string>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
		/// <summary>
		/// The type argument is dropped, so consumable and non-consumable products behave alike
		/// here. Unity IAP keeps the type in each product's definition.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			ids.Add(id);
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
	}

	public class ProductCollection
	{
		internal Product[] all;
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// The metadata is made up rather than read from a store. The first five products added
			// get these prices in order, and every later one gets the last price. The title is the
			// id after its last dot, with underscores turned into spaces.
			string[] prices = { "$0.99", "$1.99", "$2.99", "$4.99", "$9.99" };
			var store = new Store { listener = listener, products = new ProductCollection { all = builder.ids.Select((id, i) => new Product
			{
				definition = new ProductDefinition { id = id },
				metadata = new ProductMetadata { localizedPriceString = prices[Math.Min(i, prices.Length - 1)], localizedTitle = id.Substring(id.LastIndexOf('.') + 1).Replace('_', ' ') }
			}).ToArray() } };
			EngineHost.Post(() =>
			{
				if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}

		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				if (TestStore.approved.Remove(product.definition.id))
					EngineHost.Post(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
				else
					EngineHost.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
		}
	}

	// The only way to have a purchase paid: a test approves one purchase of the product (cleared on EngineHost reset).
	public static class TestStore
	{
		internal static readonly List<string> approved = new List<string>();
		static TestStore() { EngineHost.OnReset += approved.Clear; }
		public static void Approve(string productId) { approved.Add(productId); }
	}
}

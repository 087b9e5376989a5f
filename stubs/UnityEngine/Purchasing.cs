// Stand-in for UnityEngine.Purchasing (Unity IAP, the app-store billing service): unpaid. The store initializes with the
// products asked for; a purchase fails as declined unless a test's own call TestStore.Approve(id) has approved it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IPurchasingModule { }
	public interface IExtensionProvider { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string isoCurrencyCode => "USD";
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase => true;
		public string transactionID { get; internal set; }
		public bool hasReceipt => transactionID != null;
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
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
			string[] prices = { "$0.99", "$1.99", "$2.99", "$4.99", "$9.99" };
			var store = new Store(listener, builder.products.Select((d, i) => new Product
			{
				definition = d,
				metadata = new ProductMetadata { localizedPriceString = prices[Math.Min(i, prices.Length - 1)], localizedTitle = d.id.Substring(d.id.LastIndexOf('.') + 1).Replace('_', ' ') }
			}).ToArray());
			EngineHost.Post(() =>
			{
				if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(store, store);
			});
		}

		class Store : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; private set; }
			public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection { all = all }; }

			public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
			public void InitiatePurchase(Product product)
			{
				if (product == null || !products.all.Contains(product))
					EngineHost.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
				else if (TestStore.Take(product.definition.id))
					EngineHost.Post(() => { product.transactionID = Guid.NewGuid().ToString("N"); listener.ProcessPurchase(new PurchaseEventArgs(product)); });
				else
					EngineHost.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
			public void ConfirmPendingPurchase(Product product) { }
		}
	}

	// The only way to have a purchase paid: a test approves one purchase of the product (cleared on EngineHost reset).
	public static class TestStore
	{
		static readonly Dictionary<string, int> approved = new Dictionary<string, int>();
		static TestStore() { EngineHost.OnReset += approved.Clear; }
		public static void Approve(string productId) { approved[productId] = approved.TryGetValue(productId, out int n) ? n + 1 : 1; }
		internal static bool Take(string productId)
		{
			if (!approved.TryGetValue(productId, out int n) || n == 0) return false;
			approved[productId] = n - 1;
			return true;
		}
	}
}

// Stands in for Unity IAP (UnityEngine.Purchasing, .Security) and the generated tangle classes.
// Billing stand-in: a purchase answers unpaid (PaymentDeclined) unless a test's own call sets
// FakeStore.Paying; then it issues a receipt of its own format that CrossPlatformValidator reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public static class FakeStore
	{
		public static bool Paying;
	}

	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }
	public enum InitializationFailureReason { }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
	}

	public class Product
	{
		public ProductDefinition definition;
		public string receipt;
		public bool hasReceipt { get { return receipt != null; } }
		/// <summary>
		/// Always true in this stub, whereas Unity IAP reports what the store says.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
	}

	public class ProductCollection
	{
		internal List<Product> all;
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public interface IStoreListener
	{
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = new ProductCollection { all = builder.products } };
			// OnInitialized runs before Initialize returns and initialization never fails here,
			// unlike Unity IAP, which finishes initializing asynchronously and can report failure.
			listener.OnInitialized(store, store);
		}
	}

	internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		internal IStoreListener listener;
		public ProductCollection products { get; internal set; }

		public void InitiatePurchase(Product product)
		{
			if (!FakeStore.Paying)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "Store", "FakeStore" }, { "TransactionID", Guid.NewGuid().ToString("N") },
				{ "Payload", product.definition.id }, { "Date", DateTime.UtcNow.ToString("o") } });
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		// Receipts are kept by the products themselves, so there is nothing more to restore.
		public void RestoreTransactions(Action<bool> callback) { callback(true); }
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	internal class Receipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string transactionID { get; internal set; }
	}

	// The tangle data holds no key: receipts are checked for the store stand-in's format only.
	public class CrossPlatformValidator
	{
		/// <summary>
		/// The arguments are ignored, unlike Unity IAP, which checks receipts against them.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			try
			{
				Dictionary<string, string> r = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
				if (r["Store"] != "FakeStore")
					throw new IAPSecurityException("Receipt from an unknown store");
				return new IPurchaseReceipt[] { new Receipt { productID = r["Payload"], transactionID = r["TransactionID"], purchaseDate = DateTime.Parse(r["Date"], null, DateTimeStyles.RoundtripKind) } };
			}
			catch (Exception e) when (!(e is IAPSecurityException))
			{
				throw new IAPSecurityException("Malformed receipt: " + e.Message);
			}
		}
	}

	public class GooglePlayTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}

	public class AppleTangle
	{
		public static byte[] Data() { return new byte[0]; }
	}
}

// Stands in for Unity IAP (UnityEngine.Purchasing): a plain stand-in for running here.
// No store takes money on this machine: every purchase is reported as failed (payment declined),
// unless a test has set StandardPurchasingModule.testPaid, in which case the purchase succeeds
// with a receipt made here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		/// <summary>
		/// JSON {"Store", "TransactionID", "Payload"}; null until bought.
		/// </summary>
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule
	{
		/// <summary>
		/// Off: the store declines every payment. Only a test may switch it on.
		/// </summary>
		public static bool testPaid;

		public static StandardPurchasingModule Instance()
		{
			// Each call makes a new module, where Unity IAP hands back the same module on every
			// call.
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			// The module is not used here, while Unity IAP builds the store configuration from the
			// modules it is given.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Answers the listener at once.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if(builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			LocalStore store = new LocalStore(listener, builder.products);
			listener.OnInitialized(store, store);
		}

		class LocalStore : IStoreController, IExtensionProvider
		{
			const string storeName = "LocalTestStore";

			readonly IStoreListener listener;
			readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

			internal LocalStore(IStoreListener listener, List<ProductDefinition> definitions)
			{
				this.listener = listener;
				foreach(ProductDefinition d in definitions)
				{
					products[d.id] = new Product(d);
				}
			}

			public void InitiatePurchase(string productId)
			{
				Product product;
				if(!products.TryGetValue(productId, out product))
				{
					listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if(!StandardPurchasingModule.testPaid)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = Guid.NewGuid().ToString("N");
				string payload = productId + "." + product.transactionID;
				product.receipt = "{\"Store\":\"" + storeName + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
				// The listener's answer is dropped; Unity IAP keeps a purchase answered Pending
				// open until it is confirmed, and this stub's enum has no Pending.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}

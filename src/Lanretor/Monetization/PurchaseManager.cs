/*
 * Sets up Unity IAP with every product of the default catalogue and sells them. Init starts the
 * store once and calls back from OnInitialized. Purchase asks the store, and ProcessPurchase hands
 * the receipt to the Validator. The purchase stays pending until the validator answers: Success
 * confirms it and raises PurchaseCompleted, and any other result raises PurchaseFailed. The
 * controller and extensions kept from initialization serve all the later calls.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Lanretor.Util;

namespace Lanretor.Monetization
{
	/// <summary>
	/// The answer a validator gives. Only Success lets a purchase be granted; every other value
	/// fails it as SignatureInvalid.
	/// </summary>
	public enum ValidationResult
	{
		Success,
		Unknown,
		InvalidReceipt,
		ReceiptAlreadyUsed,
		ReceiptCancelled,
		ReceiptDoesNotContainInAppItems,
		ReceiptContainsMultipleInAppItems,
		InvalidBundleID,
		InvalidCurrencyCode,
		InvalidOrMissingKey
	}

	// Checks a purchase's receipt with a server before it is granted
	public interface IPurchaseValidator
	{
		void ValidatePurchase (Product purchasedProduct, Action<Product, ValidationResult> result);
	}

	/// <summary>
	/// Sells the catalogue's products through the store; a paid purchase is granted once its Validator accepts the receipt
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/Purchase Manager")]
	public class PurchaseManager : SingletonBehaviour<PurchaseManager>, IStoreListener
	{
		private IStoreController _controller;

		private IExtensionProvider _extensions;

		private Action<PurchaseManager> _initCallback;

		public IPurchaseValidator Validator { get; set; }

		public Product[] Products {
			get {
				// Empty until the store has initialized.
				return _controller != null ? _controller.products.all : new Product[0];
			}
		}

		public string AmazonUserId {
			get {
				return _extensions != null ? _extensions.GetExtension<IAmazonExtensions>().amazonUserId : null;
			}
		}

		private Action<PurchaseManager, Product, ValidationResult> _purchaseCompleted;

		public event Action<PurchaseManager, Product, ValidationResult> PurchaseCompleted {
			add {
				// Removing the handler before adding it keeps one handler from being added twice.
				_purchaseCompleted -= value;
				_purchaseCompleted += value;
			}
			remove {
				_purchaseCompleted -= value;
			}
		}

		private Action<PurchaseManager, Product, PurchaseFailureReason> _purchaseFailed;

		public event Action<PurchaseManager, Product, PurchaseFailureReason> PurchaseFailed {
			add {
				_purchaseFailed -= value;
				_purchaseFailed += value;
			}
			remove {
				_purchaseFailed -= value;
			}
		}

		public void Init (Action<PurchaseManager> callback)
		{
			// Already initialized: the callback is answered at once, without building the store
			// again.
			if (_controller != null) {
				callback(this);
				return;
			}

			// OnInitialized calls this later. A second Init before the store answers replaces the
			// first callback.
			_initCallback = callback;

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (ProductCatalogItem item in ProductCatalog.LoadDefaultCatalog().allProducts) {
				builder.AddProduct(item.id, item.type);
			}
			UnityPurchasing.Initialize(this, builder);
		}

		public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
		{
			Print("Store initialized with " + controller.products.all.Length + " products");
			_controller = controller;
			_extensions = extensions;

			if (_initCallback != null) {
				_initCallback(this);
			}
		}

		public void OnInitializeFailed (InitializationFailureReason error)
		{
			// Only logs the error; the stored init callback is not called on this path.
			Print("Failed to initialize the store: " + error);
		}

		public void Purchase (string productId)
		{
			if (_controller == null) {
				// With no store, the purchase fails at once with a null product, so PurchaseFailed
				// listeners must accept null.
				OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
				return;
			}

			Print("Purchasing " + productId);
			_controller.InitiatePurchase(productId);
		}

		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{
			Product product = e.purchasedProduct;
			Print("Paid for " + product.definition.id + ". Validating receipt.");

			// Validator must be set before any purchase arrives. Its answer may come later than
			// this method's return.
			Validator.ValidatePurchase(product, (Product validated, ValidationResult result) => {
				if (result == ValidationResult.Success) {
					_controller.ConfirmPendingPurchase(validated);

					if (_purchaseCompleted != null) {
						_purchaseCompleted(this, validated, result);
					}
				}
				else {
					Print("Receipt of " + validated.definition.id + " is not valid: " + result);
					OnPurchaseFailed(validated, PurchaseFailureReason.SignatureInvalid);
				}
			});

			// Pending keeps the transaction open until ConfirmPendingPurchase. A failed check
			// leaves it unconfirmed.
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// Reached both from the store's own failures and from this class, when there is no store
		/// or the receipt is rejected.
		/// </summary>
		public void OnPurchaseFailed (Product product, PurchaseFailureReason reason)
		{
			Print("Purchase failed: " + reason);

			if (_purchaseFailed != null) {
				_purchaseFailed(this, product, reason);
			}
		}
	}
}

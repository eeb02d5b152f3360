/*
 * Handles app store purchasing. The constructor registers each ProductIDs value by its name as a
 * consumable and starts initialization. OnInitialized stores the controller that BuyConsumable
 * needs. ProcessPurchase passes each receipt to the server, which credits the player.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Com.SelteTro.Loaded8s
{
    /// <summary>
    /// Buys the coin packs through the app store; a paid receipt is handed to the server, which
    /// credits the player.
    /// </summary>
    public class IAPController : IStoreListener
    {
        /// <summary>
        /// Null until the store reports it is initialized; until then, BuyConsumable only shows a
        /// failure message.
        /// </summary>
        private IStoreController controller;

        public IAPController()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (ProductIDs id in Enum.GetValues(typeof(ProductIDs)))
            {
                builder.AddProduct(id.ToString(), ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void BuyConsumable(ProductIDs id)
        {
            if (controller == null)
            {
                Debug.LogError("The store is not ready");
                Toolbox.message.OK("purchase-failed");
                return;
            }
            controller.InitiatePurchase(id.ToString());
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("The store failed to initialize: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // Reads the store's receipt text into a Receipt; the server then verifies its payload
            // and store name.
            var receipt = (Receipt)Serialization.Serializer.Deserialize(typeof(Receipt), e.purchasedProduct.receipt);
            Debug.Log(receipt);
            GameController.Instance.networkController.VerifyPurchase(receipt.Payload, receipt.Store, (res) => {
                Toolbox.message.OK(res.error == ErrorType.ALL_FINE ? "purchase-completed" : "purchase-failed");
            });
            // Reported complete at once, before the server answers; the server's answer only
            // chooses which message the player sees.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
            Toolbox.message.OK("purchase-failed");
        }
    }
}

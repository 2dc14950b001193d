// Stand-in for Unity IAP (UnityEngine.Purchasing) with the project's modified codeless IAPButton
// (its OnPurchaseFromPC event). The store answers unpaid: every purchase fails with PaymentDeclined,
// unless a test's own call sets StandInStore.AnswerPaid. On a PC player the button raises
// OnPurchaseFromPC(productType) instead of buying through the store.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; private set; }

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public static class StandInStore
    {
        /// <summary>Only tests set this; nothing else does. While false every purchase is declined.</summary>
        public static bool AnswerPaid;

        internal static void Purchase(string productId, Action<Product> completed, Action<Product, PurchaseFailureReason> failed)
        {
            var product = new Product(new ProductDefinition(productId));
            bool paid = AnswerPaid;
            Engine.Post(() =>
            {
                if (paid)
                    completed(product);
                else
                    failed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }
    }

    public class IAPListener : MonoBehaviour { }

    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable]
        public class OnPurchaseFailedEvent : UnityEventBase
        {
            public void AddListener(Action<Product, PurchaseFailureReason> call) { Add(call); }
            public void RemoveListener(Action<Product, PurchaseFailureReason> call) { Remove(call); }
            public void Invoke(Product product, PurchaseFailureReason reason)
            {
                foreach (Action<Product, PurchaseFailureReason> call in Snapshot())
                    call(product, reason);
            }
        }

        /// <summary>The project's addition: a PC player buys through a web checkout instead of the store.</summary>
        public static event Action<int> OnPurchaseFromPC;

        public string productId;
        /// <summary>The product's number sent to the web checkout (generateUrl "ptype") on a PC player.</summary>
        public int productType;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(PurchaseProduct);
        }

        public void PurchaseProduct()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                if (OnPurchaseFromPC != null)
                    OnPurchaseFromPC(productType);
                return;
            }
            StandInStore.Purchase(productId, p => onPurchaseComplete.Invoke(p), (p, reason) => onPurchaseFailed.Invoke(p, reason));
        }
    }
}

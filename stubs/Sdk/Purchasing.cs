// Stand-in for Unity IAP's codeless IAPButton and its store manager: products and prices come
// from a small catalogue here, and every purchase answers unpaid (onPurchaseFailed). Only a
// test's own call to ApproveNextPurchase lets the next one succeed.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in listeners.ToArray()) call(arg0, arg1);
        }

        internal override UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            UnityEvent<T0, T1> copy = (UnityEvent<T0, T1>)MemberwiseClone();
            copy.listeners = new List<UnityAction<T0, T1>>(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;

    }

    public class Product
    {
        public ProductMetadata metadata;
    }

    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        /// <summary>The button's tap: asks the store manager to buy productId.</summary>
        public void PurchaseProduct()
        {
            IAPButtonStoreManager.Instance.InitiatePurchase(this);
        }

        public class IAPButtonStoreManager
        {
            static IAPButtonStoreManager instance;
            readonly Dictionary<string, Product> catalogue = new Dictionary<string, Product>();
            bool approveNext;

            IAPButtonStoreManager()
            {
                AddProduct("lontong60", 12000);
                AddProduct("lontong150", 29000);
                AddProduct("lontong400", 69000);
                AddProduct("lontongx2.v2", 15000);
                AddProduct("removeads", 25000);
                AddProduct("wardrobe.special", 10000);
            }

            public static IAPButtonStoreManager Instance
            {
                get { return instance ?? (instance = new IAPButtonStoreManager()); }
            }

            internal static void Reset()
            {
                instance = null;
            }

            void AddProduct(string id, decimal price)
            {
                catalogue[id] = new Product { metadata = new ProductMetadata { localizedPrice = price } };
            }

            public Product GetProduct(string productID)
            {
                return catalogue.TryGetValue(productID, out Product p) ? p : null;
            }

            /// <summary>Test-only: the next purchase is paid.</summary>
            public void ApproveNextPurchase()
            {
                approveNext = true;
            }

            /// <summary>
            /// Both outcomes are reported synchronously in this stub, inside the button's
            /// PurchaseProduct call. Unity IAP reports a purchase's result later, once the store
            /// answers.
            /// </summary>
            public void InitiatePurchase(IAPButton button)
            {
                Product product = GetProduct(button.productId);
                if (product == null)
                {
                    Debug.Log("[IAP stand-in] unknown product " + button.productId);
                    button.onPurchaseFailed.Invoke(null, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (approveNext)
                {
                    approveNext = false;
                    Debug.Log("[IAP stand-in] purchase paid: " + button.productId);
                    button.onPurchaseComplete.Invoke(product);
                    return;
                }
                Debug.Log("[IAP stand-in] purchase unpaid: " + button.productId);
                button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}

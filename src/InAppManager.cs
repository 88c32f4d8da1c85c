using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Starts the store with both paid extras and reads their prices once it has answered.
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener
{
    public static InAppManager Instance;

    public string customGameID;
    public string customWordGameID;

    private IStoreController storeController;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(customGameID, ProductType.NonConsumable);
            builder.AddProduct(customWordGameID, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The store's price text, or "" while the store has not answered.
    /// </summary>
    public string CheckItemPrice(string id)
    {
        if (storeController == null)
        {
            return "";
        }

        return storeController.products.WithID(id).metadata.localizedPriceString;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }
}

/*
 * Keeps a single purchasing object across scenes that registers the five shop products with Unity
 * IAP, starts purchases by shop index 1 to 5 and passes each completed purchase to
 * Shop.instance.CompletedPurchase with that same index. Until the store calls OnInitialized and
 * the controller is stored, GetProduct returns null and BuyProduct only logs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchaser : MonoBehaviour, IStoreListener
{
  public static InAppPurchaser instance;

  // Shop's packages 1..5: three diamond packs, no ads, no ads + 4000 diamonds.
  private static readonly string[] productNames = { "diamond_pack_1", "diamond_pack_2", "diamond_pack_3", "no_ads", "no_ads_4000_diamonds" };
  private IStoreController controller;

  void Awake()
  {
    // Only the first instance survives scene loads and initializes the store; any later copy
    // destroys itself, so the store is initialized once.
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(gameObject);
      InitPurchasing();
    }
    else if (instance != null)
    {
      Destroy(gameObject);
    }
  }

  void InitPurchasing()
  {
    ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    for (int i = 1; i <= productNames.Length; i++)
    {
      // Only index 4 is non-consumable, so the store keeps it owned; the other products can be
      // bought repeatedly.
      builder.AddProduct(GetProductID(i), i == 4 ? ProductType.NonConsumable : ProductType.Consumable);
    }
    UnityPurchasing.Initialize(this, builder);
  }

  public string GetProductID(int id)
  {
    // Index 1 gives identifier + ".diamond_pack_1"; an index outside 1..5 throws
    // IndexOutOfRangeException.
    return Application.identifier + "." + productNames[id - 1];
  }

  public Product GetProduct(int id)
  {
    if (controller == null)
      return null;
    return controller.products.WithID(GetProductID(id));
  }

  public void BuyProduct(int id)
  {
    Product product = GetProduct(id);
    if (product != null)
      controller.InitiatePurchase(product);
    else
      Debug.Log("InAppPurchaser: store not ready for product " + GetProductID(id));
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
  {
    this.controller = controller;
  }

  public void OnInitializeFailed(InitializationFailureReason error)
  {
    Debug.Log("InAppPurchaser: store initialization failed: " + error);
  }

  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
  {
    for (int i = 1; i <= productNames.Length; i++)
    {
      if (e.purchasedProduct.definition.id == GetProductID(i) && Shop.instance != null)
      {
        Shop.instance.CompletedPurchase(i);
        return PurchaseProcessingResult.Complete;
      }
    }
    // Not credited (the shop is closed): the store keeps it pending and delivers it again.
    return PurchaseProcessingResult.Pending;
  }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
  {
    Debug.Log("InAppPurchaser: purchase of " + product.definition.id + " failed: " + reason);
  }
}

using UnityEngine;

/// <summary>
/// In-app purchases: the remove-ads product.
/// </summary>
public class IAPHandler : MonoBehaviour
{
    public static IAPHandler Instance;
    public string productRemoveAds = "remove_ads";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnRemoveAds()
    {
        // Ads go only once the store answers that the product is paid.
        if (Billing.Purchase(productRemoveAds))
        {
            AdMobHandler.Instance.OnRemoveAds();
        }
    }
}

/*
 * Records one-time purchases as a 0 or 1 integer in PlayerPrefs, keyed by a fixed prefix plus the
 * product code. It is reached through a persistent singleton that is created on first access.
 */
using UnityEngine;

public class NonConsumableProductsManager : MonoBehaviour_CustomBase
{
    public const string NonConsumableProducts_PLAYERPREFS_PREFIX = "NonConsumablePurchase_";

    protected static NonConsumableProductsManager _manager = null;
    public static NonConsumableProductsManager manager {
        get {
            if (_manager == null)
            {
                GameObject singletonObject = new GameObject();
                singletonObject.name = "NonConsumableProductsManager (AutoInstantiated)";
                singletonObject.AddComponent<NonConsumableProductsManager>();
            }
            
            return _manager;
        }
        
        protected set
        {
            _manager = value;
        }
    }

    void Awake()
	{
		if (!_manager) {
			manager = this;

			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
		}
	}


    public bool IsNonConsumableProductPurchased(string productCode)
    {
        // Querying an unknown code first writes a 0 entry, so a read also creates the key; only a
        // stored 1 counts as purchased.
        if (!PlayerPrefs.HasKey(NonConsumableProducts_PLAYERPREFS_PREFIX+productCode)) {
            PlayerPrefs.SetInt(NonConsumableProducts_PLAYERPREFS_PREFIX+productCode, 0);
        }

        return PlayerPrefs.GetInt(NonConsumableProducts_PLAYERPREFS_PREFIX+productCode, 0) == 1;
    }

    public void PurchaseNonConsumableProduct(string productCode)
    {
        // Purchasing the same code a second time only logs a warning and leaves the stored 1
        // unchanged.
        if (IsNonConsumableProductPurchased(productCode)) {
            Debug.LogWarning("Product "+productCode+" is already purchased.");
            return;
        }

        PlayerPrefs.SetInt(NonConsumableProducts_PLAYERPREFS_PREFIX+productCode, 1);
    }

}

/*
 * Drives the in-app purchase panel for two store products, "Doubler" and "StarterPack".
 * UpdateChanges sets the labels, prices and visibility from the ad-removed flag and the store's
 * purchase state. It runs once in Awake and again every frame from Update, so the panel follows
 * purchase changes without explicit refresh calls. The two request handlers start a purchase and
 * raise m_ServerConnectMask, which stays up until OnNetworkReponsed lowers it and asks the save
 * data to check the starter pack.
 */
using UnityEngine;
public class IAPController : MonoBehaviour
{
	public static IAPController Instance;

	public GameObject m_ServerConnectMask;
	public UILocalizedLabel m_IAPDoublerLabel;
	public UILocalizedLabel m_IAPRemoveAdLabel;
	public UILabel m_IAPCostLabel;
	// starter pack item
	public UILocalizedLabel m_IAPStarterPackLabel;
	public UILocalizedLabel m_StarterPackPurchasedLabel;
	public UILabel m_StarterPackCostLabel;
	public UILabel m_GloryLabel;
	public UILabel m_IngotLabel;
	public GameObject m_StarterPackAmounts;
	[SerializeField] GameObject m_IAPCost;
	public GameObject m_RestoreButton;

	void Awake()
	{
		// The last instance to wake becomes the static Instance.
		Instance = this;

		// Update Contents
		UpdateChanges();
	}

	void UpdateChanges()
	{
		m_RestoreButton.SetActive(Application.platform==RuntimePlatform.IPhonePlayer);
		// double-labels
		if (ManagerEssential.IsAdRemoved==true){
			m_IAPCostLabel.text = Localization.Get("TEXT_UI_THANK_YOU_FOR_SUPPORT");
		}else{
			m_IAPDoublerLabel.SetKey("TEXT_UI_ALWAYS_DOUBLE_INCOME");
			m_IAPRemoveAdLabel.gameObject.SetActive(true);
			
			// Shows the localized price string that the store manager reports for "Doubler".
			UM_InAppProduct product = SA_Singleton<UM_InAppPurchaseManager>.Instance.GetProductById("Doubler");
			
			m_IAPCostLabel.text = product.LocalizedPrice;
		}

		if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("StarterPack")){
			m_StarterPackCostLabel.text = Localization.Get("TEXT_UI_THANK_YOU_FOR_SUPPORT");
			m_StarterPackAmounts.SetActive(false);
			m_StarterPackPurchasedLabel.gameObject.SetActive(true);
		}else{
			UM_InAppProduct product = SA_Singleton<UM_InAppPurchaseManager>.Instance.GetProductById("StarterPack");
			m_StarterPackCostLabel.text = product.LocalizedPrice;
			m_StarterPackAmounts.SetActive(true);
			// The starter pack contents shown here are fixed display values, 1000 and 2500, and
			// are not read from product data.
			m_GloryLabel.text = string.Format("{0}",1000);
			m_IngotLabel.text = string.Format("{0}",2500);
			m_StarterPackPurchasedLabel.gameObject.SetActive(false);
		}
	}

	public void OnIAPRequested()
	{
		if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited==false){
			SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
		}

		// If purchasing is still unavailable after the Init call above, the request is dropped
		// with no mask shown and no feedback.
		if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable==true){
			if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("Doubler")==false){
				// The mask stays up while the purchase runs, and only OnNetworkReponsed hides it.
				m_ServerConnectMask.SetActive(true);
				SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("Doubler");
			}
		}
	}

	public void OnIAPStarterPackRequested()
	{
		if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited==false){
			SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
		}
		
		if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsPurchasingAvailable==true){
			if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsProductPurchased("StarterPack")==false){
				m_ServerConnectMask.SetActive(true);
				SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase("StarterPack");
			}
		}
	}

	public void OnRestorePurchase()
	{
	
	}

	public void OnNetworkReponsed()
	{
		m_ServerConnectMask.SetActive(false);
		DataManagerEssential.Saves.CheckStarterPack();
	}

	void Update()
	{
		UpdateChanges();
	}
}

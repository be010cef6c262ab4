/*
 * Keeps static references to the scene's PuzzleManager and BattleManager, found when level 1
 * loads, and hooks in-app purchase callbacks during Init. A successful purchase on a mobile
 * platform is reported to Unity Analytics and Google Analytics with platform receipt data, and the
 * "Doubler" product hides the banner and battle ads. Both purchase and restore completion tell
 * IAPController that the network response arrived.
 */
using UnityEngine;
using System.Linq.Expressions;

public class Manager : ManagerEssential
{
    static private PuzzleManager m_PuzzleManager;
    public static PuzzleManager Puzzle { get { return m_PuzzleManager; } }
    static private BattleManager m_BattleManager;
    public static BattleManager Battle { get { return m_BattleManager; } }

    /// <summary>
    /// On any other level the static references keep their earlier values.
    /// </summary>
    protected override void OnLevelWasLoaded(int level)
    {
        if (level == 1)
        {
            m_PuzzleManager = FindObjectOfType<PuzzleManager>();
            m_BattleManager = FindObjectOfType<BattleManager>();
        }

        base.OnLevelWasLoaded(level);
    }

    protected override void Init()
    {
        // Purchase handlers are registered only while m_DataManager is still null, before
        // base.Init runs.
        if (m_DataManager == null)
        {
            SA_Singleton<UM_InAppPurchaseManager>.Instance.Init(); // Calls Init Directly


            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction; // 상품 거래
            // Multicast delegates run in subscription order, so reporting runs before the mask is
            // closed.
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += CloseNetworkMask_Purchase;
            UM_InAppPurchaseManager.OnPurchasesRestoreFinishedAction += CloseNetworkMask_Restore;
        }

        base.Init();
    }

    void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        if (result.isSuccess == true)
        {
            string receipt = "Hacked";
            string transactionIdentifier = "Hacked";
            // iOS uses the receipt and transaction id; Android passes the token as receipt and the
            // signature as transaction id. Other platforms keep the defaults.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                receipt = result.IOS_PurchaseInfo.Receipt;
                transactionIdentifier = result.IOS_PurchaseInfo.TransactionIdentifier;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                receipt = result.Google_PurchaseInfo.token;
                transactionIdentifier = result.Google_PurchaseInfo.signature;
            }

            if (Application.isMobilePlatform == true)
            {
                /* Analytics */
                decimal revenue = (decimal)result.product.ActualPriceValue;
                UnityEngine.Analytics.Analytics.Transaction(result.product.id, revenue, result.product.CurrencyCode, receipt, transactionIdentifier);

                GoogleAnalytics.Client.SendTransactionHit(result.product.id, Application.platform.ToString(), result.product.CurrencyCode, result.product.ActualPriceValue, 0f, 0f);

                /* ADS */
                if (result.product.id == "Doubler")
                {
                    UM_AdManager.HideBanner(m_BannerIndex);

                    Battle.HideAd();
                }
            }
        }
    }

    void CloseNetworkMask_Purchase(UM_PurchaseResult result)
    {
        Debug.Log("CloseNetworkMask");
        IAPController.Instance.OnNetworkReponsed();
    }

    void CloseNetworkMask_Restore(UM_BaseResult result)
    {
        Debug.Log("CloseNetworkMask");
        IAPController.Instance.OnNetworkReponsed();
    }


}

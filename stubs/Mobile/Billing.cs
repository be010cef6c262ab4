// Stand-in for the mobile services package's in-app billing (UM_InAppPurchaseManager and its results): no store; every purchase answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_BaseResult
{
    public bool isSuccess;
}

public class UM_BillingConnectionResult : UM_BaseResult
{
}

public class UM_InAppProduct
{
    public string id;
    public string LocalizedPrice = string.Empty;
    public string CurrencyCode = string.Empty;
    public float ActualPriceValue;
}

public class UM_IOSPurchaseInfo
{
    public string Receipt = string.Empty;
    public string TransactionIdentifier = string.Empty;
}

public class UM_GooglePurchaseInfo
{
    public string token = string.Empty;
    public string signature = string.Empty;
}

public class UM_PurchaseResult : UM_BaseResult
{
    public UM_InAppProduct product;
    public UM_IOSPurchaseInfo IOS_PurchaseInfo;
    public UM_GooglePurchaseInfo Google_PurchaseInfo;
}

/// <summary>
/// Billing without a store: Init connects to nothing but reports purchasing available, products
/// have no price, Purchase answers unsuccessful, and no product is ever owned.
/// </summary>
public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;
    public static event Action<UM_BaseResult> OnPurchasesRestoreFinishedAction;

    // Nothing here ever adds to it: no purchase is granted.
    static readonly HashSet<string> s_Owned = new HashSet<string>();

    public bool IsInited { get; private set; }

    public bool IsPurchasingAvailable
    {
        get { return IsInited; }
    }

    public void Init()
    {
        IsInited = true;
        OnBillingConnectFinishedAction?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
    }

    public UM_InAppProduct GetProductById(string id)
    {
        return new UM_InAppProduct { id = id };
    }

    public void Purchase(string id)
    {
        Debug.Log("Billing stand-in: purchase of " + id + " answered unpaid");
        OnPurchaseFlowFinishedAction?.Invoke(new UM_PurchaseResult { product = GetProductById(id), isSuccess = false });
    }

    public bool IsProductPurchased(string id)
    {
        return s_Owned.Contains(id);
    }
}

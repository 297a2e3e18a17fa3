/*
 * Runs in-app purchase and restore requests for one unlockable product and records a successful
 * unlock in PlayerPrefs so it survives restarts. Purchase and restore run as coroutines that share
 * one lock flag, wait three seconds, then report the store's answer through one of three public
 * callbacks. The persisted flag and the configured export type together decide whether scenes are
 * locked or unlocked, both at startup and after each scene load. The CheckUnlock overloads answer
 * whether content is available and, for free or ApplePay builds, open an unlock view whose success
 * callback sets the flag. GetAppPrice formats the fetched product's price for that view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MgrUnlock : MonoBehaviour
{
    /// <summary>
    /// Callers must assign all three handlers before a purchase or restore finishes, because each
    /// is invoked with no null check; the success handler receives the product id.
    /// </summary>
    public Action<string> _SuccessfulHandle;
    public Action _CancelHandle;
    public Action _FailedHandle;

    //按钮锁
    private bool m_PayLock = false;
    /// <summary>
    /// Set only by GetProduct while the network is reachable; GetAppPrice shows nothing while it is
    /// null.
    /// </summary>
    private Store.Product m_Product;

    /// <summary>
    /// Only the presence of the "Unlock" key counts; the stored "True" text is never read, so
    /// setting false deletes the key rather than writing a different value.
    /// </summary>
    private bool m_Unlock
    {
        get { return PlayerPrefs.HasKey("Unlock"); }
        set
        {
            if (value == true)
                PlayerPrefs.SetString("Unlock", "True");
            else
                PlayerPrefs.DeleteKey("Unlock");
        }
    }

    public void GetProducts(string[] productsID)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {

        }
    }

    public void GetProduct(string productID)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            m_Product = Store.GetProduct(productID);
        }
    }

    /// <summary>
    /// Returns at once; the outcome arrives later through one of the handler fields.
    /// </summary>
    public void Unlock(string productID)
    {
        StartCoroutine(IE_Unlock(productID));
    }

    public void Restore()
    {
        StartCoroutine(IE_Restore());
    }

    /// <summary>
    /// A call made while m_PayLock is set ends immediately and invokes no handler, so repeated taps
    /// during the three-second wait start only one purchase.
    /// </summary>
    IEnumerator IE_Unlock(string productID)
    {
        if (m_PayLock == false)
        {
            Debug.Log("Begin Unlock!");
            m_PayLock = true;

            yield return new WaitForSeconds(3);

            // Paid goes to the success handler and Cancelled to the cancel handler; every other
            // answer goes to the failed handler.
            Store.Answer answer = Store.Purchase(productID);
            if (answer == Store.Answer.Paid)
                _SuccessfulHandle(productID);
            else if (answer == Store.Answer.Cancelled)
                _CancelHandle();
            else
                _FailedHandle();

            // Cleared only after the handler has run, so a handler that starts another purchase is
            // ignored.
            m_PayLock = false;
        }
    }

    IEnumerator IE_Restore()
    {
        //防连点
        if (m_PayLock == false)
        {
            Debug.Log("Begin Restore!");
            m_PayLock = true;

            yield return new WaitForSeconds(3);

            // Restores the product named by UnlockView.ProductID instead of taking an argument,
            // and passes that same id to the success handler.
            Store.Answer answer = Store.Restore(UnlockView.ProductID);
            if (answer == Store.Answer.Paid)
                _SuccessfulHandle(UnlockView.ProductID);
            else if (answer == Store.Answer.Cancelled)
                _CancelHandle();
            else
                _FailedHandle();

            m_PayLock = false;
        }
    }

    /// <summary>
    /// Unity calls this after each scene load; the level number is not used. Free and ApplePay
    /// builds follow the stored flag, while paid builds always unlock the scene.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        switch (App.MgrConfig._ExportType)
        {
            case ExportType.GoogleFree:
            case ExportType.AmazonFree:
            case ExportType.ApplePay:
                if (m_Unlock == true)
                    App.MgrScene.Unlock();
                else
                    App.MgrScene.Lock();
                break;

            case ExportType.GooglePaid:
            case ExportType.AmazonPaid:
                App.MgrScene.Unlock();
                break;
        }
    }

    void Start()
    {
        // Applies the lock state to the first scene too, which gets no scene-loaded call for this
        // component.
        OnLevelWasLoaded(0);
    }

    /// <summary>
    /// Returns true when content is already available, and false after opening an unlock view the
    /// caller must wait on. Here the view closes itself and calls cancelHandle if the user backs
    /// out.
    /// </summary>
    public bool CheckUnlock(Action unlockHandle, Action cancelHandle)
    {
        if (m_Unlock == true)
            return true;

        switch (App.MgrConfig._ExportType)
        {
            case ExportType.GoogleFree:
            case ExportType.AmazonFree:
            case ExportType.ApplePay:
                App.MgrPrefab.CreateUnlockView((id) =>
                {
                    // Persisted before unlockHandle runs, so the handler and later checks already
                    // see the unlocked state.
                    m_Unlock = true;

                    //如果本来就是付费挑战界面
                    if (unlockHandle != null && FindObjectOfType<UnlockView>())
                        unlockHandle();
                }, UnlockView.CloseMode.CloseView, cancelHandle);
                // The false result only means a view was opened; the purchase result arrives later
                // through the callback.
                return false;

            case ExportType.GooglePaid:
            case ExportType.AmazonPaid:
                return true;
        }

        // Export types not listed above are treated as unlocked.
        return true;
    }

    public bool CheckUnlock(Action unlockHandle)
    {
        if (m_Unlock == true)
            return true;

        switch (App.MgrConfig._ExportType)
        {
            case ExportType.GoogleFree:
            case ExportType.AmazonFree:
            case ExportType.ApplePay:
                App.MgrPrefab.CreateUnlockView((id) =>
                {
                    m_Unlock = true;

                    //如果本来就是付费挑战界面
                    if (unlockHandle != null && FindObjectOfType<UnlockView>())
                        unlockHandle();
                }, UnlockView.CloseMode.ReturnTitle, null);
                return false;

            case ExportType.GooglePaid:
            case ExportType.AmazonPaid:
                return true;
        }

        return true;
    }

    /// <summary>
    /// Opens no view. Only ApplePay reads the stored flag; GoogleFree and AmazonFree return false
    /// even after a purchase has set it, and paid or unlisted export types return true.
    /// </summary>
    public bool CheckUnlock()
    {
        switch (App.MgrConfig._ExportType)
        {
            case ExportType.ApplePay:
                return m_Unlock;

            case ExportType.GoogleFree:
            case ExportType.AmazonFree:
                return false;

            case ExportType.GooglePaid:
            case ExportType.AmazonPaid:
                return true;
        }

        return true;
    }

    public void GetAppPrice()
    {
        UnlockView view = FindObjectOfType<UnlockView>();
        if (m_Product != null && view)
            view._ChinesePrice.text = view._EnglishPrice.text = Price(m_Product.Price, m_Product.CountryCode);
    }

    /// <summary>
    /// Adds a currency marker before or after the raw price text based on the two-letter country
    /// code, without parsing the number. For example, "DE" with "1.99" gives "1.99 €", and "GB"
    /// gives "£1.99". An unlisted code, or a null code, gives an empty string, so the price labels
    /// are blanked.
    /// </summary>
    string Price(string mPrice,string  mCountrycode)
    {
        string price = string.Empty;
        switch (mCountrycode)
        {
            case "AL":
                price = "$" + mPrice;
                break;
            case "AU":
                price = "$" + mPrice;
                break;
            case "AT":
                price = mPrice + " €";
                break;
            case "BE":
                price = mPrice + " €";
                break;
            case "BG":
                price = mPrice + " €";
                break;
            case "CA":
                price = "$" + mPrice;
                break;
            case "CN":
                price = "¥" + mPrice;
                break;
            case "HR":
                price = "$" + mPrice;
                break;
            case "CY":
                price = mPrice + " €";
                break;
            case "CZ":
                price = mPrice + " €";
                break;
            case "DK":
                price = mPrice + " kr";
                break;
            case "EE":
                price = mPrice + " €";
                break;
            case "FI":
                price = mPrice + " €";
                break;
            case "FR":
                price = mPrice + " €";
                break;
            case "DE":
                price = mPrice + " €";
                break;
            case "GR":
                price = mPrice + " €";
                break;
            case "HK":
                price = "HK$" + mPrice;
                break;
            case "HU":
                price = mPrice + " €";
                break;
            case "IS":
                price = "$" + mPrice;
                break;
            case "IN":
                price = "Rs " + mPrice;
                break;
            case "ID":
                // The "ribu" suffix is appended directly to the price with no space, for example
                // "Rp 15ribu".
                price = "Rp " + mPrice + "ribu";
                break;
            case "IE":
                price = mPrice + " €";
                break;
            case "IL":
                price = "NIS " + mPrice;
                break;
            case "IT":
                price = mPrice + " €";
                break;
            case "JP":
                price = "¥" + mPrice;
                break;
            case "KR":
                price = "$" + mPrice;
                break;
            case "LV":
                price = mPrice + " €";
                break;
            case "LT":
                price = mPrice + " €";
                break;
            case "LU":
                price = mPrice + " €";
                break;
            case "MT":
                price = mPrice + " €";
                break;
            case "MX":
                price = "$" + mPrice;
                break;
            case "NL":
                price = mPrice + " €";
                break;
            case "NZ":
                price = "$" + mPrice;
                break;
            case "NO":
                price = mPrice + " kr";
                break;
            case "PL":
                price = mPrice + " €";
                break;
            case "PT":
                price = mPrice + " €";
                break;
            case "RO":
                price = mPrice + " €";
                break;
            case "RU":
                price = mPrice + " р.";
                break;
            case "SA":
                price = "SR " + mPrice;
                break;
            case "SG":
                price = "S$ " + mPrice;
                break;
            case "SK":
                price = mPrice + " €";
                break;
            case "SI":
                price = mPrice + " €";
                break;
            case "ZA":
                price = "R" + mPrice;
                break;
            case "ES":
                price = mPrice + " €";
                break;
            case "SE":
                price = mPrice + " kr";
                break;
            case "CH":
                price = "CHF " + mPrice;
                break;
            case "TW":
                 price = "NT$" + mPrice;
                break;
            case "TH":
                price = "฿" + mPrice;
                break;
            case "TR":
                price = mPrice + " TL";
                break;
            case "AE":
                price = "AED " + mPrice;
                break;
            case "GB":
                price = "£" + mPrice;
                break;
            case "US":
                price = "$" + mPrice;
                break;
            default:
                price = string.Empty;
                break;
        }

        return price;
    }
}

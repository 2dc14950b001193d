/*
 * Handles two purchase routes and turns successful purchases into rewards. On PC,
 * IAPButton.OnPurchaseFromPC triggers a form post of the user id and product type. A successful
 * reply carries a URL that is opened in the browser, and any failure ends in a message box. Store
 * purchases arrive through OnPurchaseComplete, which maps each product id to a currency grant, a
 * character unlock, or the full-version event. A character unlock is saved in PlayerPrefs and
 * announced through OnCharacterPurchased. Both failure overloads hide the loading indicator before
 * they show the reason.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Facebook.Unity;
using Config;
using Beebyte.Obfuscator;
using UnityEngine.SceneManagement;

public class StoreManager : MonoBehaviour
{
    public delegate void UpdateCoinsStore(int skullybucks, int golddollars);
    public static event UpdateCoinsStore OnUpdateCoinsStore;

    public static event System.Action<int> OnCharacterPurchased;
    public static event System.Action OnFullVersionPurchased;

    public IAPListener iapListener;

    private string pcPurchaseProductURL = "generateUrl";

    void Start()
    {
        // The relative path is prefixed here in Start, before the purchase handler is subscribed.
        pcPurchaseProductURL = Statics.baseURL + pcPurchaseProductURL;

        IAPButton.OnPurchaseFromPC += PurchaseProductFromPC;
    }

    void OnDestroy()
    {
        IAPButton.OnPurchaseFromPC -= PurchaseProductFromPC;
    }

    void EnableIAP()
    {
        iapListener.enabled = true;
    }

    void PurchaseProductFromPC(int pType)
    {
        WWWForm form = new WWWForm();
        // The user id is read from UserProfileModel.instance, so a profile must exist before a PC
        // purchase starts.
        form.AddField("uid", UserProfileModel.instance.user_id);
        form.AddField("ptype", pType);

        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += ProcessPurchaseFromPCAPI;
        worker.OnCoroutineError += ProcessPurchaseAPIFailed;
        worker.StartProcessingAPI(pcPurchaseProductURL, form, true);
    }

    void ProcessPurchaseFromPCAPI(object data)
    {
        // The reply is JSON with status, url and message. A false status shows the server's
        // message instead of opening anything.
        APIResponse response = JsonUtility.FromJson<APIResponse>(data as string);
        Debug.Log(response.url);
        if (response.status)
        {
            Application.OpenURL(response.url);
        }
        else
            OnPurchaseFailed(response.message.ToString());
    }

    void ProcessPurchaseAPIFailed(object data)
    {
        // The worker's own error text is replaced by this fixed message.
        string errorMsg = "Server Error Occurred!";
        OnPurchaseFailed(errorMsg);
    }

    public void OnPurchaseComplete(Product product)
    {
        // The loading indicator is hidden first, so it is cleared even for null or unrecognized
        // products.
        Utils.ShowLoading(false);
        if (product != null)
        {
            Debug.Log("OnPurchaseComplete=" + product.definition.id);
            switch (product.definition.id)
            {
                case "com.vac.lorvonex.1000skullybuck":
                    Utils.UpdateMelsavoBucks(1000);
                    break;
                case "com.vac.lorvonex.4000skullybucks":
                    Utils.UpdateMelsavoBucks(4000);
                    break;
                case "com.vac.lorvonex.8000skullybucks":
                    Utils.UpdateMelsavoBucks(8000);
                    break;
                case "com.vac.lorvonex.12000skullybucks":
                    Utils.UpdateMelsavoBucks(12000);
                    break;
                // Each character product stores its avatar index and then notifies listeners with
                // the same index, from 0 to 5.
                case "com.vac.lorvonex.non.europeanfemale":
                    SetPurchasedAvatarsId(0);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(0);
                    break;
                case "com.vac.lorvonex.non.europeanmale":
                    SetPurchasedAvatarsId(1);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(1);
                    break;
                case "com.vac.lorvonex.non.africanfemale":
                    SetPurchasedAvatarsId(2);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(2);
                    break;
                case "com.vac.lorvonex.non.africanmale":
                    SetPurchasedAvatarsId(3);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(3);
                    break;
                case "com.vac.lorvonex.non.asianfemale":
                    SetPurchasedAvatarsId(4);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(4);
                    break;
                case "com.vac.lorvonex.non.asianmale":
                    SetPurchasedAvatarsId(5);
                    if (OnCharacterPurchased != null)
                        OnCharacterPurchased(5);
                    break;
                case "com.vac.lorvonex.1goldollars":
                    Utils.UpdateGoldDollars(1);
                    break;
                case "com.vac.lorvonex.2goldollar":
                    Utils.UpdateGoldDollars(2);
                    break;
                case "com.vac.lorvonex.3goldollar":
                    Utils.UpdateGoldDollars(3);
                    break;
                case "com.vac.lorvonex.4goldollar":
                    Utils.UpdateGoldDollars(4);
                    break;
                case "com.vac.lorvonex.fullversion":
                // Both ids grant the same full version.
                case "com.vac.lorvonex.fullversion1":
                    OnFullVersionPurchased();
                    break;
                default:
                    break;
            }
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Utils.ShowLoading(false);
        // The concatenation turns the failure reason enum into its name for the message.
        Utils.CreateMessageBox(true, "" + failureReason);
    }

    public void OnPurchaseFailed(string failureReason)
    {
        Utils.ShowLoading(false);
        Utils.CreateMessageBox(true, failureReason);
    }

    void SetPurchasedAvatarsId(int id)
    {
        // The list is stored as comma-joined text with a default of "-1, -1". Splitting keeps the
        // space, so entries are compared as raw text. Example: the default plus id 2 splits into
        // "-1" and " -1", adds "2" and saves "-1, -1,2". Buying 2 again finds "2" and saves the
        // same text.
        List<string> idList = PlayerPrefs.GetString("AvtarId", "-1, -1").Split(',').ToList();
        if (!idList.Contains(id.ToString()))
        {
            idList.Add(id.ToString());
        }
        string str = string.Join(",", idList.ToArray());
        PlayerPrefs.SetString("AvtarId", str);
    }


}

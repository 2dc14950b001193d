/*
 * Lets the player preview armor and avatar sprites, buy avatars with gold dollars or through the
 * IAP buttons, and pick the avatar to use. Start wires the toggles using numbers taken from their
 * object names, then preselects the saved avatar. An avatar counts as owned when its id appears in
 * the comma-split "AvtarId" PlayerPrefs string or in UserProfileModel.purchasedAvatars. Ownership
 * decides whether the buy group or the use button shows and which purchased banners appear.
 * Purchases and the final choice go out through the static OnCharacterBuyCompleted and
 * OnSelectCharacter callbacks, and choosing returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionView : MonoBehaviour
{
    public static Action<int> OnCharacterBuyCompleted;
    public static Action<int> OnSelectCharacter;

    public Button GD2Btn;

    public List<GameObject> IAPButtons;
    public GameObject buyBtnsGroup;
    public Button useBtn;
    public Button useDefaultBtn;

    public Image previewFaceContainer;
    public Image previewArmorContainer;
    public List<Sprite> armorList;

    public List<Sprite> avtarList;

    public List<Toggle> armorBtsList;
    public List<Toggle> avtarBtsList;

    public List<GameObject> purchasedBanner;

    public List<Sprite> selectDeselectUI;

    private int currArmorId;
    private int currAvtarId;
    private bool isPurchased;

    void Start()
    {
        for (int i = 0; i < armorBtsList.Count; i++)
        {
            // The object name must hold an integer after its first underscore, e.g. "Avtar_3"
            // gives 3, which then indexes the sprite lists. The id is declared inside the loop, so
            // each lambda captures its own value.
            int id = int.Parse(armorBtsList[i].gameObject.name.Split('_')[1]);
            // The listener ignores value, so the handler runs on any change of the toggle, whether
            // it turns on or off.
            armorBtsList[i].onValueChanged.AddListener((bool value) =>
            {
                OnArmorSelected(id);
            });
        }

        for (int i = 0; i < avtarBtsList.Count; i++)
        {
            int id = int.Parse(avtarBtsList[i].gameObject.name.Split('_')[1]);
            avtarBtsList[i].onValueChanged.AddListener((bool value) =>
            {
                OnAvtarSelected(id);
            });
        }

        StoreManager.OnCharacterPurchased += BuyComplete;
        useBtn.onClick.AddListener(OnUseBtnClicked);
        useDefaultBtn.onClick.AddListener(OnUseDefaultCharacter);
        GD2Btn.onClick.AddListener(OnClickBuyWithGoldCoin);
        SelectDefault();
    }

    private void OnEnable()
    {
        
        UpdateBannerUI();
    }

    private void OnDestroy()
    {
        StoreManager.OnCharacterPurchased -= BuyComplete;
        useBtn.onClick.RemoveListener(OnUseBtnClicked);
        useDefaultBtn.onClick.RemoveListener(OnUseDefaultCharacter);
        GD2Btn.onClick.RemoveListener(OnClickBuyWithGoldCoin);
    }

    void OnUseDefaultCharacter()
    {
        OnSelectCharacter(-1);
        gameObject.SetActive(false);
        Utils.ShowScreen("MainMenu");
    }

    void SelectDefault()
    {
        currArmorId = 0;
        // A currentAvatarId of -1 means no avatar has been chosen and falls back to index 0;
        // OnUseDefaultCharacter sends -1.
        currAvtarId = UserProfileModel.instance.currentAvatarId == -1 ? 0 : UserProfileModel.instance.currentAvatarId;
        armorBtsList[currArmorId].isOn = true;
        avtarBtsList[currAvtarId].isOn = true;
        previewArmorContainer.sprite = armorList[currArmorId];
        previewFaceContainer.sprite = avtarList[currAvtarId];
        
        
        ShowIAPButton(currAvtarId);
    }

    void OnArmorSelected(int id)
    {
        currArmorId = id;
        previewArmorContainer.sprite = armorList[id];
        Utils.PlaySound("ButtonClick");
    }

    void OnAvtarSelected(int id)
    {
        currAvtarId = id;
        previewFaceContainer.sprite = avtarList[id];
        ShowIAPButton(currAvtarId);
        Utils.PlaySound("ButtonClick");
    }

    void OnClickBuyWithGoldCoin()
    {
        //check if sufficient dolars
        if(UserProfileModel.instance.goldolars>=2){
            BuyComplete(currAvtarId);
            Utils.UpdateGoldDollars(2, false);
        } else{
            Utils.CreateMessageBox(true, "You do not have sufficient Gold Doller to buy.");
        }
        
        Utils.PlaySound("ButtonClick");
    }

    void OnUseBtnClicked()
    {
        OnSelectCharacter(currAvtarId);
        gameObject.SetActive(false);
        Utils.ShowScreen("MainMenu");
    }


    public void BuyComplete(int id)
    {
        Debug.Log("BuyComplete="+id);
        OnCharacterBuyCompleted(id);
        // The buy and use buttons refresh after 0.2 seconds, with the id boxed in objData, while
        // the banners refresh at once below.
        CoroutineWorker coroutine = Utils.CreateCoroutineWorker();
        coroutine.OnCoroutineCompleted += UpdateBuyAndUseBtnUIById;
        coroutine.objData = id;
        coroutine.StartWaitCoroutine(0.2f);

        UpdateBannerUI();
    }

    private void ShowIAPButton(int id)
    {
        for (int i = 0; i < IAPButtons.Count; i++)
        {
            IAPButtons[i].SetActive(false);
        }

        // id must be a valid index into IAPButtons; every button is hidden first so only this one
        // stays visible.
        IAPButtons[id].SetActive(true);
        UpdateBuyAndUseBtnUIById(id);
    }

    private void UpdateBuyAndUseBtnUIById(object id)
    {
        // The id arrives boxed as object and is compared as text with the owned ids, e.g. 2
        // matches "2".
        if (GetPurchasedAvatarsId().Contains(id.ToString()))
        {
            buyBtnsGroup.SetActive(false);
            useBtn.gameObject.SetActive(true);
        }
        else
        {
            buyBtnsGroup.SetActive(true);
            useBtn.gameObject.SetActive(false);
        }
    }

    private void UpdateBannerUI()
    {
        // Banner i stands for avatar i and is shown only when i is among the owned ids.
        for(int i =0;i<purchasedBanner.Count;i++){
            if (GetPurchasedAvatarsId().Contains(i.ToString()))
            {
                purchasedBanner[i].SetActive(true);
            }
            else
            {
                purchasedBanner[i].SetActive(false);
            }
        }
    }

    private List<string> GetPurchasedAvatarsId()
    {
        return PlayerPrefs.GetString("AvtarId", "-1, -1").Split(',').Concat(UserProfileModel.instance.purchasedAvatars).ToList();
    }
}

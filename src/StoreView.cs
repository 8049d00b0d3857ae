/*
 * Holds the store canvas's scene links and lays out the shop once at start. InitStore runs the
 * store model's Init first, then walks the fruit, knife and wall frames in turn. For each frame it
 * copies the tuned sku and price and the saved sold flag from the same index. Sold frames go back
 * to the model through SetSoldFrame. Unsold paid items add their price to the model's
 * lockedItemPriceList, which is sorted once all three kinds are in. The nested serializable
 * classes only group the Inspector links for tabs, the reminder and the new-item animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store's screen objects, on StoreCanvas. InitStore fills the item frames from the tuning and
/// the save, then starts the store model.
/// </summary>
public class StoreView : MonoBehaviour
{
    public GameObject btnNotice;
    public GameObject enterBtn;
    public GameObject panel;
    public GameObject topGroup;
    public GameObject coinBase;
    public GameObject fruitPanel;
    public GameObject knifePanel;
    public GameObject wallPanel;
    public RectTransform fruitPanelRT;
    public RectTransform knifePanelRT;
    public RectTransform wallPanelRT;
    public ScrollRect scrollView;
    public StoreTab[] storeTab;
    public Color selectTabColor;
    public GameObject newTag;
    public GameObject dialogBox;
    public GameObject dialogText;
    public GameObject itemNameLineObj;
    public Text itemNameText;
    public GameObject BuyBtnGroupObj;
    public GameObject SelectBtnGroupObj;
    public GameObject selectBase;
    public Transform selectFrameTransform;
    public RectTransform selectFrameRectTransform;
    public GameObject tick;
    public GameObject wormFreeCoinBtn;
    public List<GameObject> wormList;
    public List<GameObject> itemBossViewList;
    public Reminder reminder;
    [HideInInspector]
    public GameObject reminderItem;
    public NewItemAnime newItemAnime;

    [Header("Notice")]
    public GameObject noticeObj;
    public GameObject noticeShadowObj;
    public RectTransform noticeRT;
    public RectTransform noticeShadowRT;
    public Text noticeText;
    [HideInInspector]
    public Vector3 noticeLPos;
    [HideInInspector]
    public Vector3 noticeShadowLPos;

    [Header("Frames")]
    public List<FrameList> fruitFrameList;
    public List<FrameList> knifeFrameList;
    public List<FrameList> wallFrameList;

    /// <summary>
    /// Starts the store model first, since it builds a new save's sold lists, then shows each
    /// frame's item and price. The prices of the items still for sale, cheapest first, are what
    /// the store's notice badge counts.
    /// </summary>
    public void InitStore()
    {
        GameScene.storeModel.Init();
        // The notice's starting local positions are taken here, before any animation has moved it.
        noticeLPos = noticeObj.transform.localPosition;
        noticeShadowLPos = noticeShadowObj.transform.localPosition;
        // Frame i takes item i and sold flag i. The tuning list and the saved list must each hold
        // at least as many entries as there are frames, or the indexing throws.
        FillFrames(fruitFrameList, OGTuner.globalParam.fruitItemList, TechMgr.Datastore.GameDb.isSoldFruitFrame);
        FillFrames(knifeFrameList, OGTuner.globalParam.knifeItemList, TechMgr.Datastore.GameDb.isSoldKnifeFrame);
        FillFrames(wallFrameList, OGTuner.globalParam.wallItemList, TechMgr.Datastore.GameDb.isSoldWallFrame);
        // Sorting happens only after all three kinds are added, so their prices merge into one
        // ascending list: fruit 300, knife 100 and wall 200 end up as 100, 200, 300.
        GameScene.storeModel.lockedItemPriceList.Sort();
    }

    /// <summary>
    /// Free items are the default ones and the boss knives, which are never bought.
    /// </summary>
    private void FillFrames(List<FrameList> frames, List<ItemParameters> items, List<bool> isSold)
    {
        // The loop follows the frames, so tuned items beyond the last frame are never shown or
        // counted.
        for (int i = 0; i < frames.Count; i++)
        {
            frames[i].sku = items[i].sku;
            frames[i].price = items[i].price;
            frames[i].isSold = isSold[i];
            // A price of 0 or less leaves the label blank instead of showing "0".
            frames[i].priceText.text = items[i].price > 0 ? items[i].price.ToString() : string.Empty;
            // A sold frame's itemObj is renamed to its sku before the model marks it. An unsold
            // item adds its price only when it costs more than 0, so free unsold items never reach
            // the price list.
            if (frames[i].isSold)
            {
                frames[i].itemObj.name = frames[i].sku;
                GameScene.storeModel.SetSoldFrame(frames[i]);
            }
            else if (items[i].price > 0)
            {
                GameScene.storeModel.lockedItemPriceList.Add(items[i].price);
            }
        }
    }

    /// <summary>
    /// The Inspector sets self, itemObj and priceText. The hidden sku, isSold and price fields are
    /// filled at runtime by FillFrames.
    /// </summary>
    [System.Serializable]
    public class FrameList
    {
        public GameObject self;
        public GameObject itemObj;
        public Text priceText;
        [HideInInspector]
        public string sku;
        [HideInInspector]
        public bool isSold;
        [HideInInspector]
        public int price;
    }

    [System.Serializable]
    public class StoreTab
    {
        public GameObject baseObj;
        public GameObject tabObj;
        public Text tagText;
        public Transform tabTransform;
    }

    [System.Serializable]
    public class Reminder
    {
        public GameObject groupObj;
        public GameObject bannerObj;
        public GameObject itemBoxObj;
        public RectTransform shadowRT;
        public Transform lightTransform;
    }

    [System.Serializable]
    public class NewItemAnime
    {
        public GameObject groupObj;
        public GameObject lightObj;
        public Text bannerText;
    }
}

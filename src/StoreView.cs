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

    public void InitStore()
    {
    }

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

/*
 * A Unity scene component that holds references to the game screen's UI and sprite objects,
 * prepares them in Init and offers helpers for shaking objects, spinning a light and opening or
 * closing the store. Init must run before the UITextColor setter or fields filled at runtime are
 * used: it caches components, records starting positions, builds one target and shadow per
 * TargetSet and one wall per wall sprite, chooses the player's knife, and makes ten rotated copies
 * of an effect template. It reads and writes shared state through GameScene, GameStatus and
 * TechMgr, and keeps a static copy of the target group's references in _targetGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class GameView : MonoBehaviour
{
    public Transform wallCanvasTransform;
    public Material defaultMaterial;
    public Material grayMaterial;
    public Material failGrayMaterial;
    public GameObject effectGroup;
    public GameObject successEffectGroup;
    public Text timerText;
    /// <summary>
    /// Filled by Init with the color variant of the selected knife type, so it is null until Init
    /// has run.
    /// </summary>
    [HideInInspector]
    public GameObject playerKnife;
    [HideInInspector]
    public SpriteRenderer playerKnifeSpriteRenderer;
    [HideInInspector]
    public GameObject playerKnifeStaticShadow;
    public GameObject blackBg;
    public ClockGroup clockGroup;
    [Space]
    public GameObject stageTextObj;
    [HideInInspector]
    public Text stageText;
    public GameObject warningTextObj;
    [HideInInspector]
    public Text warningText;
    public GameObject stageNumber;
    [HideInInspector]
    public Text stageNumberText;
    public GameObject leftCount;
    [HideInInspector]
    public Text leftCountText;
    public GameObject handGroup;
    public TargetGroup targetGroup;
    public EventTrigger tapZoneET;
    //HandGroup-----------------
    public GameObject playerGroup;
    public GameObject playerGroup_HandShadow;
    public GameObject playerGroup_Hand0;
    public GameObject playerGroup_Hand1;
    //--------------------------

    public Color UITextColor
    {
        get
        {
            return _uiTextColor;
        }
        set
        {
            _uiTextColor = value;

            timerText.color = value;
            tipText.color = value;
            coinText.color = value;

            leftCountText.color = new Color(value.r, value.g, value.b, 0.75f);
            stageTextObj.GetComponent<Text>().color = value;
            stageNumberText.color = value;
            clockGroup.rotateImg.color = new Color(value.r, value.g, value.b, 0.75f);
            clockGroup.fastTextObj.GetComponent<Text>().color = value;
            clockGroup.leftTextObj.GetComponent<Text>().color = value;
            clockGroup.rightTextObj.GetComponent<Text>().color = value;
            menuGroup.enterImg.color = value;
            menuGroup.closeImg.color = value;

            secondChanceObj.GetComponent<Text>().color = value;

            giftGroup.icon.GetComponent<Image>().color = value;
            giftGroup.fillLineImg.GetComponent<Image>().color = value;

            iapGroup.btn.GetComponent<Image>().color = value;

        }
    }
    /// <summary>
    /// Only the getter starts from this white default; no UI element is colored until the setter is
    /// called.
    /// </summary>
    private Color _uiTextColor = Color.white;

    [HeaderAttribute("Sets")]
    public GameObject targetDefaultObj;
    public GameObject shadowDefaultObj;
    public GameObject wallDefaultObj;

    public List<TargetSet> targetSetList;
    public List<KnifeSet> knifeSetList;
    public List<Sprite> wallSetList;
    /// <summary>
    /// Init fills this list: index 0 is the wall canvas's existing first child, and indices 1 and
    /// up are clones, one per wall sprite.
    /// </summary>
    [HideInInspector]
    public List<GameObject> wallObj;
    [HeaderAttribute("Tip")]
    public Transform tipGroupTrans;
    public RectTransform tipGroupRT;
    public Text tipText;
    public Text tipShadowText;
    /// <summary>
    /// Static, so one shared reference for every GameView.
    /// </summary>
    public static GameObject tipCoinBtnObj;
    public RectTransform tipTapContinueRT;

    /// <summary>
    /// Writes go to both the tip text and its shadow copy to keep them matching; reads come from
    /// the main text only.
    /// </summary>
    public string TipTextStr
    {
        get { return tipText.text; }
        set { tipText.text = value; tipShadowText.text = value; }
    }

    public ShareGroup shareGroup;

    public GameObject attemptGroup;

    public RectTransform attemptCountPanelRT;
    public GameObject attemptCountNumber;


    public IntroGroup introGroup;
    [HeaderAttribute("Main")]
    public SuccessEffectGroup successBgGroup;
    [Space]
    public TutorialGroup tutorialGroup;
    [Space]

    public GameObject effectTmp;
    [HeaderAttribute("Stickers")]

    public GameObject stickerGroup;
    public Sticker[] stickerArray;
    [Space]

    public GameObject effectIn;
    public GameObject closeObj;
    [HideInInspector]
    public Text closeText;
    public Text closeChildText;

    public Transform leftKnifeTempGroup;
    public Transform tempGroup;

    public Transform coinTempGroup;
    public GameObject coinTextGroup;
    public GameObject coinImgObj;
    [HideInInspector]
    public Transform coinImgTrans;
    [HideInInspector]
    public Vector3 coinImgLPos;
    public Text coinText;
    
    public MenuBtnGroup menuGroup;

    /// <summary>
    /// Static array of ten clone handles, built in Init from the effectIn template.
    /// </summary>
    public static EffectIn[] effectInClone;

    public RevivePanel revivePanel;

    public VideoCoinPanel videoCoinPanel;

    public WormDialogPanel wormDialogPanel;

    public GameObject creditsPanel;

    public GameObject secondChanceObj;

    public GameObject darkModeMask;

    public GameObject missionBtn;
    public GameObject missionBtnNewTag;
    public GameObject missionPanel;

    public GameObject nextFruitBtn;
    public GameObject nextFruitBtnMask;
    public GameObject totalLeftKnifeImageGroup;
    public List<GameObject> totalLeftKnifeImageList;
    public Text totalLeftKnifeText;
    public List<GameObject> missionBtnList;
    public List<GameObject> missionClearImgList;
    public List<GameObject> missionLockImgList;

    public GiftGroup giftGroup;

    public SkipGroup skipGroup;

    public GameObject bossBg;
    public GameObject bossRewardGroup;
    public Text bossRewardText;
    public GameObject bossRewardLight;
    public GameObject bossRewardItem;
    public GameObject bossRewardUseBtn;

    public GameObject stageNumScrollPanel;
    public List<Text> stageNumTextList;
    public List<GameObject> stageNumObjList;
    [HideInInspector]
    public List<RectTransform> stageNumTextRTList;
    [HideInInspector]
    public List<RectTransform> stageNumObjRTList;
    [HideInInspector]
    public List<Vector3> stageNumLPosList;

    public BossRibbon bossRibbon;

    public GameObject baseLineObj;

    public IapGroup iapGroup;

    public GameObject storeBtnTutorialMask;
    public GameObject storeBtnLight;

    /// <summary>
    /// Call order matters: components are cached first and positions are recorded before any tween
    /// can move those objects.
    /// </summary>
    public void Init()
    {
        if (TechMgr.Datastore.GameDb.enableAds)
        {
            // Removing before adding keeps a repeated Init from subscribing the banner handler
            // twice.
            TechMgr.Ad.OnBannerLoaded -= OnBannerLoaded;
            TechMgr.Ad.OnBannerLoaded += OnBannerLoaded;
            // With ads enabled, these three panels get their bottom anchor at 8% of their parent's
            // height instead of the bottom edge.
            baseLineObj.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0.08f);
            stickerGroup.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0.08f);
            giftGroup.self.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0.08f);
            giftGroup.giftLPos = giftGroup.gift.transform.localPosition;
        }
        else
        {
            // Without ads, the fifth IAP item button is greyed out and a sibling under its parent
            // is hidden.
            GameScene.view.iapGroup.itemBtnList[4].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
            GameScene.view.iapGroup.itemBtnList[4].transform.GetChild(0).GetComponent<Text>().color = new Color(0.75f, 0.75f, 0.75f, 1f);

            GameScene.view.iapGroup.itemBtnList[4].transform.parent.GetChild(2).gameObject.SetActive(false);
        }

        GameScene.instance.HomeCanvas.gameObject.SetActive(true);

        iapGroup.btnLPos = iapGroup.btn.transform.localPosition;
        giftGroup.selfPos = giftGroup.self.transform.position;
        giftGroup.iconLPos = giftGroup.icon.transform.localPosition;
        skipGroup.lPos = skipGroup.self.transform.localPosition;
        skipGroup.coinText.text = "x" + GameStatus.skipCost;
        coinImgLPos = coinImgObj.transform.localPosition;

        clockGroup.speedImg = clockGroup.speedObj.GetComponent<Image>();
        clockGroup.speedImg2 = clockGroup.speedObj2.GetComponent<Image>();
        clockGroup.rotateImg = clockGroup.rotateObj.GetComponent<Image>();

        stageText = stageTextObj.GetComponent<Text>();
        warningText = warningTextObj.GetComponent<Text>();
        stageNumberText = stageNumber.GetComponent<Text>();
        leftCountText = leftCount.GetComponent<Text>();

        // Appends the starting local position of each share coin. Each call to Init adds another
        // set.
        for (int i = 0; i < shareGroup.coinList.Count; i++)
        {
            shareGroup.coinV3List.Add(shareGroup.coinList[i].transform.localPosition);
        }

        foreach (var set in knifeSetList)
        {
            // A knife set's group is taken to be the parent of its first color variant, so every
            // set needs at least one entry in color.
            set.group = set.color[0].transform.parent.gameObject;
        }

        targetGroup.rotateTransform = targetGroup.rotate.transform;
        targetGroup.imgGroupTransform = targetGroup.imgGroup.transform;

        stageNumLPosList = new List<Vector3>();

        // Indexes stageNumTextList with the count of stageNumObjList, so the text list must be at
        // least as long.
        for (int i = 0; i < stageNumObjList.Count; i++)
        {
            stageNumLPosList.Add(stageNumObjList[i].transform.localPosition);
            stageNumTextRTList.Add(stageNumTextList[i].GetComponent<RectTransform>());
            stageNumObjRTList.Add(stageNumObjList[i].GetComponent<RectTransform>());
        }

        menuGroup.dialogLPos = menuGroup.dialog.transform.localPosition;

        //Target/Shadow
        for (int i = 0; i < targetSetList.Count; i++)
        {
            targetSetList[i].mainObj = Instantiate(targetDefaultObj, targetGroup.imgGroupTransform).gameObject;
            targetSetList[i].mainObj.GetComponent<SpriteRenderer>().sprite = targetSetList[i].mainSprite;
            targetSetList[i].mainObj.name = targetSetList[i].mainSprite.name;
            targetSetList[i].mainObj.SetActive(i == TechMgr.Datastore.GameDb.nowFruitOrder);

            targetSetList[i].shadowObj = Instantiate(shadowDefaultObj, targetGroup.shadowImgGroup.transform).gameObject;
            if (targetSetList[i].shadowSprite != null)
            {
                targetSetList[i].shadowObj.GetComponent<SpriteRenderer>().sprite = targetSetList[i].shadowSprite;
            }
            targetSetList[i].shadowObj.name = targetSetList[i].mainObj.name + " Shadow";
            targetSetList[i].shadowObj.SetActive(i == TechMgr.Datastore.GameDb.nowFruitOrder);
        }

        //Knife/Shadow
        knifeSetList[GameStatus.nowKnifeType].group.SetActive(true);
        knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor].SetActive(true);
        playerKnife = knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor];
        playerKnifeStaticShadow = knifeSetList[GameStatus.nowKnifeType].shadow;
        playerKnifeSpriteRenderer = playerKnife.GetComponent<SpriteRenderer>();

        //Wall
        wallObj = new List<GameObject>() { wallCanvasTransform.GetChild(0).gameObject };
        for (int i = 1; i < wallSetList.Count; i++)
        {
            wallObj.Add(Instantiate(wallDefaultObj, wallCanvasTransform).gameObject);
            wallObj[i].GetComponent<Image>().sprite = wallSetList[i];
            wallObj[i].name = wallSetList[i].name;
            wallObj[i].SetActive(i == TechMgr.Datastore.GameDb.nowWallOrder);
        }

        // Clones are added at the end of the sibling list, so child 1 is still the canvas's
        // original second child. Moving it last makes it draw above the walls.
        wallCanvasTransform.GetChild(1).SetAsLastSibling();

        // Moves the boss background to the end of its own parent's children, so it draws above its
        // siblings.
        bossBg.transform.SetAsLastSibling();

        // Each clone copies the template's whole parent and finds its own effect object at the
        // template's sibling index. Clone i is rotated i × 36 degrees, so clone 3 sits at 108
        // degrees.
        GameObject[] objClone = new GameObject[10];
        effectInClone = new EffectIn[10] { new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn(), new EffectIn() };
        for (int i = 0; i < 10; i++)
        {
            objClone[i] = Instantiate(effectIn.transform.parent.gameObject, effectIn.transform.parent.parent);
            effectInClone[i].obj = objClone[i].transform.GetChild(effectIn.transform.GetSiblingIndex()).gameObject;
            effectInClone[i]._transform = effectInClone[i].obj.transform;
            effectInClone[i]._rectTransform = effectInClone[i].obj.GetComponent<RectTransform>();
            objClone[i].transform.localRotation = Quaternion.Euler(0, 0, (i * 360 * 0.1f));
        }
        // Only the template effect object is destroyed. Its parent stays in place, and Unity
        // delays the destroy until after the cloning above.
        Destroy(effectIn);

        // The base wall is tinted from the Bg color table at the current background color index.
        wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];

        Singleton<GameMgr>.Instance.Audios.StopBgm();
        Singleton<GameMgr>.Instance.Audios.PlayBgm(Singleton<GameMgr>.Instance.Audios.BGM, true);

        closeText = closeObj.GetComponent<Text>();
        coinImgTrans = coinImgObj.GetComponent<Transform>();

        // The 1280 factors cancel, leaving width × 2272 / height, which is the screen width in a
        // 2272-tall reference scale. For example, 1080×1920 gives 1080 × 2272 / 1920 = 1278.
        tipGroupTrans.localPosition = new Vector3(1280f * (Screen.width / (Screen.height / 2272f)) / 1280f, 0, 0);

        // A player with a recorded stage of 1 or more loses the tutorial group, and the gift group
        // is shown only once the recorded stage reaches showGiftStageOrder.
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 1)
        {
            Destroy(GameScene.view.tutorialGroup.self);
            if (TechMgr.Datastore.GameDb.highestStageOrderStay >= OGTuner.globalParam.showGiftStageOrder)
                GameScene.view.giftGroup.self.SetActive(true);
        }

        // Stores world positions, not local ones, and the list is recreated on each Init.
        videoCoinPanel.coinPosList = new List<Vector3>();
        foreach (var c in videoCoinPanel.coinList)
        {
            videoCoinPanel.coinPosList.Add(c.transform.position);
        }

        // Copies the references into the static group, so later reassignment of targetGroup's
        // fields does not reach _targetGroup.
        _targetGroup.self = targetGroup.self;
        _targetGroup.shadowImgGroup = targetGroup.shadowImgGroup;
        _targetGroup.target = targetGroup.target;
        _targetGroup.rotate = targetGroup.rotate;
        _targetGroup.imgGroup = targetGroup.imgGroup;
        _targetGroup.rotateTransform = targetGroup.rotateTransform;
        _targetGroup.imgGroupTransform = targetGroup.imgGroupTransform;

        // The bar shows progress within the current gift cycle: the remainder of pokes over the
        // goal, divided by the goal. For example, 23 pokes with a goal of 10 leave a remainder of
        // 3, divided by 10.
        GameScene.view.giftGroup.fillLineImg.fillAmount = GameStatus.giftKnifePoke % TechMgr.Datastore.GameDb.giftPokeGoal / TechMgr.Datastore.GameDb.giftPokeGoal;

        // Hides the object of every mission parameter that has one and skips entries without an
        // object.
        for (int i = 0; i < OGTuner.globalParam.missionParamList.Count; i++)
        {
            if (OGTuner.globalParam.missionParamList[i].obj != null)
            {
                OGTuner.globalParam.missionParamList[i].obj.SetActive(false);
            }
        }

        if (TechMgr.Datastore.GameDb.canGetGift)
        {
            // When a gift is claimable, this shows the tap zone and icon, fills the bar and makes
            // the bar's color ping-pong with a loop count of -1.
            if (GameStatus.giftKnifePoke > 0 && GameStatus.giftKnifePoke % TechMgr.Datastore.GameDb.giftPokeGoal / TechMgr.Datastore.GameDb.giftPokeGoal == 0)
            {
                TechMgr.Datastore.GameDb.canGetGift = true;
                GameScene.view.giftGroup.tapZone.SetActive(true);
                GameScene.view.giftGroup.icon.SetActive(true);
                GameScene.view.giftGroup.fillLineImg.fillAmount = 1;
                GameScene.model.ShowGiftBar();
                LeanTween.color(GameScene.view.giftGroup.fillLineImg.GetComponent<RectTransform>(), new Color(1f, 200f / 255f, 197f / 255f), 0.5f).setLoopPingPong(-1);                
            }
        }
        else
        {
            // With no gift pending, the bar shows the same cycle progress as above.
            GameScene.view.giftGroup.fillLineImg.fillAmount = GameStatus.giftKnifePoke % TechMgr.Datastore.GameDb.giftPokeGoal / TechMgr.Datastore.GameDb.giftPokeGoal;
        }

        //iap
        if (OGPlatform.IsIOS || OGPlatform.IsEditor)
        {
            iapGroup.restoreBtn.SetActive(true);
        }
        else
        {
            iapGroup.restoreBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Runs whenever the ad system reports a loaded banner. It shows the banner and records that
    /// state in GameStatus.
    /// </summary>
    private void OnBannerLoaded()
    {
        TechMgr.Ad.ShowBanner();

        GameStatus.isBannerShowing = true;
    }

    /// <summary>
    /// Closing is always carried out, but opening happens only when GameStatus.enableStore is set.
    /// The store canvas is activated only the first time it is needed, before its panel is shown,
    /// and the coin counter is shown or hidden together with the store panel.
    /// </summary>
    public void ActiveStoreUI(bool isActive)
    {
        if (!isActive || (isActive && GameStatus.enableStore))
        {
            if (!GameScene.instance.StoreCanvas.gameObject.activeSelf && isActive)
            {
                GameScene.instance.StoreCanvas.gameObject.SetActive(true);
            }
            GameScene.storeView.panel.SetActive(isActive);
            coinTextGroup.SetActive(isActive);
        }
    }

    /// <summary>
    /// Static holder that Init fills from the inspector-set targetGroup.
    /// </summary>
    public static TargetGroup _targetGroup = new TargetGroup();

    /// <summary>
    /// Runs a Y shake and an X shake on the same object at the same time. Each stage moves out by
    /// value and back once, and its completion starts the next stage, whose offset is measured from
    /// wherever the object is at that moment. The Y chain has stages of second/8, second/8,
    /// second/16 and second/16 each way, and the X chain starts with a shorter second/16 stage.
    /// Only a locked shake unlocks the screen and puts the saved position back when the Y chain
    /// ends.
    /// </summary>
    public void Shake(GameObject obj, float value, float second, bool isScreenLock)
    {
        if (isScreenLock)
        {
            Scenes.ScreenLock(true);
        }

        Vector3 tmpV3 = obj.transform.localPosition;

        //Y軸
        LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
            LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                    LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                    {
                        if (isScreenLock)
                        {
                            Scenes.ScreenLock(false);
                            obj.transform.localPosition = tmpV3;  //回歸原本的Local Pos
                        }
                    }))));

        //X軸
        LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
            LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                    LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1))));

    }

    /// <summary>
    /// A two-step version of Shake with no screen lock and no position restore. Each axis swings
    /// once by +value and then once by −value, and the X steps are timed differently from the Y
    /// steps.
    /// </summary>
    public void ShakeOnce(GameObject obj, float value, float second)
    {
        //Y軸
        LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
            LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1));

        //X軸
        LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value, second / 6f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
            LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1));

    }

    /// <summary>
    /// Started by name so that StopLightRotate can stop it by the same name. Stopping by name halts
    /// every LightRotate started this way on this component.
    /// </summary>
    public void StartLightRotate(Transform objTransform)
    {
        StartCoroutine("LightRotate", objTransform);
    }


    public void StopLightRotate()
    {
        StopCoroutine("LightRotate");
    }

    /// <summary>
    /// Turns the transform 100 degrees per second around Z using frame time, so speed does not
    /// depend on frame rate. It runs until stopped or until the component is disabled.
    /// </summary>
    IEnumerator LightRotate(Transform objTransform)
    {
        while (true)
        {
            objTransform.Rotate(0, 0, Time.deltaTime * 100);
            yield return null;
        }
    }

    /// <summary>
    /// The three Image fields are taken from speedObj, speedObj2 and rotateObj in Init.
    /// </summary>
    [System.Serializable]
    public class ClockGroup
    {
        public GameObject speedObj;
        public GameObject speedObj2;
        public GameObject fastTextObj;
        public GameObject rotateObj;
        public GameObject leftTextObj;
        public GameObject rightTextObj;
        [HideInInspector]
        public Image speedImg;
        [HideInInspector]
        public Image speedImg2;
        [HideInInspector]
        public Image rotateImg;
    }

    [System.Serializable]
    public class TargetGroup
    {
        public GameObject self;
        public GameObject shadowImgGroup;
        public GameObject target;
        public GameObject rotate;
        public GameObject imgGroup;
        [HideInInspector]
        public Transform rotateTransform;
        [HideInInspector]
        public Transform imgGroupTransform;
    }

    /// <summary>
    /// Color holds the variants of one knife type. Init sets group to the parent of color[0].
    /// </summary>
    [System.Serializable]
    public class KnifeSet
    {
        public GameObject shadow;
        public GameObject[] color;
        [HideInInspector]
        public GameObject group;
    }

    /// <summary>
    /// Init creates mainObj and shadowObj from the default prefabs and applies these sprites.
    /// </summary>
    [System.Serializable]
    public class TargetSet
    {
        public Sprite mainSprite;
        public Sprite shadowSprite;
        [HideInInspector]
        public GameObject mainObj;
        [HideInInspector]
        public GameObject shadowObj;
    }
    /// <summary>
    /// Init fills coinV3List with each coin's starting local position, in coinList order.
    /// </summary>
    [System.Serializable]
    public class ShareGroup
    {
        public GameObject panel;
        public GameObject photoGroup;
        public GameObject photo;
        public Text stageText;
        public Text stageNumberText;
        public Text attemptCountText;
        public Text attemptCountShadowText;
        public GameObject shareBtnObj;
        public Image shareBtnImg;
        public Text shareBtnText;
        public Image cancelBtnImg;
        public Text exitBtnText;
        public List<GameObject> coinList;
        [HideInInspector]
        public List<Vector3> coinV3List;
    }

    [System.Serializable]
    public class IntroGroup
    {
        public GameObject self;
        public GameObject tag;
        public GameObject titleObj;
        public GameObject okButton;
    }

    [System.Serializable]
    public class Sticker
    {
        public GameObject objGroup;
        public GameObject[] Item;
    }

    [System.Serializable]
    public class MenuBtnGroup
    {
        public GameObject self;
        public GameObject enterImgObj;
        public Image enterImg;  
        public Image closeImg;
        public GameObject dialog;
        public GameObject dialogText;
        /// <summary>
        /// Init overwrites this with the dialog's scene position.
        /// </summary>
        public Vector3 dialogLPos;
    }

    [System.Serializable]
    public class SuccessEffectGroup
    {
        public GameObject obj0;
        public GameObject obj1;
    }

    [System.Serializable]
    public class TutorialGroup
    {
        public GameObject self;
        public GameObject shadowObj;
        public GameObject handObj;
        public GameObject effectObj;
    }

    /// <summary>
    /// Not serializable, so it is never shown in the inspector. It holds the cached handles of one
    /// of the ten effect clones made in Init.
    /// </summary>
    public class EffectIn
    {
        public GameObject obj;
        public Transform _transform;
        public RectTransform _rectTransform;
    }

    [System.Serializable]
    public class RevivePanel
    {
        public GameObject self;
        public GameObject clock;
        public GameObject fruit;
        public GameObject[] mask;
        public GameObject yesBtnObj;
        public GameObject noBtnObj;
    }

    [System.Serializable]
    public class VideoCoinPanel
    {
        public GameObject self;
        public GameObject textObj;
        public List<GameObject> coinList;
        [HideInInspector]
        public List<Vector3> coinPosList;
    }

    [System.Serializable]
    public class WormDialogPanel
    {
        public GameObject self;
        public GameObject window;
        public Text dialogText;
        public Text coinText;
        public GameObject worm;
        public GameObject worm_Face0;
        public GameObject worm_Face1;
        public GameObject worm_Eye0;
        public GameObject worm_Eye1;
        public GameObject heart;
        public GameObject yesBtn;
        public Text yesBtnText;
        public GameObject noBtn;
        public Text noBtnText;
    }

    [System.Serializable]
    public class GiftGroup
    {
        public GameObject self;
        [HideInInspector]
        public Vector3 selfPos;
        public GameObject bg;
        public Text bgText;
        public GameObject light;
        public Image fillLineImg;
        public Text fullText;
        public GameObject icon;
        [HideInInspector]
        public Vector3 iconLPos;
        public GameObject effectGroup;
        public GameObject giftMask;
        public GameObject gift;
        [HideInInspector]
        public Vector3 giftLPos;
        public GameObject tapZone;
    }

    [System.Serializable]
    public class SkipGroup
    {
        public GameObject self;
        /// <summary>
        /// Init overwrites this with the skip group's local position and sets coinText to "x"
        /// followed by the skip cost.
        /// </summary>
        public Vector3 lPos;
        public Text coinText;
    }

    [System.Serializable]
    public class BossRibbon
    {
        public GameObject group;
        public GameObject face;
        public GameObject titleText;
        public GameObject dialogText;
        public GameObject btnShadow;
        public GameObject btn;
    }

    [System.Serializable]
    public class IapGroup
    {
        public GameObject self;
        public GameObject panel;
        public GameObject btn;
        [HideInInspector]
        public Vector3 btnLPos;
        public List<GameObject> itemBtnList;
        public List<GameObject> videoItemList;
        public GameObject restoreBtn;
    }
}

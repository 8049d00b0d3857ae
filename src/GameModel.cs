/*
 * Runs the flow of a knife-throwing game on one MonoBehaviour: preparing each stage, the clear and
 * fail sequences, coin collection, the store notice badge, revives, ad rewards, tips, intros and
 * photo sharing. Init wires the ad callbacks, picks the stage to resume, seeds coin totals and
 * starts StageChangeIE and TimerPerSecond. A clear goes through Success, which starts
 * StageChangeIE(true) to advance. A fail goes through Fail, which leads to the revive panel, an
 * interstitial or a mission retry prompt. State is shared through static GameStatus flags, the
 * persisted TechMgr.Datastore.GameDb and the scene objects on GameScene.view. Many coroutines are
 * started by name and block on flags that other code sets (canSkipIntro, isSkipTip,
 * canCloseSharePanel, canRevivePass, isBossRewardShowing), so those flags must be raised for each
 * sequence to continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Init subscribes GameScene.model's handlers to the ad events, and most methods here write to
/// GameScene.view, GameScene.storeView and GameDb rather than to this component's own fields, so
/// scene references must be in place before any of them run.
/// </summary>
public class GameModel : MonoBehaviour
{
    public static int fixFailY = 200;
    /// <summary>
    /// The number of locked store items the current coin total can buy, as last shown on the store
    /// badge. The coinHoldCount setter compares against it so the badge animates only when the
    /// number changes. TimerPerSecond uses it to pick a noticeTimer bucket, and StageChangeIE
    /// starts the store tutorial only when it equals 1.
    /// </summary>
    private int noticeCount = 0;

    /// <summary>
    /// Badge sizes: the 114-wide size holds a one-digit count and the 214-wide size holds counts of
    /// 10 or more.
    /// </summary>
    private Vector2 _noticeSize1 = new Vector2(114.0f, 114.0f),
                    _noticeSize2 = new Vector2(214.0f, 114.0f);
    /// <summary>
    /// Scales the badge and its shadow grow to when the affordable count rises, before both shrink
    /// back to 0.7.
    /// </summary>
    private Vector3 _noticeScale = new Vector3(1.2f, 1.2f, 1.0f),
                    _noticeShadowScale = new Vector3(1.1f, 1.1f, 1.0f);

    #region 参数

    /// <summary>
    /// isSkipTip is set from outside this class to release ShowTip's wait. isFruitChange is raised
    /// by DirectSetFruit so the next StageChangeIE plays SwitchFruit instead of the usual slide-in.
    /// </summary>
    public static bool isSkipTip = false,

                        isFruitChange = false;
    /// <summary>
    /// The two knives that touched in a collision. Fail tints them with failGrayMaterial, and
    /// VideoRewarded_Revive restores them and destroys the one with the higher knifePokeOrder.
    /// </summary>
    public GameObject[] touchPlayer = new GameObject[2];
    /// <summary>
    /// Risky throws in a row. ShowRiskyText appends " x N" once it passes 1, and both Fail and
    /// VideoRewarded_Revive reset it to 0.
    /// </summary>
    public int riskyCount = 0;
    /// <summary>
    /// True while the Risky banner is on screen. A second risky throw during that time restarts the
    /// banner from a smaller, closer pose instead of from off screen.
    /// </summary>
    public bool isTextShowing = false;
    /// <summary>
    /// newKnife holds the static knives placed on the target this stage. newShadow has no
    /// initializer and is only created in StageChangeIE, so SetKnifeShadow depends on StageChangeIE
    /// having run first.
    /// </summary>
    public List<GameObject> newKnife = new List<GameObject>(), newShadow;
    public GameObject lastUsedKnife;
    /// <summary>
    /// Index of the next static knife to place. SetStageStaticObj and SetMissionObj use it to reach
    /// the knife they just added, and StageChangeIE resets it together with newKnife.Clear().
    /// </summary>
    public static int newKnifeCounter = 0;

    /// <summary>
    /// Coins spawned next to static knives this stage. CoinScale animates them into place, and
    /// StageChangeIE replaces the list each stage.
    /// </summary>
    private List<Coin> newCoin = new List<Coin>();
    /// <summary>
    /// In missions, one spare knife clone per remaining knife across all sub-stages. Only the first
    /// clone is visible.
    /// </summary>
    public List<GameObject> leftKnifeObjList;
    #region 事后保存

    /// <summary>
    /// canCloseSharePanel releases AskForShare and is set by ScreenShotAndShare. canRevivePass
    /// releases ShowRevivePanel and is set when the eat-fruit countdown ends.
    /// </summary>
    public bool canCloseSharePanel,
                canRevivePass;

    /// <summary>
    /// canSaveDB steps through a cycle on each non-clear stage entry. -1 becomes 0 with no save. 0
    /// saves to disk and becomes 1. 1 posts analytics and becomes 0. After the first entry, saving
    /// and posting alternate. nowStickerNumber picks the fail sticker (0 to 3), and
    /// reviveAnimationOrder counts the finished steps of the revive countdown.
    /// </summary>
    public int   canSaveDB      = -1,
                 nowStickerNumber = 1,
                 reviveAnimationOrder = 0;

    #endregion

    #region 事后保存

    /// <summary>
    /// 关卡的Ribbon
    /// </summary>
    private int nowBossOrder = -1,
                nowBossStage = -1,
                _newCoinCounter;
    /// <summary>
    /// Cached resting local Y of the mission button's New tag. A value of 0 means it has not been
    /// read yet.
    /// </summary>
    private float _missionBtnNewTagLPY;

    #endregion

    #endregion

    #region 获取金币动画变数

    /// <summary>
    /// isGettingCoin is true while GetCoin is draining the queue, and VideoRewarded_Coin checks it
    /// so it does not start a second drain. getCoinWaitCount is the number of coins still waiting
    /// to be added one at a time.
    /// </summary>
    public bool isGettingCoin = false;
    public int getCoinWaitCount = 0;

    #endregion

    /// <summary>
    /// Builds the attempt label from the stored attempts of a 1-based mission number (index
    /// missionNum - 1). Attempts 1, 2 and 3 get fixed labels, and any other value gets the number
    /// plus "th Attempts", so 5 gives "5th Attempts".
    /// </summary>
    public string attemptStr(int missionNum)
    {
        string result = string.Empty;
        if (TechMgr.Datastore.GameDb.missionDataList[missionNum - 1].attempts == 1)
        {
            result = "1st Attempt";
        }
        else if (TechMgr.Datastore.GameDb.missionDataList[missionNum - 1].attempts == 2)
        {
            result = "2nd Attempts";
        }
        else if (TechMgr.Datastore.GameDb.missionDataList[missionNum - 1].attempts == 3)
        {
            result = "3rd Attempts";
        }
        else
        {
            result = TechMgr.Datastore.GameDb.missionDataList[missionNum - 1].attempts + "th Attempts";
        }
        return result;
    }

    /// <summary>
    /// One spawned coin: its object, its cached transform, and _position, the final local position
    /// that CoinScale saves before flying the coin back to it.
    /// </summary>
    private class Coin
    {
        public GameObject obj;
        public Transform _transform;
        public Vector3 _position;
    }

    /// <summary>
    /// The numeric value of each member indexes OGTuner.globalParam.introStrList in ShowIntro, so
    /// reordering members changes which title each intro shows.
    /// </summary>
    private enum IntroType
    {
        ReverseTime,
        SpdSwitchTime,
        ShotSpdSwitch2,
        ShotReverse2,
        ShotSpdSwitch1,
        ShotReverse1,
        Timer,
        ExtraKnife,
        Hiding,
        ShotLight2,
        ShotLight1,
        ShotTop
    }

    #region 方法

    #region buff

    /// <summary>
    /// Main stages (nowMission 0) read the tuner entry for nowStageOrder, and missions read the
    /// current mission's sub-stage. StageChangeIE assigns through this property, which compiles
    /// only if StageParameters is a reference type, so those clamps change the shared tuner entry
    /// itself.
    /// </summary>
    StageParameters nowParam
    {
        // In a mission, nowStageOrder is ignored and missionStageOrder picks the sub-stage.
        get { return (GameStatus.nowMission == 0) ? OGTuner.stageParam[nowStageOrder] : OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList[GameStatus.missionStageOrder]; }
    }

    GameView view
    {
        get { return GameScene.view; }
        set { GameScene.view = value; }
    }

    /// <summary>
    /// The getter reads the persisted total. The setter updates the coin label, the store badge and
    /// the coin-row layout before storing the value at the end, so code in between still sees the
    /// old total in GameDb.
    /// </summary>
    public int coinHoldCount
    {
        get
        {
            return TechMgr.Datastore.GameDb.coinHoldCount;
        }
        set
        {
            view.coinText.text = value.ToString();

            // Recomputed on every write, so spending or earning coins updates the badge count at
            // once.
            var nowNoticeCount = NoticeCount(value);

            // Hides the badge when nothing locked is affordable, or when fruit, knife and wall
            // holdings have all reached 14, 30 and 15.
            if (nowNoticeCount < 1
                || (TechMgr.Datastore.GameDb.holdFruitCount >= 14
                    && TechMgr.Datastore.GameDb.holdKnifeCount >= 30
                    && TechMgr.Datastore.GameDb.holdWallCount >= 15))
            {
                GameScene.storeView.noticeObj.SetActive(false);
                GameScene.storeView.noticeShadowObj.SetActive(false);
            }
            else
            {
                GameScene.storeView.noticeObj.SetActive(true);
                GameScene.storeView.noticeShadowObj.SetActive(true);
                // A count below 10 uses the narrow badge, and 10 or more uses the wide one. The
                // shadow then copies whichever size was chosen.
                if (nowNoticeCount < 10)
                { GameScene.storeView.noticeRT.sizeDelta = _noticeSize1; }
                else
                { GameScene.storeView.noticeRT.sizeDelta = _noticeSize2; }
                GameScene.storeView.noticeShadowRT.sizeDelta = GameScene.storeView.noticeRT.sizeDelta;
                // Runs only when the affordable count differs from the last shown one, so repeated
                // writes with the same count neither animate nor change the label.
                if (noticeCount != nowNoticeCount)
                {

                    noticeCount = nowNoticeCount;
                    // GameDb still holds the previous total here because the write happens last,
                    // so the pop plays only when coins went up.
                    if (TechMgr.Datastore.GameDb.coinHoldCount < value)
                    {
                        // The pop sequence moves the badge 50 units and its shadow 25 units up and
                        // right while scaling up over 0.2 s. It holds for 0.6 s, then returns both
                        // to their saved positions, shrinking to 0.7 over 0.2 s.
                        LeanTween.moveLocal(GameScene.storeView.noticeObj,
                                new Vector3(GameScene.storeView.noticeLPos.x + 50f, GameScene.storeView.noticeLPos.y + 50f, 0f), 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.moveLocal(GameScene.storeView.noticeShadowObj,
                                new Vector3(GameScene.storeView.noticeShadowLPos.x + 25f,
                                GameScene.storeView.noticeShadowLPos.y + 25f, 0f), 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.scale(GameScene.storeView.noticeObj, _noticeScale, 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.scale(GameScene.storeView.noticeShadowObj, _noticeShadowScale, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate ()
                        {
                            LeanTween.delayedCall(GameScene.storeView.noticeRT.gameObject, 0.6f, delegate ()
                            {
                                LeanTween.moveLocal(GameScene.storeView.noticeObj,
                                    GameScene.storeView.noticeLPos, 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.moveLocal(GameScene.storeView.noticeShadowObj,
                                    GameScene.storeView.noticeShadowLPos, 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.scale(GameScene.storeView.noticeObj,
                                    new Vector3(0.7f, 0.7f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.scale(GameScene.storeView.noticeShadowObj,
                                    new Vector3(0.7f, 0.7f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                            });
                        });

                        // Blocks opening the store for the first 0.2 s of the pop.
                        GameScene.storeModel.canOpenStore = false;
                        LeanTween.delayedCall(0.2f, delegate ()
                        {
                            GameScene.storeModel.canOpenStore = true;
                        });
                    }

                    GameScene.storeView.noticeText.text = noticeCount.ToString();
                }
            }

            // Widens the coin base by 55 units for each extra digit (185, 240, 295, 350) and
            // shifts the purchase button right by 54 per digit. For example, 250 coins takes the
            // below-1000 branch: the button moves 108 right and the base becomes 295 wide.
            if (value < 10)
            {
                GameScene.view.iapGroup.btn.transform.localPosition = GameScene.view.iapGroup.btnLPos;
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                                                                    RectTransform.Axis.Horizontal, 185f);
            }
            else if (value < 100)
            {
                GameScene.view.iapGroup.btn.transform.localPosition = new Vector3(
                                    GameScene.view.iapGroup.btnLPos.x + 54f,
                                    GameScene.view.iapGroup.btnLPos.y,
                                    GameScene.view.iapGroup.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                                                                    RectTransform.Axis.Horizontal, 240f);
            }
            else if (value < 1000)
            {
                GameScene.view.iapGroup.btn.transform.localPosition = new Vector3(
                                    GameScene.view.iapGroup.btnLPos.x + 108f,
                                    GameScene.view.iapGroup.btnLPos.y,
                                    GameScene.view.iapGroup.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                                                                    RectTransform.Axis.Horizontal, 295f);
            }
            else
            {
                GameScene.view.iapGroup.btn.transform.localPosition = new Vector3(
                                    GameScene.view.iapGroup.btnLPos.x + 162f,
                                    GameScene.view.iapGroup.btnLPos.y,
                                    GameScene.view.iapGroup.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                                                                    RectTransform.Axis.Horizontal, 350f);
            }

            // Persisted only after all display work, which is the ordering the comparison above
            // depends on.
            TechMgr.Datastore.GameDb.coinHoldCount = value;
        }
    }
    /// <summary>
    /// Walks lockedItemPriceList in order, subtracting each price while the remaining coins cover
    /// it, and stops at the first item it cannot afford. With prices [10, 20, 50] and 35 coins:
    /// 35→25 (count 1), 25→5 (count 2), then 50 &gt; 5 stops, giving 2. An empty list gives 0, and
    /// the caller's value is untouched because the int is passed by value.
    /// </summary>
    private int NoticeCount(int value)
    {
        int count = 0;
        for (int i = 0; i < GameScene.storeModel.lockedItemPriceList.Count; i++)
        {
            if (value >= GameScene.storeModel.lockedItemPriceList[i])
            {
                value -= GameScene.storeModel.lockedItemPriceList[i];
                count += 1;
            }
            else
            {
                break;
            }
        }
        return count;
    }

    List<StageData> stageDataList
    {
        get { return TechMgr.Datastore.GameDb.stageDataList; }
        set { TechMgr.Datastore.GameDb.stageDataList = value; }
    }

    GameView.TargetGroup targetGroup
    {
        get { return view.targetGroup; }
        set { view.targetGroup = value; }
    }

    List<GameView.KnifeSet> knifeSetList
    {
        get { return view.knifeSetList; }
        set { view.knifeSetList = value; }
    }

    /// <summary>
    /// Writing the stage index also refreshes the on-screen 1-based stage number and, on reaching a
    /// new highest stage, records it and lowers the skip cost.
    /// </summary>
    public int nowStageOrder
    {
        get
        {
            return TechMgr.Datastore.GameDb.nowStageOrder;
        }
        set
        {
            TechMgr.Datastore.GameDb.nowStageOrder = value;
            view.stageNumberText.text = (value + 1).ToString();
            // Only a strictly higher index counts as new progress, so replaying an old stage
            // changes neither the record nor the skip cost.
            if (value > TechMgr.Datastore.GameDb.highestStageOrderStay)
            {
                // 在进入新关卡时，記錄历史纪录
                TechMgr.Datastore.GameDb.highestStageOrderStay = value;

                // 更新skip cost
                if (GameStatus.skipCost > 26)
                { GameStatus.skipCost -= 1; }
            }
        }
    }

    GameView.ClockGroup clockGroup
    {
        get { return view.clockGroup; }
        set { view.clockGroup = value; }
    }

    /// <summary>
    /// 总体飞刀数量
    /// </summary>
    int maxPlayer
    {
        // Number of knife slots around the target: floor(18 × targetSize). A size of 1.5 gives 27,
        // and the clamp in StageChangeIE keeps this between 9 and 36.
        get { return (int)System.Math.Floor(18f * nowParam.targetSize); }
    }

    /// <summary>
    /// 当前关卡的失败次数
    /// </summary>
    int failCount
    {
        // Indexed by nowStageOrder even while a mission is running.
        get { return TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].failCount; }
        set { TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].failCount = value; }
    }

    #endregion

    /// <summary>
    /// Built once and reused, so TimerPerSecond does not allocate a new wait each second. It yields
    /// until GameStatus.isPause is false.
    /// </summary>
    private WaitWhile waitWhilePause = new WaitWhile(() => GameStatus.isPause);

    private GameObject _fruitCloneObj;
    /// <summary>
    /// A Vector2 field set from a Vector3, so z is dropped. It is the off-screen start position of
    /// the Risky banner.
    /// </summary>
    private Vector2 _closeObjLPos = new Vector3(0f, 300f, 0f);
    /// <summary>
    /// Coin offsets from their knife: the easy pair is used before coinHardStartStage and the hard
    /// pair from then on (see SetStageStaticObj).
    /// </summary>
    private Vector2 _coinEasyPos = new Vector2(100f, -170f);
    private Vector2 _coinHardPos = new Vector2(56f, -40f);
    private Vector2 _targetGroupVector2 = new Vector2(1.2f, 1.2f);
    private float _effectTime = 0.1f;
    /// <summary>
    /// Three values for the success strip effect: the pivot for the grow step, the start local
    /// position, and the pivot for the shrink step.
    /// </summary>
    private Vector2[] _effectInVector2 = new Vector2[] { new Vector2(0.1f, 0f), new Vector2(0f, 320f), new Vector2(0.5f, 1f) };

    /// <summary>
    /// 权限内
    /// </summary>
    public void Init()
    {
        // Removing each handler before adding it keeps a repeated Init from subscribing twice,
        // which would run every reward twice.
        TechMgr.Ad.OnVideoClosed -= GameScene.model.OnVideoClosed;
        TechMgr.Ad.OnVideoClosed += GameScene.model.OnVideoClosed;

        TechMgr.Ad.OnVideoRewarded -= GameScene.model.OnVideoRewarded;
        TechMgr.Ad.OnVideoRewarded += GameScene.model.OnVideoRewarded;

        // A stored stage index of 0 is treated as "not set", so play resumes at the highest stage
        // reached. Either way the assignment goes through the setter, which refreshes the label
        // and the high-stage bookkeeping.
        if (TechMgr.Datastore.GameDb.nowStageOrder == 0)
        {
            nowStageOrder = TechMgr.Datastore.GameDb.highestStageOrderStay;
        }
        else
        {
            nowStageOrder = TechMgr.Datastore.GameDb.nowStageOrder;
        }

        int coinKnifeQty = 0, knifeCoinCount = 0;
        // Seeds the coin total of each of the first 1000 stages that has static knives and no
        // total yet (coinLeft below 0). It uses the same rule as SetStageStaticObj, so both tuner
        // and save lists need at least 1000 entries.
        for (int i = 0; i < 1000; i++)
        {
            if (OGTuner.stageParam[i].staticKnifeCount > 0 && stageDataList[i].coinLeft < 0)
            {
                // 金币总数
                coinKnifeQty = OGTuner.stageParam[i].staticKnifeCount < 7
                                    ? OGTuner.stageParam[i].staticKnifeCount
                                    : 6;
                coinKnifeQty = coinKnifeQty < OGTuner.stageParam[i].knifeLeft
                                    ? coinKnifeQty
                                    : OGTuner.stageParam[i].knifeLeft;
                // Coins per knife: 3 when there are 0 to 2 coin knives, 2 when there are 3, and 1
                // when there are 4 or more. So 2 knives give 6 coins, 3 knives give 6, and 5
                // knives give 5.
                knifeCoinCount = (coinKnifeQty < 3)
                                    ? 3
                                    : ((coinKnifeQty < 4)
                                        ? 2
                                        : 1);

                stageDataList[i].coinLeft = coinKnifeQty * knifeCoinCount;
            }

        }

        // Parks the Risky banner off screen at zero scale.
        view.closeObj.transform.localPosition = _closeObjLPos;
        view.closeObj.transform.localScale = Vector3.zero;
        GameStatus.nowBgColorOrder = TechMgr.Datastore.GameDb.nowBgColorOrder;
        // The store appears once stage index 1 is reached (if enabled), and the menu from index 2.
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 1 && GameStatus.enableStore)
        {
            GameScene.view.ActiveStoreUI(true);
            GameScene.storeView.InitStore();
        }
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2)
        {
            GameScene.view.menuGroup.self.SetActive(true);
        }
        // Started with false, so this is a non-clear entry: no slide-in, stickers are reset, and
        // it waits for the menu to close.
        StartCoroutine("StageChangeIE", false);

        // 将金币数值转换到显示界面
        view.coinText.text = coinHoldCount.ToString();

        // Created on first run with 41 entries, each worth tipCoin. ShowTip indexes it with
        // nowStageOrder / 10 − 1.
        if (TechMgr.Datastore.GameDb.tipCoinLeftList == null)
        {
            TechMgr.Datastore.GameDb.tipCoinLeftList = new List<int>();
            for (var i = 0; i < 41; i++)
            {
                TechMgr.Datastore.GameDb.tipCoinLeftList.Add(OGTuner.globalParam.tipCoin);
            }
        }

        // 启动计时器
        StartCoroutine("TimerPerSecond");

        // The tutorial plays only before any progress, and starts 0.5 s after Init.
        if (nowStageOrder < 1 && TechMgr.Datastore.GameDb.highestStageOrderStay < 1)
        {
            LeanTween.delayedCall(0.5f, delegate ()
            {
                StartCoroutine("Tutorial");
            });
        }

        // Shows the New tag on the mission button after stage index 1 while the current mission
        // batch is unplayed.
        if (TechMgr.Datastore.GameDb.highestStageOrderStay > 1 && !TechMgr.Datastore.GameDb.isMissionPlayed)
        {
            StartMissionNewTagAnimation(true);
        }

        // Records app time at start as the reference for interstitial spacing.
        GameStatus.prevInterstitialShowTime = (int)TechMgr.Stats.AppTimeInSeconds;
    }

    /// <summary>
    /// 暂停游戏
    /// </summary>
    public void PauseAll()
    {
        // Stops rotation and freezes all LeanTween animations. The timer flag is touched only on
        // timed stages, and TimerPerSecond stalls on waitWhilePause while isPause is true.
        GameStatus.isPause = true;
        GameStatus.canRotate = false;
        if (nowParam.timer != 0)
        { GameStatus.canTiming = false; }
        LeanTween.pauseAll();
    }

    /// <summary>
    /// 结束游戏
    /// </summary>
    public void StopGame()
    {
        // Stops every coroutine on GameScene.main (not on this component), so the rotation, timer
        // and show/hide routines end. VideoRewarded_Revive restarts the ones it needs.
        GameStatus.canRotate = false;
        GameScene.main.StopAllCoroutines();
        GameStatus.canOpenStore = true;
        // Resets time scale in case a slow-motion effect was running when the stage ended.
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }
        // Stages with a showing time fade knives in and out. Here shadow clones go back to alpha
        // 50/255 and tagged player knives to full white, so the end screen shows them all.
        if (nowParam.showingTime != 0f)
        {
            foreach (Transform obj in GameScene.view.targetGroup.shadowImgGroup.transform)
            {
                if (obj.name == "Knife Shadow(Clone)")
                {
                    obj.GetComponent<SpriteRenderer>().color =
                        new Color(obj.GetComponent<SpriteRenderer>().color.r,
                        obj.GetComponent<SpriteRenderer>().color.g,
                        obj.GetComponent<SpriteRenderer>().color.b, 50f / 255f);
                }
            }
            // 大部分关卡会让透明度隐藏
            // 所以在关卡结束时，要把透明度设定为100%
            foreach (Transform obj in GameScene.view.targetGroup.rotateTransform)
            {
                if (obj.tag == "Player")
                {
                    obj.GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
        }
        // Cancels tweens on every tracked object, skipping entries that were already destroyed.
        foreach (GameObject tweenObj in GameScene.main.leanTweenObjList)
        {
            if (tweenObj != null)
            { LeanTween.cancel(tweenObj); }
        }

        GameScene.view.nextFruitBtn.SetActive(false);
    }

    /// <summary>
    /// 恢复游戏
    /// </summary>
    public void ResumeAll()
    {
        // Undoes PauseAll. As there, the timer flag is touched only on timed stages.
        GameStatus.isPause = false;
        GameStatus.canRotate = true;
        if (nowParam.timer != 0)
        { GameStatus.canTiming = true; }
        LeanTween.resumeAll();
    }

    public void SetKnifeShadow(GameObject knife)
    {
        // Clones the static shadow under its parent, copies the knife's rotation and offsets it
        // 0.08 right and 0.1 down in world units. It is then reparented under shadowImgGroup so it
        // turns with the target's shadow. newShadow must already exist.
        newShadow.Add(Instantiate(view.playerKnifeStaticShadow,
                                    view.playerKnifeStaticShadow.transform.parent));
        newShadow[newShadow.Count - 1].transform.rotation = knife.transform.rotation;
        newShadow[newShadow.Count - 1].transform.position = new Vector3(
                                            knife.transform.position.x + 0.08f,
                                            knife.transform.position.y - 0.1f,
                                            0f);
        newShadow[newShadow.Count - 1].transform.SetParent(
            view.targetGroup.shadowImgGroup.transform);
    }

    #region 领礼物相关

    public void ShowGiftBar()
    {
        // Tints the full label and effect images with the current UI colour so they match the
        // wall.
        view.giftGroup.fullText.color = view.UITextColor;
        foreach (Transform child in view.giftGroup.effectGroup.transform)
        {
            child.GetComponent<Image>().color = view.UITextColor;
        }
        // The icon grows to 2× over 0.5 s, then bobs 10 units forever while the effect group
        // blinks on and off twice at 0.25 s steps. The blink calls are tied to the icon, so
        // cancelling the icon stops the chain.
        LeanTween.scale(view.giftGroup.icon, new Vector3(2f, 2f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(
            delegate ()
            {
                LeanTween.moveLocalY(view.giftGroup.icon,
                    view.giftGroup.iconLPos.y + 10f, 0.25f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(-1);
                LeanTween.delayedCall(view.giftGroup.icon, 0.25f, delegate ()
                {
                    view.giftGroup.effectGroup.SetActive(true);
                    LeanTween.delayedCall(view.giftGroup.icon, 0.25f, delegate ()
                    {
                        view.giftGroup.effectGroup.SetActive(false);
                        LeanTween.delayedCall(view.giftGroup.icon, 0.25f, delegate ()
                        {
                            view.giftGroup.effectGroup.SetActive(true);
                            LeanTween.delayedCall(view.giftGroup.icon, 0.25f, delegate ()
                            {
                                view.giftGroup.effectGroup.SetActive(false);
                            });
                        });
                    });
                });
            });
    }

    #endregion

    #region 刀子生成物清除
    public void ClearTmp()
    {
        // Destroy takes effect at the end of the frame, so childCount and indices stay stable and
        // every child is visited. Tweens are cancelled first so none keep driving a dying object.
        for (int j = 0; j < view.tempGroup.childCount; j++)
        {
            LeanTween.cancel(view.tempGroup.GetChild(j).gameObject);
            Destroy(view.tempGroup.GetChild(j).gameObject);
        }
    }
    #endregion

    #region 协程

    IEnumerator TimerPerSecond()
    {
        // Once a second, after any pause ends, adds a second of play to the stage timer (main
        // stages) or the mission play time, but only while rotation is on.
        while (true)
        {
            yield return WaitFor.s1;
            yield return waitWhilePause;
            if (GameStatus.canRotate)
            {
                if (GameStatus.nowMission == 0)
                {
                    stageDataList[nowStageOrder].stageTimer++;
                }
                else
                {
                    TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].playTime++;
                }
                
                // Rebuilds the list as five zeros if a save holds fewer than five entries, so the
                // indexing below stays in range.
                if (TechMgr.Datastore.GameDb.noticeTimer.Count < 5)
                {
                    TechMgr.Datastore.GameDb.noticeTimer =
                        new List<int> { 0, 0, 0, 0, 0 };
                }

                // Counts time per affordable-item count: counts 0 to 3 use their own slot and 4 or
                // more share slot 4. For example, a count of 6 adds to slot 4.
                if (noticeCount < 4)
                { TechMgr.Datastore.GameDb.noticeTimer[noticeCount] += 1; }
                else
                { TechMgr.Datastore.GameDb.noticeTimer[4] += 1; }

            }
        }
    }


    /// <summary>
    /// 关卡开始演出 Stage Num 数字动画
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowStageNumPanel()
    {
        GameScene.view.stageNumScrollPanel.SetActive(true);
        // Starts at slot 1 and gives slot i the number i + nowStageOrder − 4. After a clear,
        // nowStageOrder is already advanced, so slot 4 shows the number of the stage just cleared
        // and slot 5 the next one. For example, with new index 10, slot 4 shows 10 and slot 5
        // shows 11.
        for (int i = 1; i < GameScene.view.stageNumObjList.Count; i++)
        {
            int number = i + nowStageOrder - 4;
            // Numbers of 0 or below are hidden, so early stages show fewer neighbours.
            if (number > 0)
            {
                GameScene.view.stageNumObjList[i].transform.localPosition = GameScene.view.stageNumLPosList[i];
                GameScene.view.stageNumObjList[i].SetActive(true);
                // 设定图片的数值
                GameScene.view.stageNumTextList[i].GetComponent<Text>().text = number.ToString();
                // 设定显示的数字缩放尺寸
                if (i == 4)
                {
                    GameScene.view.stageNumObjList[i].transform.localScale = Vector3.one;
                    GameScene.view.stageNumTextList[i].GetComponent<Text>().color = GameScene.view.stageNumberText.color;
                }
                else
                {
                    GameScene.view.stageNumObjList[i].transform.localScale = new Vector3(0.4f, 0.4f, 1f);
                    if (i != 8)
                    {
                        GameScene.view.stageNumTextList[i].GetComponent<Text>().color = new Color(
                        GameScene.view.stageNumberText.color.r,
                        GameScene.view.stageNumberText.color.g,
                        GameScene.view.stageNumberText.color.b,
                        0f);
                    }
                    else
                    {
                        GameScene.view.stageNumTextList[i].GetComponent<Text>().color =
                            GameScene.view.stageNumberText.color;
                    }
                }
            }
            else
            {
                GameScene.view.stageNumObjList[i].SetActive(false);
            }
            //设定图片的背景色
            GameScene.view.stageNumObjList[i].GetComponent<Image>().enabled = false;
            // The number's background takes the opposite brightness to the text, dark gray for
            // light text and light gray otherwise, at alpha 0.
            if (GameScene.view.stageNumberText.color.r > 0.5f)
            {
                GameScene.view.stageNumObjList[i].GetComponent<Image>().color =
                    new Color(63f / 255f, 63f / 255f, 63f / 255f, 0f);
            }
            else
            {
                GameScene.view.stageNumObjList[i].GetComponent<Image>().color =
                    new Color(239f / 255f, 239f / 255f, 239f / 255f, 0f);
            }

            // Enables the background only for numbers in bossStageList. ScrollStageNum later reads
            // slot 5's Image.enabled to tell whether the new stage is a boss.
            foreach (int j in OGTuner.globalParam.bossStageList)
            {
                if (j == number)
                {
                    GameScene.view.stageNumObjList[i].GetComponent<Image>().enabled = true;
                    break;
                }
            }
        }
        // Hides the normal stage label while the scrolling strip is shown.
        GameScene.view.stageNumber.SetActive(false);

        //动画演出。中间画面由小到大
        GameScene.view.stageNumObjRTList[3].transform.localScale = Vector3.zero;
        GameScene.view.stageNumObjRTList[5].transform.localScale = Vector3.zero;
        LeanTween.scale(GameScene.view.stageNumObjRTList[3], new Vector3(0.4f, 0.4f, 1f), 0.2f);
        LeanTween.scale(GameScene.view.stageNumObjRTList[5], new Vector3(0.4f, 0.4f, 1f), 0.2f);

        LeanTween.alpha(GameScene.view.stageNumObjRTList[4], 1f, 0.2f);
        LeanTween.alpha(GameScene.view.stageNumObjRTList[3], 1f, 0.2f);
        LeanTween.alpha(GameScene.view.stageNumObjRTList[5], 1f, 0.2f);
        LeanTween.textAlpha(GameScene.view.stageNumTextRTList[3], 1f, 0.2f);
        LeanTween.textAlpha(GameScene.view.stageNumTextRTList[5], 1f, 0.2f);
        // 0.1秒后演出两侧画面
        LeanTween.delayedCall(0.1f, delegate ()
        {
            GameScene.view.stageNumObjRTList[2].transform.localScale = Vector3.zero;
            GameScene.view.stageNumObjRTList[6].transform.localScale = Vector3.zero;
            LeanTween.scale(GameScene.view.stageNumObjRTList[2], new Vector3(0.4f, 0.4f, 1f), 0.2f);
            LeanTween.scale(GameScene.view.stageNumObjRTList[6], new Vector3(0.4f, 0.4f, 1f), 0.2f);

            LeanTween.alpha(GameScene.view.stageNumObjRTList[2], 1f, 0.2f);
            LeanTween.alpha(GameScene.view.stageNumObjRTList[6], 1f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[2], 1f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[6], 1f, 0.2f);

            // 0.1秒后演出外侧画面
            LeanTween.delayedCall(0.1f, delegate ()
            {
                GameScene.view.stageNumObjRTList[1].transform.localScale = Vector3.zero;
                GameScene.view.stageNumObjRTList[7].transform.localScale = Vector3.zero;
                LeanTween.scale(GameScene.view.stageNumObjRTList[1], new Vector3(0.4f, 0.4f, 1f), 0.2f);
                LeanTween.scale(GameScene.view.stageNumObjRTList[7], new Vector3(0.4f, 0.4f, 1f), 0.2f);

                LeanTween.alpha(GameScene.view.stageNumObjRTList[1], 1f, 0.2f);
                LeanTween.alpha(GameScene.view.stageNumObjRTList[7], 1f, 0.2f);
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[1], 1f, 0.2f);
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[7], 1f, 0.2f);
            });
        });


        // Holds the caller for 0.4 s so the 0.2 s pops started at 0.2 s can finish.
        yield return new WaitForSeconds(0.4f);
    }

    /// <summary>
    /// 关卡开始演出 Stage Num 从右向左滚动
    /// </summary>
    /// <returns></returns>
    IEnumerator ScrollStageNum()
    {
        // Waits one frame so the strip laid out by ShowStageNumPanel is in place before it moves.
        yield return WaitFor.EndOfFrame;

        // bossStageList holds 1-based stage numbers, so it is compared with nowStageOrder + 1. The
        // ribbon title shows the boss's 1-based position in that list.
        for (int i = 0; i < OGTuner.globalParam.bossStageList.Count; i++)
        {
            if (nowStageOrder + 1 == OGTuner.globalParam.bossStageList[i])
            {
                GameScene.view.bossRibbon.titleText.GetComponent<Text>().text = "BOSS " + (i + 1).ToString();
                break;
            }
        }

        //滚动两个数字
        for (int i = 1; i < GameScene.view.stageNumObjList.Count; i++)
        {
            LeanTween.moveLocalX(
                GameScene.view.stageNumObjList[i],
                GameScene.view.stageNumLPosList[i - 1].x,
                0.5f).setEase(LeanTweenType.easeInOutSine);
        }

        //动画
        LeanTween.scale(GameScene.view.stageNumObjList[4], new Vector3(0.4f, 0.4f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine);
        // Slot 4 shrinks while slot 5 grows to full size. When that ends, the strip fades out in
        // waves: 1, 2 and 8, then 3 and 7 after 0.1 s, then 4 and 6 after 0.05 s. The normal label
        // comes back 0.05 s later.
        LeanTween.scale(GameScene.view.stageNumObjList[5], Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(delegate ()
        {
            LeanTween.alpha(GameScene.view.stageNumObjRTList[1], 0f, 0.2f);
            LeanTween.alpha(GameScene.view.stageNumObjRTList[2], 0f, 0.2f);
            LeanTween.alpha(GameScene.view.stageNumObjRTList[8], 0f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[1], 0f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[2], 0f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[8], 0f, 0.2f);
            LeanTween.delayedCall(0.1f, delegate ()
            {
                LeanTween.alpha(GameScene.view.stageNumObjRTList[3], 0f, 0.2f);
                LeanTween.alpha(GameScene.view.stageNumObjRTList[7], 0f, 0.2f);
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[3], 0f, 0.2f);
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[7], 0f, 0.2f);
                LeanTween.delayedCall(0.05f, delegate ()
                {
                    LeanTween.alpha(GameScene.view.stageNumObjRTList[4], 0f, 0.2f);
                    LeanTween.alpha(GameScene.view.stageNumObjRTList[6], 0f, 0.2f);
                    LeanTween.textAlpha(GameScene.view.stageNumTextRTList[4], 0f, 0.2f);
                    LeanTween.textAlpha(GameScene.view.stageNumTextRTList[6], 0f, 0.2f);

                    LeanTween.delayedCall(0.05f, delegate ()
                    {
                        GameScene.view.stageNumber.SetActive(true);
                        view.stageTextObj.SetActive(true);
                        GameScene.view.stageTextObj.GetComponent<Text>().color =
                            new Color(
                            GameScene.view.stageNumber.GetComponent<Text>().color.r,
                            GameScene.view.stageNumber.GetComponent<Text>().color.g,
                            GameScene.view.stageNumber.GetComponent<Text>().color.b, 0f);
                        LeanTween.textAlpha(GameScene.view.stageTextObj.GetComponent<RectTransform>(), 1f, 0.2f);

                        // The boss flag comes from the background enabled in ShowStageNumPanel.
                        if (GameScene.view.stageNumObjList[5].GetComponent<Image>().enabled)
                        {
                            GameStatus.isBossStage = true;
                            GameScene.view.bossBg.SetActive(true);
                            GameScene.view.bossBg.transform.SetAsLastSibling();
                            // The boss background grows from 0.9 to 20× in 0.5 s to cover the
                            // screen, and UI text switches to white.
                            GameScene.view.bossBg.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                            LeanTween.scale(GameScene.view.bossBg, new Vector3(20f, 20f, 1f), 0.5f);
                            GameScene.view.UITextColor = Color.white;

                            GameScene.view.bossRibbon.group.SetActive(true);
                            GameStatus.isSomeIntroShowing = true;
                            // The first boss gets a tall 720 ribbon with dialog and button, and
                            // clears canSkipBossRibbon so the player must tap. Later bosses get a
                            // 320 ribbon without them.
                            if (nowStageOrder + 1 == OGTuner.globalParam.bossStageList[0])
                            {
                                GameScene.view.bossRibbon.group.GetComponent<RectTransform>().sizeDelta =
                                new Vector2(GameScene.view.bossRibbon.group.GetComponent<RectTransform>().sizeDelta.x, 720f);
                                GameScene.view.bossRibbon.dialogText.SetActive(true);
                                GameScene.view.bossRibbon.btnShadow.SetActive(true);
                                GameScene.view.bossRibbon.btn.SetActive(true);
                                GameStatus.canSkipBossRibbon = false;
                            }
                            else
                            {
                                GameScene.view.bossRibbon.group.GetComponent<RectTransform>().sizeDelta =
                                new Vector2(GameScene.view.bossRibbon.group.GetComponent<RectTransform>().sizeDelta.x, 320f);
                                GameScene.view.bossRibbon.dialogText.SetActive(false);
                                GameScene.view.bossRibbon.btnShadow.SetActive(false);
                                GameScene.view.bossRibbon.btn.SetActive(false);
                            }
                            GameScene.view.bossRibbon.face.transform.localScale = Vector3.zero;
                            GameScene.view.bossRibbon.titleText.transform.localScale = Vector3.zero;
                            // The ribbon starts at world x −20 and slides to 0 after 0.25 s. The
                            // face and title then scale in, and after 0.75 s the title flashes
                            // gray back and forth.
                            GameScene.view.bossRibbon.group.transform.position = new Vector3(-20, GameScene.view.bossRibbon.group.transform.position.y, 1);

                            LeanTween.delayedCall(0.25f, delegate ()
                            {
                                LeanTween.moveX(GameScene.view.bossRibbon.group, 0, 0.2f).setEase(LeanTweenType.easeInSine).setOnComplete(delegate ()
                                {
                                    LeanTween.scale(GameScene.view.bossRibbon.face,
                                    new Vector3(0.5f, 0.5f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                                    LeanTween.scale(GameScene.view.bossRibbon.titleText,
                                    Vector3.one, 0.2f).setEase(LeanTweenType.easeInSine);
                                });
                            });

                            LeanTween.delayedCall(0.75f, delegate ()
                            {
                                LeanTween.textColor(GameScene.view.bossRibbon.titleText.
                                    GetComponent<RectTransform>(),
                                    new Color(0.5f, 0.5f, 0.5f, 1f), 0.1f).setLoopPingPong(3);
                            });


                        }

                        LeanTween.alpha(GameScene.view.stageNumObjRTList[5], 0f, 0.2f);
                        LeanTween.textAlpha(GameScene.view.stageNumTextRTList[5],
                                        0f, 0.2f).setOnComplete(delegate
                                        {
                                            GameScene.view.stageNumScrollPanel.SetActive(false);
                                        });
                    });
                });
            });

        });

        //Boss等待过场演出结束
        if (GameScene.view.stageNumObjList[5].GetComponent<Image>().enabled)
        {
            yield return WaitFor.s1;
            if (!GameStatus.canSkipBossRibbon)
            {
                Scenes.ScreenLock(false);
                yield return new WaitUntil(() => GameStatus.canSkipBossRibbon);
                Scenes.ScreenLock(true);
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }

            LeanTween.scale(GameScene.view.bossRibbon.face, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.scale(GameScene.view.bossRibbon.titleText, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate ()
            {
                LeanTween.moveX(GameScene.view.bossRibbon.group, 20, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(
                    delegate ()
                    {
                        GameScene.view.bossRibbon.group.SetActive(false);
                    });
            });

        }
        else
        {
            // Non-boss stages hold 0.7 s, long enough for the 0.5 s scroll and its fades.
            yield return new WaitForSeconds(0.7f);
        }
    }


    void ShowMenuNotice()
    {
        // Shows a 7 s hint bubble beside the menu button, chosen by GameStatus.noticeTag.
        switch (GameStatus.noticeTag)
        {
            case NoticeTag.Select:
                view.menuGroup.dialogText.GetComponent<Text>().text = "Level Menu";
                // The level-menu hint appears at most three times, and only when the stage just
                // cleared (nowStageOrder − 1) still has coins. The caller uses this only when
                // nowStageOrder > 1, so the index is valid.
                if (TechMgr.Datastore.GameDb.menuBtnDialogShowCount < 3
                    && TechMgr.Datastore.GameDb.stageDataList[nowStageOrder - 1].coinLeft > 0)
                {
                    view.menuGroup.dialog.SetActive(true);
                    view.menuGroup.dialog.transform.localPosition = view.menuGroup.dialogLPos;
                    // The bubble nudges 10 units sideways forever, fades to 0.5 while its text
                    // fades in, holds 7 s, then fades out. After that its tweens are cancelled,
                    // the enter image scale is reset and the bubble is hidden.
                    LeanTween.moveLocalX(view.menuGroup.dialog,
                        view.menuGroup.dialog.transform.localPosition.x + 10f,
                        0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                    LeanTween.alpha(view.menuGroup.dialog.GetComponent<RectTransform>(),
                        0.5f, 0.5f);
                    LeanTween.textAlpha(view.menuGroup.dialogText.GetComponent<RectTransform>(),
                        1f, 0.5f).setOnComplete(delegate ()
                        {
                            LeanTween.delayedCall(7f, delegate ()
                            {
                                LeanTween.alpha(view.menuGroup.dialog.GetComponent<RectTransform>(),
                                0f, 0.5f);
                                LeanTween.textAlpha(view.menuGroup.dialogText.GetComponent<RectTransform>(),
                                0f, 0.5f).setOnComplete(delegate ()
                                {
                                    LeanTween.cancel(view.menuGroup.enterImgObj);
                                    LeanTween.cancel(view.menuGroup.dialog);
                                    view.menuGroup.enterImgObj.transform.localScale = new Vector3(1f, 1f, 1f);
                                    view.menuGroup.dialog.SetActive(false);
                                });
                            });
                        });
                    
                    // Counted only when the hint is actually shown.
                    TechMgr.Datastore.GameDb.menuBtnDialogShowCount += 1;
                }
                break;
            // The skip hint has no show limit, but it adds to the same counter, so skip hints use
            // up the three level-menu hints.
            case NoticeTag.Skip:
                view.menuGroup.dialogText.GetComponent<Text>().text = "Skip Level?";
                view.menuGroup.dialog.SetActive(true);
                view.menuGroup.dialog.transform.localPosition = view.menuGroup.dialogLPos;
                LeanTween.moveLocalX(view.menuGroup.dialog,
                    view.menuGroup.dialog.transform.localPosition.x + 10f,
                    0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                LeanTween.alpha(view.menuGroup.dialog.GetComponent<RectTransform>(),
                    0.5f, 0.5f);
                LeanTween.textAlpha(view.menuGroup.dialogText.GetComponent<RectTransform>(),
                    1f, 0.5f).setOnComplete(delegate ()
                    {
                        LeanTween.delayedCall(7f, delegate ()
                        {
                            LeanTween.alpha(view.menuGroup.dialog.GetComponent<RectTransform>(),
                            0f, 0.5f);
                            LeanTween.textAlpha(view.menuGroup.dialogText.GetComponent<RectTransform>(),
                            0f, 0.5f).setOnComplete(delegate ()
                            {
                                LeanTween.cancel(view.menuGroup.enterImgObj);
                                LeanTween.cancel(view.menuGroup.dialog);
                                view.menuGroup.enterImgObj.transform.localScale = new Vector3(1f, 1f, 1f);
                                view.menuGroup.dialog.SetActive(false);
                            });
                        });
                    });
                
                TechMgr.Datastore.GameDb.menuBtnDialogShowCount += 1;
                break;
        }
    }

    /// <summary>
    /// 关卡用协程，初始化所需元件
    /// </summary>
    /// <param name="isClearStage">是否是从过关转移而来</param>
    /// <returns></returns>
    IEnumerator StageChangeIE(bool isClearStage)
    {
        // The screen stays locked for the whole setup and is released only around the waits for
        // player input and at the end.
        Scenes.ScreenLock(true);
        // Saving and posting run only on non-clear entries outside the menu, alternating through
        // canSaveDB. A clear saves later in this method.
        if (!isClearStage && !GameStatus.isMenuShowing)
        {
            //存档2
            if (canSaveDB == 1)
            {
                canSaveDB = 0;
                if (GameStatus.canPostDataWhenGaming)
                {
                    TechMgr.Analytics.PostDataToServer();
                    yield return WaitFor.EndOfFrame;
                }
                
            }
            //存档
            else
            {
                if (canSaveDB == 0)
                {
                    // 存取游戏数据库存档
                    TechMgr.Datastore.SaveGameDbToDisk(0f);
                    yield return WaitFor.EndOfFrame;
                    
                }
                canSaveDB += 1;
            }
        }

        // 判断是否应该用白色文字
        if (OGTuner.globalParam.wallItemList[TechMgr.Datastore.GameDb.nowWallOrder + 1].isLight)
        { view.UITextColor = Color.black; }
        else
        { view.UITextColor = Color.white; }

        // Missions 4, 5 and 6, the ones that later enable darkModeMask, move the stage labels and
        // counter to the top canvas. Other stages keep them on the base second canvas.
        if (GameStatus.nowMission == 4 || GameStatus.nowMission == 5 || GameStatus.nowMission == 6)
        {
            GameScene.view.stageTextObj.transform.SetParent(GameScene.instance.TopCanvas.transform);
            GameScene.view.stageTextObj.transform.SetAsFirstSibling();
            GameScene.view.stageNumber.transform.SetParent(GameScene.instance.TopCanvas.transform);
            GameScene.view.stageNumber.transform.SetAsFirstSibling();
            GameScene.view.warningTextObj.transform.SetParent(GameScene.instance.TopCanvas.transform);
            GameScene.view.warningTextObj.transform.SetAsFirstSibling();
            GameScene.view.leftCount.transform.SetParent(GameScene.instance.TopCanvas.transform);
            GameScene.view.leftCount.transform.SetAsFirstSibling();
        }
        else
        {
            GameScene.view.stageTextObj.transform.SetParent(GameScene.instance.BaseSecondCanvas.transform);
            GameScene.view.stageTextObj.transform.SetAsFirstSibling();
            GameScene.view.stageNumber.transform.SetParent(GameScene.instance.BaseSecondCanvas.transform);
            GameScene.view.stageNumber.transform.SetAsFirstSibling();
            GameScene.view.warningTextObj.transform.SetParent(GameScene.instance.BaseSecondCanvas.transform);
            GameScene.view.warningTextObj.transform.SetAsFirstSibling();
            GameScene.view.leftCount.transform.SetParent(GameScene.instance.BaseSecondCanvas.transform);
            GameScene.view.leftCount.transform.SetAsFirstSibling();
        }


        // 关卡抬头 Num 淡出方法
        LeanTween.cancel(clockGroup.rotateObj);
        LeanTween.cancel(clockGroup.speedObj);
        if (view.warningTextObj.activeSelf)
        {
            LeanTween.cancel(view.warningTextObj);
            view.warningTextObj.SetActive(false);
        }
        if (view.stageTextObj.activeSelf)
        {
            LeanTween.cancel(view.stageTextObj);
            view.stageTextObj.SetActive(false);
        }

        // Resets per-stage flags and pauses everything, so nothing rotates or times out during
        // setup.
        GameStatus.canShotLight = true;
        PauseAll();
        GameStatus.isFail = false;
        GameStatus.isSuccess = false;
        GameStatus.canJudge = false;
        GameStatus.nowKnifeShoted = 0;
        GameStatus.nowKnifePoked = 0;
        GameStatus.isTopFail = false;
        GameStatus.isBossStage = false;

        // Clears coins left in the temporary coin group. ClearTmp then does the same for the
        // general temp group.
        for (int j = 0; j < view.coinTempGroup.childCount; j++)
        {
            LeanTween.cancel(view.coinTempGroup.GetChild(j).gameObject);
            Destroy(view.coinTempGroup.GetChild(j).gameObject);
        }

        ClearTmp();

        // Undoes the fail visuals: gray level back to 1, default knife material, normal target
        // scale, empty clock fills and hidden close banner and black background.
        view.grayMaterial.SetFloat("_GrayLevel", 1f);
        view.playerKnifeSpriteRenderer.material = view.defaultMaterial;
        targetGroup.self.transform.localScale = Vector2.one;
        clockGroup.rotateImg.fillAmount = 0f;
        clockGroup.speedImg.fillAmount = 0f;
        view.closeObj.transform.localPosition = _closeObjLPos;
        view.closeObj.transform.localScale = Vector3.zero;
        TechMgr.Datastore.GameDb.nowBgColorOrder = GameStatus.nowBgColorOrder;
        view.blackBg.SetActive(false);
        clockGroup.rotateObj.SetActive(false);
        clockGroup.speedObj.SetActive(false);
        clockGroup.speedObj2.SetActive(false);
        clockGroup.fastTextObj.SetActive(false);
        clockGroup.leftTextObj.SetActive(false);
        clockGroup.rightTextObj.SetActive(false);

        // Preloads a rewarded video and an interstitial when online and not in the menu, so the
        // revive offer and post-fail ad can be ready.
        if (!GameStatus.isMenuShowing && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!TechMgr.Ad.HasVideo())
            { TechMgr.Ad.LoadVideo(); }
            if (!TechMgr.Ad.HasInterstitial())
            { TechMgr.Ad.LoadInterstitial(); }
        }

        // Re-arms the revive. Fail clears it when the revive panel is shown, so a revive is
        // offered at most once per stage attempt.
        GameStatus.canRevive = true;

        targetGroup.self.transform.localPosition = new Vector3(targetGroup.self.transform.localPosition.x, 300f, targetGroup.self.transform.localPosition.z);

        // 成功前的初始化
        if (isClearStage)
        {
            // Main stages advance one index until Count − 2, then wrap to 0. With 1001 entries,
            // 998 becomes 999 and 999 becomes 0. Missions advance the sub-stage.
            if (GameStatus.nowMission == 0)
            {
                if (nowStageOrder < OGTuner.stageParam.Count - 2)
                {
                    nowStageOrder += 1;
                }
                else
                {
                    nowStageOrder = 0;
                }
            }
            else
            { GameStatus.missionStageOrder += 1; }

            // Runs for every main stage clear, and in a mission only when missionStageOrder has
            // reached the sub-stage count.
            if (GameStatus.nowMission == 0
                || (GameStatus.nowMission != 0
                    && GameStatus.missionStageOrder == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count))
            {
                // 将当前关卡显示文字设定到画面外右侧
                view.stageTextObj.transform.localPosition = new Vector2(Screen.width / (Screen.height / 2272f), view.stageTextObj.transform.localPosition.y);
                // 当前关卡显示文字从右方滑入
                LeanTween.moveLocalX(
                    view.stageTextObj,
                    0f,
                    0.3f).setEase(LeanTweenType.easeInOutSine);
                // 旧的画面淡出
                LeanTween.moveLocalX(
                    targetGroup.self,
                    targetGroup.self.transform.localPosition.x - Screen.width / (Screen.height / 2272f),
                    0.3f).setEase(LeanTweenType.easeInSine);
                // The knife and its shadow are pushed one screen width right and then slid back by
                // the same amount, so they end where they started.
                view.playerKnife.transform.localPosition = new Vector2(
                    view.playerKnife.transform.localPosition.x + (Screen.width / (Screen.height / 2272f)),
                    view.playerKnife.transform.localPosition.y);
                LeanTween.moveLocalX(
                    view.playerKnife,
                    view.playerKnife.transform.localPosition.x - Screen.width / (Screen.height / 2272f),
                    0.3f).setEase(LeanTweenType.easeInOutSine);
                // 影子飞刀也滑动
                view.playerKnifeStaticShadow.transform.localPosition = new Vector3(
                    view.playerKnifeStaticShadow.transform.localPosition.x + (Screen.width / (Screen.height / 2272f)),
                    view.playerKnifeStaticShadow.transform.localPosition.y, 1f);
                LeanTween.moveLocalX(
                    view.playerKnifeStaticShadow,
                    view.playerKnifeStaticShadow.transform.localPosition.x - Screen.width / (Screen.height / 2272f),
                    0.3f).setEase(LeanTweenType.easeInOutSine);
                // 左上角刀子计数进入画面
                view.leftCount.transform.localPosition = new Vector2(
                    Screen.width / (Screen.height / 2272f),
                    view.leftCount.transform.localPosition.y);
                LeanTween.moveLocalX(view.leftCount.gameObject, 0f,
                                    0.3f).setEase(LeanTweenType.easeInOutSine);
                // Waits for the number strip to pop in before continuing.
                yield return StartCoroutine("ShowStageNumPanel");
            }
        }
        else
        {
            if (!GameStatus.isMenuShowing)
            {
                // A retry or fresh entry puts the fail sticker back to its start state.
                InitSticker();
            }
        }
        // Hidden here and shown again below only for boss stages entered without a clear.
        GameScene.view.bossBg.SetActive(false);
        if (GameStatus.nowMission == 0)
        {
            if (isClearStage)
            {
                if (!GameStatus.isSkipping)
                {
                    // TakePhoto, run by Success, sets isSharePhotoShowing. Tweens are resumed so
                    // the share panel animates, while rotation and the timer stay off.
                    if (GameStatus.isSharePhotoShowing)
                    {
                        ResumeAll();
                        GameStatus.canRotate = false;
                        GameStatus.canTiming = false;
                        GameScene.view.stageNumScrollPanel.SetActive(false);
                        yield return StartCoroutine("AskForShare");
                        GameScene.view.stageNumScrollPanel.SetActive(true);
                    }
                    else if (nowStageOrder > 15)
                    {
						TechMgr.NativeHelper.ShowViralSurvey();
                    }

                    if (GameStatus.enableStore && !GameScene.instance.StoreCanvas.gameObject.activeSelf)
                    {
                        GameScene.view.ActiveStoreUI(true);
                        GameScene.storeView.InitStore();
                        yield return WaitFor.EndOfFrame;
                        
                    }

                    // After the advance, nowStageOrder equals the 1-based number of the stage just
                    // cleared, so a match means a boss was beaten. bossRewardUnlockList makes the
                    // reward unlock once per boss.
                    for (int i = 0; i < OGTuner.globalParam.bossStageList.Count; i++)
                    {
                        if (OGTuner.globalParam.bossStageList[i] == nowStageOrder)
                        {
                            if (!TechMgr.Datastore.GameDb.bossRewardUnlockList[i])
                            {
                                TechMgr.Datastore.GameDb.bossRewardUnlockList[i] = true;

                                // Marks the boss's knife frame as sold in the store view and in
                                // the save, then shows the reward panel.
                                var knifeOrder = GameScene.storeModel.BossKnifeOrder(i);
                                GameStatus.nowBossRewardKnifeFrameOrder = knifeOrder;
                                // 解锁礼物
                                GameScene.storeModel.SetSoldFrame(
                                    GameScene.storeView.knifeFrameList[knifeOrder]
                                    );
                                GameScene.storeView.knifeFrameList[knifeOrder]
                                    .isSold = true;
                                TechMgr.Datastore.GameDb.isSoldKnifeFrame[knifeOrder] = true;
                                GameScene.storeView.knifeFrameList[knifeOrder]
                                    .itemObj.name = GameScene.storeView.knifeFrameList[knifeOrder].sku;

                                yield return StartCoroutine("ShowBossRewardPanel");
                            }
                            break;
                        }
                    }
                }

                if (nowStageOrder == OGTuner.globalParam.showGiftStageOrder)
                {
                    GameScene.view.giftGroup.self.SetActive(true);
                }
            }
            else
            {
                view.stageTextObj.SetActive(true);
            }

            if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2)
            {
                // Reaching highest stage 25, 50, 75 or 100 marks missions as unplayed again, so
                // the New tag comes back.
                if (TechMgr.Datastore.GameDb.highestStageOrderStay == 25
                    || TechMgr.Datastore.GameDb.highestStageOrderStay == 50
                    || TechMgr.Datastore.GameDb.highestStageOrderStay == 75
                    || TechMgr.Datastore.GameDb.highestStageOrderStay == 100)
                {
                    TechMgr.Datastore.GameDb.isMissionPlayed = false;
                }

                if (!TechMgr.Datastore.GameDb.isMissionPlayed)
                {
                    StartMissionNewTagAnimation(true);
                }
            }

            if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2)
            {
                GameScene.view.menuGroup.self.SetActive(true);
            }

            #region 刀与数字的设定
            // Main stages take the knife count from the stage's parameters and show the number
            // over "of 1000".
            GameStatus.nowKnifeLeft = nowParam.knifeLeft;
            view.stageNumberText.fontSize = 140;
            view.stageNumberText.text = (nowStageOrder + 1).ToString();
            view.stageText.text = "of 1000";
            view.stageText.color = GameScene.view.UITextColor;
            #endregion
        }
        else
        {
            // Attempts go up only on the first sub-stage, so each mission run counts once. The
            // label then shows for 2 s and fades over 1 s.
            if (GameStatus.missionStageOrder == 0)
            { TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].attempts++; }
            GameStatus.nowKnifeLeft = OGTuner.globalParam.missionParamList[GameStatus.nowMission].totalLeftKnife;
            #region 刀与数字的设定
            view.stageNumberText.fontSize = 100;
            view.stageNumberText.text = "Mission " + GameStatus.nowMission;
            if (TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].attempts > 0)
            {
                if (GameStatus.missionStageOrder == 0)
                {
                    view.stageTextObj.SetActive(true);
                    view.stageText.text = attemptStr(GameStatus.nowMission);
                    view.stageText.color = GameScene.view.UITextColor;
                    LeanTween.delayedCall(view.stageTextObj, 2f, delegate ()
                    {
                        LeanTween.textAlpha(view.stageTextObj.GetComponent<RectTransform>(), 0f, 1f);
                    });
                }
                else
                { view.stageTextObj.SetActive(false); }
            }
            else
            { view.stageText.text = string.Empty; }
            #endregion
        }



        view.playerKnife.SetActive(true);
        targetGroup.self.SetActive(true);
        view.playerKnifeStaticShadow.SetActive(true);
        view.leftCount.SetActive(true);

        // 刀移动的时间
        GameStatus.nowShotTime = OGTuner.globalParam.shotTimeLength != 0.0f
            ? OGTuner.globalParam.shotTimeLength
            : 0.2f;

        targetGroup.self.transform.SetSiblingIndex(6);

        #region 演出前环境准备
        newCoin = new List<Coin>(); // 飞刀产生的金币
        // With the coin entry animation on, the knife and counter stay hidden until CoinScale
        // brings them back (or the check after the stage build does when no coins spawn).
        if (GameStatus.canShowCoinEnterAnimation)
        {
            view.leftCountText.gameObject.SetActive(false);
            view.playerKnife.transform.parent.gameObject.SetActive(false);
        }
        if (GameStatus.nowMission == 0)
        {
            // 有关卡参数配差是多出一把刀或少一把刀都会出错的
            if (nowParam.space != 0)
            {
                // 将飞刀设定为0
                nowParam.staticKnifeCount = 0;
                if (nowParam.knifeLeft > nowParam.space)
                { nowParam.knifeLeft = nowParam.space; }
            }
            // Keeps target size within 0.5 to 2 and reverse time at 0 or more. These writes change
            // the shared tuner entry.
            if (nowParam.targetSize > 2f)
            { nowParam.targetSize = 2f; }
            else if (nowParam.targetSize < 0.5f)
            { nowParam.targetSize = 0.5f; }
            
            if (nowParam.reverseTime < 0f)
            { nowParam.reverseTime = 0f; }

        }
        #endregion

        #region 刀子生成物清除
        // Destroy is deferred, so indexing by position while destroying still visits every child.
        for (int j = 0; j < targetGroup.rotateTransform.childCount; j++)
        {
            GameObject child = targetGroup.rotateTransform.GetChild(j).gameObject;
            Destroy(child);
        }
        for (int k = 0; k < view.effectTmp.transform.childCount; k++)
        {
            GameObject child = view.effectTmp.transform.GetChild(k).gameObject;
            Destroy(child);
        }
        for (int k = 0; k < view.targetGroup.shadowImgGroup.transform.childCount; k++)
        {
            GameObject child = view.targetGroup.shadowImgGroup.transform.GetChild(k).gameObject;
            // Unity names instantiated copies with "(Clone)", so only knife shadows made by
            // SetKnifeShadow are removed and the other shadow children stay.
            if (child.name == "Knife Shadow(Clone)")
            { Destroy(child); }
        }
        if (GameStatus.nowMission == 0)
        {
            foreach (Transform obj in GameScene.view.leftKnifeTempGroup.transform)
            {
                Destroy(obj.gameObject);
            }
        }
        #endregion

        #region 飞刀与影子飞刀初始化

        // Resets the knife, coin and shadow bookkeeping before new objects are placed.
        newKnife.Clear();
        newKnifeCounter = 0;
        _newCoinCounter = 0;
        newShadow = new List<GameObject>();
        #endregion

        #region 関卡物体生成
        if (GameStatus.nowMission == 0)
        {
            // If a mission left the main target inactive, reactivates it and copies every target
            // reference back from the cached GameView._targetGroup.
            if (!GameView._targetGroup.target.activeSelf)
            {
                GameView._targetGroup.target.SetActive(true);
                GameScene.view.targetGroup.self = GameView._targetGroup.self;
                GameScene.view.targetGroup.shadowImgGroup = GameView._targetGroup.shadowImgGroup;
                GameScene.view.targetGroup.target = GameView._targetGroup.target;
                GameScene.view.targetGroup.rotate = GameView._targetGroup.rotate;
                GameScene.view.targetGroup.imgGroup = GameView._targetGroup.imgGroup;
                GameScene.view.targetGroup.rotateTransform = GameView._targetGroup.rotateTransform;
                GameScene.view.targetGroup.imgGroupTransform = GameView._targetGroup.imgGroupTransform;
            }
            // The player knife sits 500 + 100 × targetSize below the centre and its shadow 10
            // further down. A size of 1.2 gives −620 and −630.
            view.playerKnife.transform.localPosition = new Vector2(view.playerKnife.transform.localPosition.x, -500f - nowParam.targetSize * 100f);
            view.playerKnifeStaticShadow.transform.localPosition = new Vector3(view.playerKnifeStaticShadow.transform.localPosition.x, -510f - nowParam.targetSize * 100f, 1f);

            targetGroup.target.transform.localScale = new Vector2(nowParam.targetSize, nowParam.targetSize);
            targetGroup.shadowImgGroup.transform.localScale = new Vector2(nowParam.targetSize, nowParam.targetSize);

            // With space set, fills maxPlayer − space slots. Otherwise it places staticKnifeCount
            // knives.
            if (nowParam.space > 0)
            { SetStageStaticObj(maxPlayer - nowParam.space); }
            else
            { SetStageStaticObj(nowParam.staticKnifeCount); }
        }
        else
        {
            view.playerKnife.transform.localPosition = new Vector2(view.playerKnife.transform.localPosition.x, -500f - nowParam.targetSize * 100f);
            view.playerKnifeStaticShadow.transform.localPosition = new Vector3(view.playerKnifeStaticShadow.transform.localPosition.x, -510f - nowParam.targetSize * 100f, 1f);

            targetGroup.target.transform.localScale = new Vector2(nowParam.targetSize, nowParam.targetSize);
            targetGroup.shadowImgGroup.transform.localScale = new Vector2(nowParam.targetSize, nowParam.targetSize);

            if (nowParam.space > 0)
            { SetMissionObj(maxPlayer - nowParam.space); }
            else
            { SetMissionObj(nowParam.staticKnifeCount); }

            if (GameStatus.missionStageOrder == 0)
            {
                GameStatus.missionTotalKnifePoked = 0;
                // A mission whose total knife count is 0 gets the sum of its sub-stages'
                // knifeLeft, written into the tuner so later runs reuse it.
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].totalLeftKnife == 0)
                {
                    foreach (StageParameters stageParam in OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList)
                    {
                        OGTuner.globalParam.missionParamList[GameStatus.nowMission].totalLeftKnife += stageParam.knifeLeft;
                    }
                }
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].totalLeftKnife > 0)
                {
                    GameStatus.totalLeftKnife = OGTuner.globalParam.missionParamList[GameStatus.nowMission].totalLeftKnife;
                }
                foreach (Transform obj in GameScene.view.leftKnifeTempGroup.transform)
                {
                    Destroy(obj.gameObject);
                }
                leftKnifeObjList.Clear();
                // One spare clone per knife across the mission. Only the first is visible, and all
                // are moved onto the player knife below.
                for (int j = 0; j < GameStatus.totalLeftKnife; j++)
                {
                    // 生成备用的剩余飞刀，只显示第一把
                    GameObject leftKnife = Instantiate(GameScene.view.playerKnife, GameScene.view.leftKnifeTempGroup);
                    leftKnifeObjList.Add(leftKnife);
                    if (j != 0)
                    {
                        leftKnife.SetActive(false);
                    }
                }
            }

            foreach (GameObject go in leftKnifeObjList)
            {
                go.transform.position = GameScene.view.playerKnife.transform.position;
            }
            // In this branch nowMission is nonzero, so the player group is switched on.
            GameScene.view.playerGroup.SetActive(GameStatus.nowMission != 0);
            if (GameStatus.nowMission == 4 || GameStatus.nowMission == 5 || GameStatus.nowMission == 6)
            {
                GameScene.view.darkModeMask.SetActive(true);
            }
        }
        // Under the dark mask, labels and knife icons turn white. Otherwise they take the wall's
        // UI colour, with children named "Text" getting text colour and the rest image colour.
        if (GameScene.view.darkModeMask.activeSelf)
        {
            GameScene.view.stageText.color = Color.white;
            GameScene.view.stageNumberText.color = Color.white;
            GameScene.view.warningText.color = Color.white;
            foreach (Transform obj in GameScene.view.totalLeftKnifeImageGroup.transform)
            {
                if (obj.name == "Text")
                {
                    obj.GetComponent<Text>().color = Color.white;
                }
                else
                {
                    obj.GetComponent<Image>().color = Color.white;
                }
            }
        }
        else
        {
            GameScene.view.stageText.color = GameScene.view.UITextColor;
            GameScene.view.stageNumberText.color = GameScene.view.UITextColor;
            GameScene.view.warningText.color = GameScene.view.UITextColor;
            foreach (Transform obj in GameScene.view.totalLeftKnifeImageGroup.transform)
            {
                if (obj.name == "Text")
                {
                    obj.GetComponent<Text>().color = GameScene.view.UITextColor;
                }
                else
                {
                    obj.GetComponent<Image>().color = GameScene.view.UITextColor;
                }
            }
        }
        // When no coins spawned, CoinScale will not run, so the counter and knife are re-enabled
        // here.
        if (newCoin.Count <= 0)
        {
            view.leftCountText.gameObject.SetActive(true);
            view.playerKnife.transform.parent.gameObject.SetActive(true);
        }

        #endregion

        #region 是否BOSS关顯示画面
        // nowBossStage becomes the 1-based number of the new stage if it is a boss, otherwise −1.
        nowBossStage = -1;
        foreach (int i in OGTuner.globalParam.bossStageList)
        {
            if (i == nowStageOrder + 1)
            {
                nowBossStage = i;
                break;
            }
        }

        if (nowBossStage > 0)
        {
            // Entering a boss stage without a clear shows the full-size boss background at once.
            // After a clear, ScrollStageNum plays the animated version.
            if (!isClearStage)
            {
                GameScene.view.bossBg.transform.localScale = new Vector3(20f, 20f, 1f);
                GameStatus.isBossStage = true;
                GameScene.view.bossBg.SetActive(true);
                GameScene.view.bossBg.transform.SetAsLastSibling();
                view.UITextColor = Color.white;
            }
        }
        else
        {
            view.UITextColor = view.UITextColor;
        }

        #endregion

        if (GameStatus.nowMission == 0)
        {
            //非过关进入时，等待菜单关闭
            if (!isClearStage)
            {
                // A non-clear entry waits, with input unlocked, until the menu is closed. A clear
                // instead saves to disk and may post analytics.
                Scenes.ScreenLock(false);
                yield return new WaitUntil(()
                    => !GameStatus.isMenuShowing);
                Scenes.ScreenLock(true);
            }
            else
            {
                //存取游戏数据库存档
                TechMgr.Datastore.SaveGameDbToDisk(0f);
                yield return WaitFor.EndOfFrame;
                if (GameStatus.canPostDataWhenGaming)
                {
                    TechMgr.Analytics.PostDataToServer();
                    
                }
                yield return WaitFor.EndOfFrame;
            }
        }

        // Rotates the target and its shadow to a random multiple of 60°: Random.Range(0, 6)
        // returns 0 to 5, so 0° to 300°.
        if (!GameStatus.canShowCoinEnterAnimation)
        {
            // 将关卡物体的角度设定为60度倍数中的一个
            targetGroup.target.transform.rotation = Quaternion.Euler(
                                                    0f, 0f,
                                                    Random.Range(0, 6) * 60);
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.target.transform.rotation;
        }

        // The physical-button handler is enabled only for the first two stage indices.
        if (nowStageOrder <= 1)
        {
            // 启动物理按键
            TechMgr.Backdoor.EnableKnob();
        }
        else
        {
            TechMgr.Backdoor.DisableKnob();
        }

        if (isClearStage)
        {
            // 使用皮肤的关卡数 +=1
            TechMgr.Datastore.GameDb.fruitFrameDataList[TechMgr.Datastore.GameDb.selectedFruitFrame].itemUsageNumOfStages += 1;
            TechMgr.Datastore.GameDb.knifeFrameDataList[TechMgr.Datastore.GameDb.selectedKnifeFrame].itemUsageNumOfStages += 1;
            TechMgr.Datastore.GameDb.wallFrameDataList[TechMgr.Datastore.GameDb.selectedWallFrame].itemUsageNumOfStages += 1;
        }

        GameStatus.canShot = true;

        // A pending fruit change takes the place of the clear slide-in.
        if (isFruitChange)
        {
            GameStatus.canRotate = false;
            GameStatus.canTiming = false;
            yield return StartCoroutine("SwitchFruit");
        }
        else if (isClearStage)
        {

            //动画演出关卡在画面左侧滑入前的动作
            if (GameStatus.nowMission == 0)
            {
                // 滚动关卡数字
                targetGroup.self.transform.localPosition = new Vector2(targetGroup.self.transform.localPosition.x + Screen.width / (Screen.height / 2272f) * 2, targetGroup.self.transform.localPosition.y);
                LeanTween.moveLocalX(targetGroup.self, 0, 0.3f).setEase(LeanTweenType.easeOutCubic);
                yield return StartCoroutine("ScrollStageNum");
            }
            else if (GameStatus.missionStageOrder == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count)
            {
                targetGroup.self.transform.localPosition = new Vector2
                                            (targetGroup.self.transform.localPosition.x + (Screen.width / (Screen.height / 2272f)) * 2, targetGroup.self.transform.localPosition.y);
                LeanTween.moveLocalX(targetGroup.self, 0, 0.3f).setEase(LeanTweenType.easeOutCubic);
                yield return new WaitForSeconds(0.3f);
            }

        }

        // Banner ads load from stage index 3 when ads are enabled and no banner is already up.
        if (TechMgr.Datastore.GameDb.enableAds
            && !GameStatus.isBannerShowing
            && TechMgr.Datastore.GameDb.highestStageOrderStay >= 3)
        { TechMgr.Ad.LoadBanner(); }

        GameScene.main.Init();

        // On main stages everything stays paused through the intros below, and the resume comes
        // near the end.
        if (GameStatus.nowMission == 0)
        {
            // 如果不是从主页进入游戏，则暂停游戏
            if (!GameStatus.isPause)
            {
                PauseAll();
            }

            //关卡开始抬头演出开始前的相关处理
            if (isClearStage && nowStageOrder > 1)
            {
                GameStatus.noticeTag = NoticeTag.Select;
                ShowMenuNotice();
            }
            if (!isClearStage)
            {
                // This local shadows the failCount property. Every 10th fail on the stage (10, 20,
                // …) shows an attempt banner for 6 s.
                int failCount = TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].failCount;
                if (failCount > 0 && failCount % 10 == 0)
                {
                    view.attemptGroup.SetActive(true);
                    view.attemptCountNumber.GetComponent<Text>().text = failCount + "th attempt";
                    LeanTween.alpha(view.attemptCountPanelRT, 0.5f, 1f);
                    LeanTween.textAlpha(view.attemptCountNumber.GetComponent<RectTransform>(), 0.5f, 1f);
                    LeanTween.delayedCall(6f, delegate ()
                    {
                        LeanTween.alpha(view.attemptCountPanelRT, 0f, 1f);
                        LeanTween.textAlpha(view.attemptCountNumber.GetComponent<RectTransform>(), 0f, 1f)
                        .setOnComplete(
                            delegate ()
                            {
                                view.attemptGroup.SetActive(false);
                            }
                            );
                    });
                }
            }

            //刀上金币升起效果
            if (GameStatus.canShowCoinEnterAnimation && newCoin.Count > 0)
            {
                TechMgr.Datastore.GameDb.coinShowCount++;
                PauseAll(); //静止演出
                yield return StartCoroutine("CoinScale", newCoin[0]._transform.localScale.x);
            }

            //关卡剧情演出
            if (isClearStage)
            {
                PauseAll();
                // Intros are keyed on the index of the new stage. For example, clearing index 3
                // gives nowStageOrder 4, which shows the speed-switch intro.
                switch (nowStageOrder)
                {
                    case 4:
                        yield return StartCoroutine("ShowIntro", IntroType.SpdSwitchTime);
                        break;
                    case 7:
                        yield return StartCoroutine("ShowIntro", IntroType.ReverseTime);
                        break;
                    case -1:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotLight1);
                        break;
                    case 10:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotSpdSwitch2);
                        break;
                    case 22:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotReverse2);
                        break;
                    case 27:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotSpdSwitch1);
                        break;
                    case 52:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotReverse1);
                        break;
                    case 61:
                        yield return StartCoroutine("ShowIntro", IntroType.Timer);
                        break;
                    case 72:
                        yield return StartCoroutine("ShowIntro", IntroType.ExtraKnife);
                        break;
                    case 78:
                        yield return StartCoroutine("ShowIntro", IntroType.Hiding);
                        break;
                    case 87:
                        yield return StartCoroutine("ShowIntro", IntroType.ShotLight2);
                        break;
                }
                // A tip comes every 10th index from 10 while a tip string exists for it. Index 30
                // uses tip 2, since ShowTip reads nowStageOrder / 10 − 1.
                if (nowStageOrder >= 10 && nowStageOrder % 10 == 0 && nowStageOrder / 10 <= OGTuner.globalParam.tipStrList.Count)
                {
                    yield return StartCoroutine("ShowTip");
                }
            }

            #region 显示「Hard」「Insane」提示
            // The warning lists hold 1-based numbers and are checked only below index 200. The
            // hard list runs after the hell list, so a stage in both ends up as Hard.
            int hardLevel = 0;
            if (nowStageOrder < 200)
            {
                foreach (int stageOrderNum in OGTuner.globalParam.stageWarningHellList)
                {
                    if (nowStageOrder == (stageOrderNum - 1))
                    {
                        hardLevel = 2;
                        break;
                    }
                }
                foreach (int stageOrderNum in OGTuner.globalParam.stageWarningHardList)
                {
                    if (nowStageOrder == (stageOrderNum - 1))
                    {
                        hardLevel = 1;
                        break;
                    }
                }
            }
            // The warning takes the stage label's place for 5 s: the label goes transparent, the
            // warning fades out over 0.5 s, and 0.75 s later the label fades back in.
            if (hardLevel > 0)
            {
                LeanTween.cancel(view.warningTextObj);
                LeanTween.cancel(view.stageTextObj);
                switch (hardLevel)
                {
                    case 1:
                        view.warningText.text = "Difficulty: Hard";
                        break;
                    case 2:
                        view.warningText.text = "Difficulty: Insane";
                        break;
                }
                view.warningTextObj.SetActive(true);
                Color stageTextColor = view.stageText.color;
                view.warningText.color = view.UITextColor;
                view.stageText.color = new Color(stageTextColor.r, stageTextColor.g,
                                                        stageTextColor.b, 0f);
                LeanTween.delayedCall(view.warningTextObj, 5f, delegate ()
                {
                    LeanTween.textAlpha(view.warningTextObj.GetComponent<RectTransform>(),
                                        0f, 0.5f).setEase(LeanTweenType.easeInSine);
                    LeanTween.delayedCall(view.stageTextObj, 0.75f, delegate ()
                    {
                        view.warningTextObj.SetActive(false);
                        LeanTween.textAlpha(view.stageTextObj.GetComponent<RectTransform>(),
                                        1f, 0.5f).setEase(LeanTweenType.easeOutSine);
                    });
                });

            }
            #endregion
        }
        else
        {
            // Lets the mission's own object finish its setup after the stage is built.
            if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
            {
                OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().InitAfterLoaded();
            }
        }


        // Play resumes except on a main stage while the home screen is up.
        if (GameStatus.nowMission != 0
            || (GameStatus.nowMission == 0 && (!GameStatus.isHomeShowing)))
        {
            ResumeAll();
        }

        yield return WaitFor.EndOfFrame;
        Scenes.ScreenLock(false);

        // The store tutorial plays when exactly one locked item is affordable, no intro played
        // during this setup and the save still allows it.
        if (noticeCount == 1 && !GameStatus.isSomeIntroShowing && TechMgr.Datastore.GameDb.canShowStoreTutorial)
        {
            PauseAll();
            GameStatus.canSkipStoreTutorial = false;
            yield return StartCoroutine("ShowStoreTutorial");
            ResumeAll();
        }
        if (nowParam.timer != 0)
        { GameStatus.canTiming = true; }

        if (GameStatus.nowMission == 0)
        {
            // On the frontier stage, 10, 25 and 50 fails each suggest skipping the level.
            if (GameScene.view.leftCountText.fontSize != 135)
            { GameScene.view.leftCountText.fontSize = 135; }
            // 失败次数达到一定数量时提示跳关
            if (TechMgr.Datastore.GameDb.highestStageOrderStay <= nowStageOrder)
            {
                switch (TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].failCount)
                {
                    case 10:
                    case 25:
                    case 50:
                        GameStatus.noticeTag = NoticeTag.Skip;
                        ShowMenuNotice();
                        break;
                }
            }
            if (TechMgr.Datastore.GameDb.canGetGift)
            {
                GameScene.view.giftGroup.tapZone.SetActive(true);
            }
        }
        else
        {
            LeanTween.cancel(GameScene.view.nextFruitBtn);
            if (GameScene.view.leftCountText.fontSize != 80)
            { GameScene.view.leftCountText.fontSize = 80; }
            // Missions show sub-stage progress such as "2 of 5". Remaining knives are shown as up
            // to 10 icons, plus a number when there are more than 10, so 14 shows all 10 icons and
            // "14".
            GameScene.view.leftCountText.text = (GameStatus.missionStageOrder + 1).ToString()
                                                + " of " +
                                                OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count.ToString();
            GameScene.view.totalLeftKnifeImageGroup.SetActive(true);

            if (GameStatus.totalLeftKnife > 10)
            {
                GameScene.view.totalLeftKnifeText.gameObject.SetActive(true);
                GameScene.view.totalLeftKnifeText.text = GameStatus.totalLeftKnife.ToString();
            }
            else
            {
                GameScene.view.totalLeftKnifeText.gameObject.SetActive(false);
            }

            foreach (GameObject obj in GameScene.view.totalLeftKnifeImageList)
            {
                obj.SetActive(false);
            }
            for (int i = 0; i < GameStatus.totalLeftKnife && i < 10; i++)
            {
                GameScene.view.totalLeftKnifeImageList[i].SetActive(true);
            }

            // The next-fruit button is hidden on the last sub-stage. Earlier sub-stages that give
            // no thrown knives show it through ShowNextFruitBtn.
            if (GameStatus.missionStageOrder == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count - 1
                && GameScene.view.nextFruitBtn.activeSelf)
            {
                GameScene.view.nextFruitBtn.SetActive(false);
            }
            if (GameStatus.missionStageOrder < OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count - 1
                && nowParam.knifeLeft == 0)
            {
                GameScene.main.StartCoroutine("ShowNextFruitBtn");
            }
        }


        // Clears the skip and intro flags last, so the checks above still saw them.
        GameStatus.isSkipping = false;
        GameStatus.isSomeIntroShowing = false;
    }

    #region 教程
    IEnumerator ShowStoreTutorial()
    {
        // Highlights the store button with a pulsing light and waits until outside code sets
        // canSkipStoreTutorial while canShowStoreTutorial is still true.
        GameScene.view.storeBtnLight.SetActive(true);
        GameScene.view.storeBtnTutorialMask.SetActive(true);
        LeanTween.alpha(GameScene.view.storeBtnLight.GetComponent<RectTransform>(), 0f, 0.2f).setLoopPingPong(-1);
        GameScene.storeView.btnNotice.SetActive(true);
        yield return new WaitUntil(()
            => GameStatus.canSkipStoreTutorial
            && TechMgr.Datastore.GameDb.canShowStoreTutorial);

        LeanTween.cancel(GameScene.view.storeBtnLight);
        GameScene.view.storeBtnLight.SetActive(false);
        GameScene.view.storeBtnTutorialMask.SetActive(false);

        GameScene.storeView.btnNotice.SetActive(false);
    }

    #endregion

    /// <summary>
    /// 产生木桩飞刀及其金币
    /// <param name="max">木桩飞刀的数量</param>
    /// </summary>
    void SetStageStaticObj(int max)
    {
        // 金币总数和木桩飞刀数量有关
        int coinKnifeQty = nowParam.staticKnifeCount < 7
                                    ? nowParam.staticKnifeCount
                                    : 6;
        coinKnifeQty = coinKnifeQty < nowParam.knifeLeft
                            ? coinKnifeQty
                            : nowParam.knifeLeft;

        int knifeCoinCount = (coinKnifeQty < 3)
                            ? 3
                            : ((coinKnifeQty < 4)
                                ? 2
                                : 1);

        for (int i = 0; i < max; i++)
        {
            // The prefab path adds a two-digit knife type and the colour number, so type 3 with
            // colour 1 loads "Knife Static 031".
            newKnife.Add(Instantiate(
                Resources.Load(
                    "Prefabs/Knife Static/Knife Static "
                    + GameStatus.nowKnifeType.ToString("00")
                    + GameStatus.nowKnifeColor.ToString()
                    ) as GameObject,
                targetGroup.self.transform));

            // 调整飞刀角度
            if (nowParam.space > 0)
            {
                targetGroup.target.transform.rotation =
                    Quaternion.Euler(0f, 0f, i * 360 / maxPlayer);
            }
            else if (nowParam.staticKnifeCount > 0)
            {
                // 如果角度有陣列控制， 则使用这个角度
                if (nowParam.angleList.Count < 2)
                    targetGroup.target.transform.rotation =
                        Quaternion.Euler(0f,
                                         0f,
                                         i * 360 / (nowParam.staticKnifeCount));
                else
                    targetGroup.target.transform.rotation =
                        Quaternion.Euler(
                            0f, 0f, targetGroup.target.transform.eulerAngles.z + nowParam.angleList[i]);
            }

            for (int j = 0; j < knifeCoinCount; j++)
            {
                // Coins stop once the stage's remaining coinLeft have been placed, so collected
                // coins do not come back on replay.
                if (_newCoinCounter < stageDataList[nowStageOrder].coinLeft)
                {
                    _newCoinCounter++;
                    newCoin.Add(new Coin());
                    newCoin[newCoin.Count - 1].obj = Instantiate(
                                        Resources.Load("Prefabs/Coin") as GameObject,
                                            targetGroup.self.transform);
                    newCoin[newCoin.Count - 1]._transform = newCoin[newCoin.Count - 1].obj.transform;

                    if (nowStageOrder < OGTuner.globalParam.coinHardStartStage)
                    {
                        // Easy coins stack downward 30 units apart and hard coins upward, and hard
                        // coins get a larger 2.1 collider. With size 1 and the knife at y 0, the
                        // second coin (j = 1) lands at y −40 on easy and −110 on hard.
                        newCoin[newCoin.Count - 1]._transform.localPosition =
                            new Vector3(
                                newKnife[newKnifeCounter].transform.localPosition.x + _coinEasyPos.x,
                                newKnife[newKnifeCounter].transform.localPosition.y - (_coinEasyPos.y + (nowParam.targetSize * 180f) + j * 30),
                                0f);
                    }
                    else
                    {
                        newCoin[newCoin.Count - 1]._transform.localPosition =
                            new Vector3(
                                newKnife[newKnifeCounter].transform.localPosition.x + _coinHardPos.x,
                                newKnife[newKnifeCounter].transform.localPosition.y - (_coinHardPos.y + (nowParam.targetSize * 180f)) + j * 30,
                                0f);
                        newCoin[newCoin.Count - 1].obj.GetComponent<BoxCollider2D>().size = new Vector2(2.1f, 2.1f);
                    }

                    newCoin[newCoin.Count - 1]._transform.SetParent(
                                                 targetGroup.rotateTransform);
                    // Hidden until CoinScale flies them in.
                    if (GameStatus.canShowCoinEnterAnimation)
                    {
                        newCoin[newCoin.Count - 1].obj.SetActive(false);
                    }
                }
                else
                {
                    break;
                }
            }

            // The knife is placed below the centre and then reparented under rotateTransform.
            // SetParent keeps its world pose, so it sits at the angle the target had when it was
            // placed.
            newKnife[newKnifeCounter].transform.localPosition = new Vector2(0f, -178f - (173.0f * nowParam.targetSize));
            newKnife[newKnifeCounter].SetActive(true);
            newKnife[newKnifeCounter].transform.SetParent(targetGroup.rotateTransform);
            newKnife[newKnifeCounter].transform.SetAsFirstSibling();

            // The shadow group copies the rotation before the shadow clone is made, so the clone
            // matches its knife.
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.target.transform.rotation;
            SetKnifeShadow(newKnife[newKnifeCounter]);
            newKnifeCounter++;
        }
    }

    void SetMissionObj(int max)
    {
        // Places static knives like SetStageStaticObj, with the same angle rules, but spawns no
        // coins.
        for (int i = 0; i < max; i++)
        {
            newKnife.Add(Instantiate(
                Resources.Load("Prefabs/Knife Static/Knife Static " + GameStatus.nowKnifeType.ToString("00") + GameStatus.nowKnifeColor.ToString()) as GameObject,
                targetGroup.self.transform));

            // 调整飞刀角度
            if (nowParam.space > 0)
            {
                targetGroup.target.transform.rotation = Quaternion.Euler(
                    0f, 0f,
                    i * 360 / maxPlayer);
            }
            else if (nowParam.staticKnifeCount > 0)
            {
                // 如果角度有陣列控制， 则使用这个角度
                if (nowParam.angleList.Count < 2)
                    targetGroup.target.transform.rotation = Quaternion.Euler(
                    0f, 0f,
                    i * 360 / (nowParam.staticKnifeCount));
                else
                    targetGroup.target.transform.rotation = Quaternion.Euler(
                        0f, 0f, targetGroup.target.transform.eulerAngles.z + nowParam.angleList[i]);
            }

            newKnife[newKnifeCounter].transform.localPosition = new Vector2(0f, -178f - (173.0f * nowParam.targetSize));
            newKnife[newKnifeCounter].SetActive(true);
            newKnife[newKnifeCounter].transform.SetParent(targetGroup.rotateTransform);
            newKnife[newKnifeCounter].transform.SetAsFirstSibling();

            targetGroup.shadowImgGroup.transform.rotation = targetGroup.target.transform.rotation;
            SetKnifeShadow(newKnife[newKnifeCounter]);
            newKnifeCounter++;
        }
    }


    IEnumerator Success(bool playAnimation)
    {
        // Waits 0.1 s so a fail on the same throw can set isFail first, in which case nothing here
        // runs.
        yield return WaitFor.s0_1;
        if (!GameStatus.isFail)
        {
            GameStatus.isSuccess = true;
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Success);
            Scenes.ScreenLock(true);
            // On the default wall, stage indices 5, 10, 15, 20 and 30 get fixed background colours
            // and other stages a random one from 0 to 7.
            if (TechMgr.Datastore.GameDb.nowWallOrder == 0)
            {
                switch (TechMgr.Datastore.GameDb.nowStageOrder)
                {
                    case 5: GameStatus.nowBgColorOrder = 1; break;
                    case 10: GameStatus.nowBgColorOrder = 2; break;
                    case 15: GameStatus.nowBgColorOrder = 3; break;
                    case 20: GameStatus.nowBgColorOrder = 4; break;
                    case 30: GameStatus.nowBgColorOrder = 5; break;
                    default: GameStatus.nowBgColorOrder = Random.Range(0, 8); break;
                }
            }

            // StopGame halts GameScene.main's coroutines only, so this coroutine and the next
            // StageChangeIE keep running.
            StopGame();
            if (TechMgr.Datastore.GameDb.canGetGift)
            {
                GameScene.view.giftGroup.tapZone.SetActive(false);
            }
            view.successBgGroup.obj0.SetActive(true);
            view.successBgGroup.obj1.SetActive(TechMgr.Datastore.GameDb.nowWallOrder == 0 && !GameScene.view.bossBg.activeSelf);
            view.successBgGroup.obj1.GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];

            // 播放闯关演出
            if (playAnimation)
            {
                #region 关卡物体关闭动画
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                {
                    OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().OnGameEnd();
                }

                // The target pulses to 1.2× and back once while the success background expands.
                LeanTween.scale(targetGroup.self, _targetGroupVector2, 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);

                LeanTween.scale(view.successBgGroup.obj0, new Vector3(1.5f, 1.5f, 1f), 0.6f).setEase(LeanTweenType.easeInOutSine);
                yield return WaitFor.s0_05;
                // On the default wall, the new background colour is applied when the colour circle
                // finishes. Other walls wait the same 0.6 s before the same swap.
                if (TechMgr.Datastore.GameDb.nowWallOrder == 0)
                {
                    LeanTween.scale(view.successBgGroup.obj1, Vector3.one, 0.6f).setEase(LeanTweenType.easeInOutSine).setOnComplete(delegate ()
                    {
                        view.stageTextObj.SetActive(false);
                        view.successBgGroup.obj0.transform.localScale = Vector2.zero;
                        view.wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];
                        view.successBgGroup.obj0.SetActive(false);
                        view.successBgGroup.obj1.SetActive(false);
                    });
                }
                else
                {
                    LeanTween.delayedCall(view.successBgGroup.obj1, 0.6f, delegate ()
                    {
                        view.stageTextObj.SetActive(false);
                        view.successBgGroup.obj0.transform.localScale = Vector2.zero;
                        view.wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];
                        view.successBgGroup.obj0.SetActive(false);
                        view.successBgGroup.obj1.SetActive(false);
                    });
                }

                clockGroup.rotateObj.SetActive(false);
                view.leftCount.SetActive(false);
                yield return WaitFor.s0_2;
                view.successEffectGroup.SetActive(true);
                // Ten strips grow from zero height at the first pivot, rise to 370, then switch to
                // the second pivot and shrink while rising to 420. Each step takes 0.1 s.
                for (int i = 0; i < 10; i++)
                {
                    GameView.effectInClone[i]._rectTransform.pivot = _effectInVector2[0];
                    GameView.effectInClone[i]._transform.localPosition = _effectInVector2[1];
                    GameView.effectInClone[i]._transform.localScale = Vector2.right;
                    LeanTween.scaleY(
                        GameView.effectInClone[i].obj, 1f, _effectTime).setEase(LeanTweenType.easeInSine);
                }
                yield return WaitFor.s0_1;
                for (int i = 0; i < 10; i++)
                {
                    LeanTween.moveLocalY(
                        GameView.effectInClone[i].obj, 370f, _effectTime);
                }
                yield return WaitFor.s0_1;
                for (int i = 0; i < 10; i++)
                {
                    GameView.effectInClone[i]._rectTransform.pivot = _effectInVector2[2];
                    GameView.effectInClone[i]._transform.localPosition = new Vector2(
                        0f,
                        GameView.effectInClone[i]._transform.localPosition.y + 50f);
                    LeanTween.scaleY(
                        GameView.effectInClone[i].obj, 0f, _effectTime).setEase(LeanTweenType.easeOutSine);
                    LeanTween.moveLocalY(
                        GameView.effectInClone[i].obj, 420f, _effectTime).setOnComplete(delegate ()
                        {
                            view.successEffectGroup.SetActive(false);
                        });
                }

                yield return WaitFor.s0_3;

                view.successBgGroup.obj0.SetActive(false);
            }
            else
            {
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                { OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().ResetWhenTargetSwitch(); }
            }
            #endregion



            // 場景切换
            if (GameStatus.nowMission == 0)
            {
                // 最后一关演出
                if (TechMgr.Datastore.GameDb.nowStageOrder >= 999)
                {
                    TechMgr.Datastore.SaveGameDbToDisk(0f);
                    TechMgr.Analytics.m_autoDb.highestStageOrderPassed = 999;
                    TechMgr.NativeHelper.ShowAlert("Congrats, Knife Master!", "You finished all 1000 levels! BRAVO!\nWe’re updating soon, stay tuned!", "Okay");
                    yield return WaitFor.EndOfFrame;
                    if (GameStatus.canPostDataWhenGaming)
                        TechMgr.Analytics.PostDataToServer();
                    yield return WaitFor.EndOfFrame;
                }

                // 记录通过关卡的最高失败次数
                if (TechMgr.Datastore.GameDb.highestFail < failCount)
                {
                    TechMgr.Datastore.GameDb.highestFail = failCount;
                }

                // From stage index 7, a stage cleared after more fails than shareFailCount offers
                // a photo share. Afterwards the threshold rises by 3 and ShareTimer blocks further
                // offers for 5 minutes.
                if (nowStageOrder > 6 && failCount > TechMgr.Datastore.GameDb.shareFailCount
                    && GameStatus.canShare)
                {
                    GameScene.view.giftGroup.self.transform.position = new Vector3
                        (GameScene.view.giftGroup.selfPos.x,
                            GameScene.view.giftGroup.selfPos.y - 3f, 0f);
                    LeanTween.cancel(GameScene.view.giftGroup.icon);
                    LeanTween.cancel(GameScene.view.giftGroup.self);
                    GameScene.view.giftGroup.effectGroup.SetActive(false);
                    // TakePhoto leaves isSharePhotoShowing set, and the StageChangeIE started
                    // below then runs AskForShare.
                    yield return StartCoroutine("TakePhoto");

                    TechMgr.Datastore.GameDb.shareFailCount += 3;
                    StartCoroutine("ShareTimer");
                }
                // Starts the next stage as a clear, which advances nowStageOrder.
                StartCoroutine("StageChangeIE", true);
            }
            else if (GameStatus.missionStageOrder + 1 == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count)
            {
                #region firstClear纪录设定

                // First-clear attempts and time are recorded only on the first clear of the
                // mission.
                if (!TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].isClear)
                {
                    TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].firstClearAttempts = TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].attempts;
                    TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].firstClearUsedTime = TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].playTime;
                }

                #endregion
                TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].isClear = true;
                view.missionClearImgList[GameStatus.nowMission - 1].SetActive(true);
                GameScene.view.missionPanel.SetActive(true);

                TechMgr.NativeHelper.ShowAlert("Congrats, Knife Master!", "Mission Complete", "Okay");
                //回复暗关的圆形黑幕
                if (GameScene.view.darkModeMask.activeSelf)
                {
                    GameScene.view.darkModeMask.SetActive(false);
                }

                TechMgr.Datastore.GameDb.missionDataList[GameStatus.nowMission - 1].clearCount++;

                //存取游戏数据库存档
                TechMgr.Datastore.SaveGameDbToDisk(0f);
                yield return WaitFor.EndOfFrame;
                if (GameStatus.canPostDataWhenGaming)
                    TechMgr.Analytics.PostDataToServer();
                if (playAnimation)
                {
                    if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                    { OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().ResetWhenMissionEnd(); }
                }

                // Returns to the main stages and reloads the current one as a non-clear entry.
                GameStatus.nowMission = 0;
                StartCoroutine("StageChangeIE", false);
            }
            else
            {
                if (playAnimation)
                {
                    if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                    { OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().ResetWhenMissionEnd(); }
                }

                // A middle sub-stage advances to the next sub-stage through the clear path.
                StartCoroutine("StageChangeIE", true);
            }
        }
    }


    IEnumerator Fail(Vector3 zoomInLocalPos)
    {
        // Set first so a pending Success, still in its 0.1 s wait, gives up.
        GameStatus.isFail = true;

        Scenes.ScreenLock(true);
        GameStatus.nowKnifeLeft = 0;
        riskyCount = 0;

        StopGame();
        GameScene.view.giftGroup.self.transform.position = new Vector3
            (GameScene.view.giftGroup.selfPos.x,
                GameScene.view.giftGroup.selfPos.y - 3f, 0f);
        LeanTween.cancel(GameScene.view.giftGroup.icon);
        LeanTween.cancel(GameScene.view.giftGroup.self);
        GameScene.view.giftGroup.effectGroup.SetActive(false);
        if (GameStatus.nowMission == 0)
        {
            GameScene.view.ActiveStoreUI(false);
            // Main-stage fails count toward the stage and pick a fail sticker. Random.Range(0, 4)
            // gives 0 to 3, and fruit 0 uses 1 to 3.
            failCount++;
            if (TechMgr.Datastore.GameDb.nowFruitOrder != 0)
            {
                nowStickerNumber = Random.Range(0, 4);
            }
            else
            {
                nowStickerNumber = Random.Range(1, 4);
            }
            if (TechMgr.Datastore.GameDb.canGetGift)
            {
                GameScene.view.giftGroup.tapZone.SetActive(false);
            }
        }
        else
        {
            // Mission fails clear the spare knives, lift the dark mask and end the mission object.
            foreach (Transform obj in GameScene.view.leftKnifeTempGroup.transform)
            {
                Destroy(obj.gameObject);
            }
            // 如果关卡结束，就回复圆形黑幕
            if (GameScene.view.darkModeMask.activeSelf)
            {
                GameScene.view.darkModeMask.SetActive(false);
            }
            for (int i = 0;
                    i < GameScene.view.leftKnifeTempGroup.transform.childCount;
                    i++)
            {
                GameScene.view.leftKnifeTempGroup.transform.GetChild(i).GetComponent<SpriteRenderer>().material = GameScene.view.grayMaterial;
            }

            if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
            {
                OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().OnGameEnd();
            }
        }
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2)
        { GameScene.view.missionBtn.SetActive(false); }

        view.attemptGroup.SetActive(false);
        view.leftCount.SetActive(false);
        view.playerKnife.SetActive(false);
        view.playerKnifeStaticShadow.SetActive(false);

        // A time-up fail skips the sticker and the zoom.
        if (!GameStatus.isTimeUp)
        {
            StartCoroutine("StickerEnter");
        }

        clockGroup.rotateObj.SetActive(false);
        clockGroup.speedObj.SetActive(false);
        clockGroup.speedObj2.SetActive(false);

        // Grays every knife on the target and the player knife, then sets gray level 0 and shows
        // the black background above the boss background when needed.
        for (int j = 0; j < targetGroup.rotateTransform.childCount; j++)
        {
            targetGroup.rotateTransform.GetChild(j).GetComponent<SpriteRenderer>().material = view.grayMaterial;
        }

        view.playerKnifeSpriteRenderer.material = view.grayMaterial;

        view.grayMaterial.SetFloat("_GrayLevel", 0f);
        view.blackBg.SetActive(true);
        if (GameStatus.isBossStage) { view.blackBg.transform.SetAsLastSibling(); }

        if (!GameStatus.isTimeUp)
        {
            #region 关卡物体关闭动画
            // Zooms the target to 2× toward zoomInLocalPos in 0.2 s.
            LeanTween.scale(
                targetGroup.self,
                new Vector2(2f, 2f),
                0.2f).setEase(LeanTweenType.easeInOutSine);
            if (GameStatus.isTopFail)
            {
                LeanTween.moveLocal(
                    targetGroup.self,
                    zoomInLocalPos,
                    0.2f).setEase(LeanTweenType.easeInOutSine);
            }
            else
            {
                LeanTween.moveLocal(
                    targetGroup.self,
                    zoomInLocalPos,
                    0.2f).setEase(LeanTweenType.easeInOutSine);
            }
            #endregion
        }

        ClearTmp();
        yield return WaitFor.s0_2;
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
        view.Shake(targetGroup.self, 0.1f, 0.5f, false);


        if (!GameStatus.isTimeUp)
        {
            view.timerText.gameObject.SetActive(false);

            // The touching knives get the flashing fail material. When both exist, the first is
            // drawn one layer below the second.
            if (touchPlayer[0] != null)
            {
                touchPlayer[0].GetComponent<SpriteRenderer>().material = view.failGrayMaterial;
            }
            if (touchPlayer[1] != null)
            {
                touchPlayer[1].GetComponent<SpriteRenderer>().material = view.failGrayMaterial;
                if (touchPlayer[0] != null)
                {
                    touchPlayer[0].GetComponent<SpriteRenderer>().sortingOrder =
                                touchPlayer[1].GetComponent<SpriteRenderer>().sortingOrder - 1;
                }
            }

            // Flashes red by driving the green and blue channels 0→1→0.25→1→0.25, each step 0.15
            // s.
            LeanTween.value(targetGroup.self, (float value) => {
                view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 0f, 1f, 0.15f);
                        yield return WaitFor.s0_15;
            LeanTween.value(targetGroup.self, (float value) => {
                view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 1f, 0.25f, 0.15f);
            yield return WaitFor.s0_15;
            LeanTween.value(targetGroup.self, (float value) => {
                view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 0.25f, 1f, 0.15f);
            yield return WaitFor.s0_15;
            LeanTween.value(targetGroup.self, (float value) => {
                view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 1f, 0.25f, 0.15f);
        }
        
        // 飞刀停顿0.15+0.15+0.15+0.15=0.6s
        if (GameStatus.nowMission == 0)
        {
            yield return WaitFor.s0_15;
            Scenes.ScreenLock(false);
            #region revive道具失败演出
            // A revive is offered only when time did not run out, there is no extra-knife timer,
            // more than one knife was given and all were poked, the stage index is above 5, and no
            // revive was offered this attempt. Otherwise an interstitial shows if one is loaded
            // and allowed.
            if (!GameStatus.isTimeUp
                && nowParam.extraKnifeTime <= 0f
                && nowParam.knifeLeft > 1
                && GameStatus.nowKnifePoked == nowParam.knifeLeft
                && nowStageOrder > 5
                && GameStatus.canRevive)
            {
                GameStatus.canRevive = false;
                yield return StartCoroutine("ShowRevivePanel");
            }
            else
            #endregion
            {
                if (TechMgr.Ad.HasInterstitial() && GameStatus.canShowInterstitial)
                { TechMgr.Ad.ShowInterstitial(); }
            }
        }
        else
        {
            // Missions wait 1 s, return to the first sub-stage and open a Later/Retry alert. The
            // callback resets the mission object, and Retry (index 1) restarts through the mission
            // panel or, without a mission object, through a non-clear stage entry.
            yield return WaitFor.s1;
            GameStatus.missionStageOrder = 0;
            GameScene.view.missionPanel.SetActive(true);
            yield return null;

            Scenes.ScreenLock(false);
            TechMgr.NativeHelper.ShowAlert("Retry Challenge " + GameStatus.nowMission, OGTuner.globalParam.missionParamList[GameStatus.nowMission].missionName + "\n" + attemptStr(GameStatus.nowMission), "Later", "Retry", delegate (int buttonIndex) {
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                {
                    OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().ResetWhenMissionEnd();
                }

                switch (buttonIndex)
                {
                    case 0:
                        break;
                    case 1:
                        GameScene.view.missionPanel.SetActive(false);
                        if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                        {
                            // 挑战关重来，就重新生成
                            GameScene.view.missionPanel.GetComponent<Mission>().StartMission(GameStatus.nowMission);
                        }
                        else
                        {
                            StartCoroutine("StageChangeIE", false);
                        }
                        break;
                }
            });
        }
    }
    /// <summary>
    /// 换水果，不同物体的转换
    /// </summary>
    /// <param name="newOrder">水果的门号</param>
    public void DirectSetFruit(int newOrder)
    {
        // Only a different fruit is stored and flagged. SwitchFruit plays on the next
        // StageChangeIE.
        if (TechMgr.Datastore.GameDb.nowFruitOrder != newOrder)
        {
            TechMgr.Datastore.GameDb.nowFruitOrder = newOrder;
            isFruitChange = true;
        }
    }

    /// <summary>
    /// 换飞刀，不同刀子的转换
    /// </summary>
    /// <param name="newOrder">刀子门号</param>
    public void DirectSetKnife(int newOrder)
    {

        // Saves newOrder, but the knife shown is picked by GameStatus.nowKnifeType and
        // nowKnifeColor, so those must already match.
        TechMgr.Datastore.GameDb.nowKnifeOrder = newOrder;
        foreach (GameView.KnifeSet knifeSet in knifeSetList)
        {
            foreach (GameObject colorObj in knifeSet.color)
            { colorObj.SetActive(false); }
            knifeSet.group.SetActive(false);
        }

        knifeSetList[GameStatus.nowKnifeType].group.SetActive(true);
        knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor].SetActive(true);

        // Rebinds playerKnife and its shadow, so code run after this moves the newly shown knife,
        // placed at the same offsets StageChangeIE uses.
        view.playerKnife = knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor];
        view.playerKnifeStaticShadow = knifeSetList[GameStatus.nowKnifeType].shadow;

        if (GameStatus.nowMission == 0)
        {
            view.playerKnife.transform.localPosition = new Vector2(view.playerKnife.transform.localPosition.x, -500f - nowParam.targetSize * 100f);
            view.playerKnifeStaticShadow.transform.localPosition = new Vector3(view.playerKnifeStaticShadow.transform.localPosition.x, -510f - nowParam.targetSize * 100f, 1f);
        }
        else
        {
            view.playerKnife.transform.localPosition = new Vector2(view.playerKnife.transform.localPosition.x, -500f - nowParam.targetSize * 100f);
            view.playerKnifeStaticShadow.transform.localPosition = new Vector3(view.playerKnifeStaticShadow.transform.localPosition.x, -510f - nowParam.targetSize * 100f, 1f);
        }
    }

    /// <summary>
    /// 换星星背景，不同星星背景的转换
    /// </summary>
    /// <param name="newOrder">背景门号</param>
    public void DirectSetWall(int newOrder)
    {
        // Shows only the chosen wall. Text colour follows its light flag (wallItemList is offset
        // by one) unless a boss stage has forced white.
        foreach (GameObject wall in view.wallObj)
        { wall.SetActive(false); }
        if (!GameStatus.isBossStage)
        {
            if (OGTuner.globalParam.wallItemList[newOrder + 1].isLight)
            { view.UITextColor = Color.black; }
            else
            { view.UITextColor = Color.white; }
        }
        view.wallObj[newOrder].SetActive(true);
        TechMgr.Datastore.GameDb.nowWallOrder = newOrder;
    }

    #region 辅助类

    /// <summary>
    /// 初始化Sticker
    /// </summary>
    public void InitSticker()
    {
        // Parks the sticker group off screen at x −800, from where StickerEnter slides it to −250.
        // Each sticker's parts go back to their start pose.
        view.stickerGroup.transform.localPosition = new Vector3(-800f, view.stickerGroup.transform.localPosition.y, 0f);
        view.stickerArray[1].Item[1].SetActive(false);
        view.stickerArray[1].Item[2].SetActive(false);
        view.stickerArray[1].Item[3].SetActive(false);
        foreach (GameView.Sticker obj in view.stickerArray)
        { obj.objGroup.SetActive(false); }
        // StickerEnter ties its delayed loops to stickerGroup, so this cancel stops them all.
        LeanTween.cancel(view.stickerGroup);
        switch (nowStickerNumber)
        {
            case 1:
                // Sticker 1 starts turned 90° so the rotation to −30° in StickerEnter swings it
                // in.
                view.stickerArray[1].objGroup.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                break;
            case 0:
                view.stickerArray[0].Item[1].SetActive(false);
                view.stickerArray[0].Item[2].SetActive(false);
                view.stickerArray[0].Item[3].SetActive(false);
                LeanTween.cancel(view.stickerArray[0].Item[0]);
                view.stickerArray[0].Item[0].transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
                view.stickerArray[0].Item[1].transform.localPosition = Vector3.zero;
                view.stickerArray[0].Item[2].transform.localPosition = Vector3.zero;
                view.stickerArray[0].Item[3].transform.localPosition = Vector3.zero;
                break;
            case 2:
                view.stickerArray[2].Item[0].SetActive(true);
                view.stickerArray[2].Item[1].SetActive(false);
                view.stickerArray[2].Item[2].SetActive(true);
                view.stickerArray[2].Item[3].SetActive(false);
                view.stickerArray[2].Item[4].SetActive(false);
                view.stickerArray[2].Item[1].transform.localScale = Vector3.one;
                LeanTween.cancel(view.stickerArray[2].Item[4]);
                view.stickerArray[2].Item[4].transform.localScale = Vector3.one;
                break;
            case 3:
                view.stickerArray[3].Item[0].SetActive(true);
                view.stickerArray[3].Item[1].SetActive(false);
                view.stickerArray[3].Item[2].SetActive(false);
                view.stickerArray[3].Item[3].SetActive(false);
                LeanTween.cancel(view.stickerArray[3].Item[3]);
                view.stickerArray[3].Item[3].transform.localScale = Vector3.one;
                break;
        }
    }
    #endregion

    /// <summary>
    /// 挑战关按钮的New标签动画
    /// </summary>
    /// <param name="show"></param>
    public void StartMissionNewTagAnimation(bool show)
    {
        if (show)
        {
            GameScene.view.missionBtnNewTag.SetActive(true);
            // Reads the resting Y on the first call and snaps back to it on later calls, so a bob
            // that was stopped mid-way does not shift the baseline.
            if(_missionBtnNewTagLPY == 0)
            {
                _missionBtnNewTagLPY = GameScene.view.missionBtnNewTag.transform.localPosition.y;
            }
            else
            {
                GameScene.view.missionBtnNewTag.transform.localPosition = new Vector3(
                    GameScene.view.missionBtnNewTag.transform.localPosition.x,
                    _missionBtnNewTagLPY,
                    GameScene.view.missionBtnNewTag.transform.localPosition.z);
            }
            // Bobs 10 units up and back every 0.25 s until hidden, when its tweens are cancelled.
            LeanTween.moveLocalY(
                GameScene.view.missionBtnNewTag,
                _missionBtnNewTagLPY + 10f,
                0.25f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(-1);
        }
        else
        {
            LeanTween.cancel(GameScene.view.missionBtnNewTag);
            GameScene.view.missionBtnNewTag.SetActive(false);
        }
    }

    #region 关卡功能介绍

    /// <summary>
    /// 关卡功能介绍动画
    /// </summary>
    /// <param name="introType">演出「介绍」文字旁的大文字</param>
    /// <returns></returns>
    IEnumerator ShowIntro(IntroType introType)
    {
        // isSomeIntroShowing stays true until the end of StageChangeIE, which keeps the store
        // tutorial from starting on the same stage.
        GameStatus.isSomeIntroShowing = true;
        Scenes.ScreenLock(true);
        view.introGroup.self.SetActive(true);
        GameStatus.isIntroShowing = true;

        // Slides in from x 1280 to 0 in 0.3 s. The title is taken from introStrList by the enum
        // value.
        view.introGroup.self.transform.localPosition = new Vector3(1280f, 60f, 0f);

        LeanTween.moveLocalX(view.introGroup.self, 0f, 0.3f).setEase(LeanTweenType.easeOutCubic);

        view.introGroup.tag.transform.localScale = Vector2.zero;
        view.introGroup.titleObj.GetComponent<Text>().text = OGTuner.globalParam.introStrList[(int)introType];
        view.introGroup.okButton.transform.localScale = Vector3.one;

        LeanTween.scale(view.introGroup.okButton, new Vector3(1.1f, 1.1f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);

        yield return new WaitForSeconds(0.3f);

        LeanTween.scale(view.introGroup.tag, new Vector3(1.2f, 1.2f, 1f), 0.3f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate ()
        {
            LeanTween.scale(view.introGroup.tag, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutSine);
        });

        // The screen unlocks 0.8 s in, after the tag pop, and the intro then waits for
        // canSkipIntro from outside.
        yield return new WaitForSeconds(0.5f);
        
        Scenes.ScreenLock(false);

        yield return new WaitUntil(()
            => GameStatus.canSkipIntro);

        // Slides out to −1440 and clears canSkipIntro, so the next intro waits for a fresh tap.
        LeanTween.moveLocalX(view.introGroup.self, -1440f, 0.3f).setEase(LeanTweenType.easeInCubic);
        
        yield return new WaitForSeconds(0.3f);

        LeanTween.cancel(view.introGroup.okButton);

        GameStatus.isIntroShowing = false;
        GameStatus.canSkipIntro = false;
        LeanTween.cancel(view.introGroup.self);
        view.introGroup.self.SetActive(false);
        yield return WaitFor.EndOfFrame;
    }
    #endregion

    #region 切换水果动画

    /// <summary>
    /// 每10关的提示画面
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowTip()
    {
        yield return null;
        view.tipGroupTrans.gameObject.SetActive(true);
        GameScene.storeView.enterBtn.SetActive(false);
        GameScene.view.missionBtn.SetActive(false);
        isSkipTip = false;
        // The tip index is nowStageOrder / 10 − 1, so index 30 gives tip 2. Each showing is logged
        // as a TipSession.
        GameStatus.nowTipOrder = (nowStageOrder / 10) - 1;
        TechMgr.Datastore.GameDb.tipSessionList.Add(new TipSession { tipOrder = GameStatus.nowTipOrder });

        view.stageTextObj.SetActive(false);
        view.leftCount.SetActive(false);

        GameStatus.activeTipTimer = true;

        // The coin button appears only while that tip still has coins left, and wobbles once the
        // panel is in.
        if (TechMgr.Datastore.GameDb.tipCoinLeftList[GameStatus.nowTipOrder] > 0)
        {
            GameView.tipCoinBtnObj = Instantiate(
                                    Resources.Load("Prefabs/Coin Btn")
                                    , view.tipGroupTrans) as GameObject;

            GameView.tipCoinBtnObj.GetComponent<Button>().onClick.AddListener(GameScene.ctrl.OnTipCoinPointerDown);
        }

        view.TipTextStr = OGTuner.globalParam.tipStrList[(nowStageOrder / 10) - 1];

        LeanTween.moveLocalX(view.tipGroupRT.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate ()
        {
            if (TechMgr.Datastore.GameDb.tipCoinLeftList[GameStatus.nowTipOrder] > 0)
            {
                LeanTween.rotateZ(GameView.tipCoinBtnObj, 15f, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
            }
        });

        // After 2 s the tip can be skipped, and "tap to continue" fades in, then pulses between
        // full and half alpha.
        LeanTween.delayedCall(view.tipGroupRT.gameObject, 2f, delegate ()
        {
            GameStatus.canSkipTip = true;
            LeanTween.value(view.tipTapContinueRT.gameObject, (float value) =>
            {
                view.tipTapContinueRT.GetComponent<Text>().color = new Color(1f, 1f, 1f, value);
            }, 0f, 1f, 0.5f).setOnComplete(
                delegate ()
                {
                    LeanTween.value(view.tipTapContinueRT.gameObject, (float value) =>
                    {
                        view.tipTapContinueRT.GetComponent<Text>().color = new Color(1f, 1f, 1f, value);
                    }, 1f, 0.5f, 0.5f).setLoopPingPong(-1);
                });
        });

        yield return new WaitForSeconds(0.5f);
        Scenes.ScreenLock(false);
        // Waits for outside code to set isSkipTip, then clears it again for the next tip.
        yield return new WaitUntil(()
            => isSkipTip);
        isSkipTip = false;
        GameStatus.activeTipTimer = false;

        GameStatus.canSkipTip = false;

        LeanTween.textAlpha(view.tipTapContinueRT, 0f, 0.1f);

        Scenes.ScreenLock(true);


        LeanTween.cancel(view.tipGroupRT.gameObject);
        LeanTween.cancel(view.tipTapContinueRT.gameObject);
        view.tipTapContinueRT.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0f);
        // Slides the panel off to the left by one screen width, then brings the stage label and
        // counter back.
        LeanTween.moveLocalX(view.tipGroupRT.gameObject, -Screen.width / (Screen.height / 2272f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate ()
        {
            view.stageTextObj.SetActive(true);
            view.leftCount.SetActive(true);
        });
        if (GameView.tipCoinBtnObj != null)
        { Destroy(GameView.tipCoinBtnObj); }
        yield return new WaitForSeconds(0.25f);
        GameScene.storeView.enterBtn.SetActive(true);
        view.tipGroupTrans.gameObject.SetActive(false);
    }

    /// <summary>
    /// 切换水果
    /// </summary>
    /// <returns>水果移动之间的空白</returns>
    IEnumerator SwitchFruit()
    {
        // Clears the flag first so the next stage does not switch again.
        isFruitChange = false;
        // 處理目標物件顯示還是隱藏的問題
        foreach (GameView.TargetSet targetSet in view.targetSetList)
        { targetSet.mainObj.SetActive(false); }
        // Shows only the selected fruit and the shadow child at the same index.
        view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].mainObj.SetActive(true);
        // 正常目標陰影狀態下關閉
        foreach (Transform child in view.targetGroup.shadowImgGroup.transform)
        { child.gameObject.SetActive(false); }
        // 演出目標陰影狀態
        view.targetGroup.shadowImgGroup.transform.GetChild(TechMgr.Datastore.GameDb.nowFruitOrder).gameObject.SetActive(true);

        // 將關卡物體隱藏透明度 0f
        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
        {
            // Knives on the target go transparent and fade back in when the hands finish.
            targetGroup.rotateTransform.GetChild(i).GetComponent<SpriteRenderer>()
                .color = new Color(1f, 1f, 1f, 0f);
        }

        // The target starts at the hand and rises with it to y 300 in 0.75 s. Then the hand opens,
        // its halves move ±500 apart as it flies to y 1500 and fades, and all parts reset.
        targetGroup.self.transform.position = view.handGroup.transform.position;
        LeanTween.moveLocalY(targetGroup.self, 300f, 0.75f).setEase(LeanTweenType.easeOutCubic);
        view.handGroup.SetActive(true);
        LeanTween.moveLocalY(
            view.handGroup, 300f,
            0.75f).setEase(LeanTweenType.easeOutCubic).setOnComplete(
            delegate ()
            {
                view.handGroup.transform.GetChild(2).gameObject.SetActive(true);
                view.handGroup.transform.GetChild(1).gameObject.SetActive(true);
                view.handGroup.transform.GetChild(0).gameObject.SetActive(false);

                LeanTween.moveLocalY(view.handGroup, 1500f, 0.75f).setEase(LeanTweenType.easeInCubic);
                LeanTween.moveLocalX(view.handGroup.transform.GetChild(2).gameObject, 500f, 0.75f).setEase(LeanTweenType.easeInCubic);
                LeanTween.moveLocalX(view.handGroup.transform.GetChild(1).gameObject, -500f, 0.75f).setEase(LeanTweenType.easeInCubic);

                LeanTween.alpha(
                    view.handGroup.transform.GetChild(2).GetComponent<RectTransform>(),
                                    0.5f, 0.75f).setEase(LeanTweenType.easeInQuint);
                LeanTween.alpha(
                    view.handGroup.transform.GetChild(1).GetComponent<RectTransform>(),
                                    0.5f, 0.75f).setEase(LeanTweenType.easeInQuint).setOnComplete(delegate ()
                                    {
                                        // 重啟動畫只有透明度要設定
                                        view.handGroup.transform.GetChild(1).GetComponent<Image>()
                                        .color = Color.white;
                                        view.handGroup.transform.GetChild(2).GetComponent<Image>()
                                        .color = Color.white;
                                        view.handGroup.transform.GetChild(1).gameObject.SetActive(false);
                                        view.handGroup.transform.GetChild(2).gameObject.SetActive(false);
                                        view.handGroup.transform.GetChild(0).gameObject.SetActive(true);

                                        view.handGroup.transform.GetChild(2).transform.localPosition = new Vector3(225f, 0f, 0f);
                                        view.handGroup.transform.GetChild(1).transform.localPosition = new Vector3(-225f, 0f, 0f);
                                        view.handGroup.SetActive(false);
                                        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
                                        {
                                            LeanTween.alpha(targetGroup.rotateTransform.GetChild(i).gameObject, 1f, 0.5f).setEase(LeanTweenType.easeInCubic);
                                        }
                                    });
            });
        // 1.6 s covers the two 0.75 s hand moves.
        yield return new WaitForSeconds(1.6f);
    }

    #endregion

    #region 金币

    IEnumerator GetCoin()
    {
        isGettingCoin = true;
        // Per-coin step time shrinks with the queue: 0.05 − 0.0004 × queued. 50 queued gives 0.03
        // s, and each coin then waits 2.4 × that, 0.072 s.
        float time = 0.05f - getCoinWaitCount * 0.0004f;
        bool canPlaySfx = true;

        while (getCoinWaitCount > 0)
        {
            // Adds one coin through the setter (label and badge) and moves one coin from the
            // current stage's coinLeft to coinEarned, whatever the coin's source.
            coinHoldCount++;
            TechMgr.Datastore.GameDb.coinEarnedCount++;
            TechMgr.Datastore.GameDb.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].coinLeft--;
            TechMgr.Datastore.GameDb.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].coinEarned++;
            getCoinWaitCount--;
            if (canPlaySfx)
            {
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinGet);
                LeanTween.cancel(view.coinImgObj);
                view.coinImgObj.transform.localPosition = GameScene.view.coinImgLPos;
                view.coinImgObj.transform.position = view.coinImgObj.transform.position;
                view.coinImgObj.transform.localScale = Vector3.one;

                LeanTween.moveLocalY(
                                view.coinImgObj,
                                view.coinImgObj.transform.localPosition.y + 20f, time)
                                .setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                LeanTween.scale(view.coinImgObj, new Vector3(0.9f, 1.1f, 1f),
                                time).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
            }
            // Below 0.025 s per step (more than 62 queued), the sound and icon hop play only on
            // every other coin.
            if (time < 25f / 1000f)
            { canPlaySfx = !canPlaySfx; }
            yield return new WaitForSeconds(time * 2.4f);
        }
        view.coinImgObj.transform.localPosition = GameScene.view.coinImgLPos;
        view.coinImgObj.transform.position = view.coinImgObj.transform.position;
        view.coinImgObj.transform.localScale = Vector3.one;
        isGettingCoin = false;
    }
    #endregion

    #region 新增_截图存档
    private IEnumerator ShareTimer()
    {
        GameStatus.canShare = false;
        // Share offers stay blocked for 5 minutes.
        yield return new WaitForSeconds(5 * 60);
        GameStatus.canShare = true;
    }

    #endregion

    #region sticker方法

    IEnumerator StickerEnter()
    {
        LeanTween.moveLocalX(
                    view.stickerGroup,
                    -250f,
                    0.4f).setEase(LeanTweenType.easeOutSine);
        // The sticker group slides in to x −250 while the chosen sticker animates. Every delayed
        // loop is tied to stickerGroup, so InitSticker can stop them.
        view.stickerArray[nowStickerNumber].objGroup.SetActive(true);
        switch (nowStickerNumber)
        {
            case 1:
                // 按失败次数显示对应图片并旋转进入画面
                view.stickerArray[1].Item[4].SetActive(false);
                for (int i = 0; i < view.stickerArray[1].Item.Length; i++)
                {
                    // Shows the part matching the fail count, capped at 3, so 2 fails show
                    // Item[2]. Item[4] appears once the swing finishes.
                    view.stickerArray[1].Item[i].SetActive(i == (failCount > 3 ? 3 : failCount));
                }
                LeanTween.rotateZ(
                    view.stickerArray[1].objGroup,
                    -30f,
                    0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(
                    delegate ()
                    {
                        view.stickerArray[1].Item[4].SetActive(true);
                    });
                break;
            case 0:
                // 切蛋糕
                // 一进画面：
                LeanTween.delayedCall(
                            view.stickerGroup, 0.4f,
                            delegate ()
                            {
                                view.stickerArray[0].Item[1].SetActive(true);
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.8f,
                                    delegate ()
                                    {
                                        LeanTween.moveLocalY(
                                            view.stickerArray[0].Item[1],
                                            10f, 0.1f).setLoopPingPong(1);
                                    }).setLoopPingPong(-1);
                            });
                LeanTween.delayedCall(
                            view.stickerGroup, 0.5f,
                            delegate ()
                            {
                                view.stickerArray[0].Item[2].SetActive(true);
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.8f,
                                    delegate ()
                                    {
                                        LeanTween.moveLocalY(
                                            view.stickerArray[0].Item[2],
                                            10f, 0.1f).setLoopPingPong(1);
                                    }).setLoopPingPong(-1);
                            });
                LeanTween.delayedCall(
                            view.stickerGroup, 0.6f,
                            delegate ()
                            {
                                view.stickerArray[0].Item[3].SetActive(true);
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.8f,
                                    delegate ()
                                    {
                                        LeanTween.moveLocalY(
                                            view.stickerArray[0].Item[3],
                                            10f, 0.1f).setLoopPingPong(1);
                                    }).setLoopPingPong(-1);
                            });
                // 一進畫面邊旋轉
                LeanTween.delayedCall(
                            view.stickerGroup, 0.4f,
                            delegate ()
                            {
                                LeanTween.rotateZ(
                                        view.stickerArray[0].Item[0],
                                        15f, 0.5f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong(-1);

                            });
                break;
            case 2:
                // After 0.5 s the first frame swaps out. Parts 2 and 3 then alternate every 0.25
                // s, part 4 pulses and part 1 squashes every 0.8 s.
                LeanTween.delayedCall(
                            view.stickerGroup, 0.5f,
                            delegate ()
                            {
                                view.stickerArray[2].Item[0].SetActive(false);
                                view.stickerArray[2].Item[1].SetActive(true);
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.25f,
                                    delegate ()
                                    {
                                        view.stickerArray[2].Item[2].SetActive(
                                                !view.stickerArray[2].Item[2].activeSelf);
                                        view.stickerArray[2].Item[3].SetActive(
                                                !view.stickerArray[2].Item[3].activeSelf);
                                    }).setLoopPingPong(-1);
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.25f,
                                    delegate ()
                                    {
                                        view.stickerArray[2].Item[4].SetActive(true);
                                        LeanTween.scale(
                                            view.stickerArray[2].Item[4],
                                            new Vector3(1.1f, 1.1f, 1.0f),
                                            0.2f)
                                            .setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                                    });
                                LeanTween.delayedCall(
                                    view.stickerGroup, 0.8f,
                                    delegate ()
                                    {
                                        LeanTween.scaleY(
                                                    view.stickerArray[2].Item[1],
                                                    0.8f, 0.1f).setEase(LeanTweenType.easeInOutSine)
                                                    .setLoopPingPong(1).setOnComplete(
                                                        delegate ()
                                                        {
                                                            LeanTween.scaleY(
                                                            view.stickerArray[2].Item[1],
                                                            0.9f, 0.1f).setEase(LeanTweenType.easeInOutSine)
                                                            .setLoopPingPong(1);
                                                        });
                                    }).setLoopPingPong(-1);
                            });

                break;
            case 3:
                // Steps through frames 0, 1 and 2 at 0.2 s intervals, then pulses part 3.
                LeanTween.delayedCall(
                            view.stickerGroup, 0.5f,
                            delegate ()
                            {
                                view.stickerArray[3].Item[0].SetActive(false);
                                view.stickerArray[3].Item[1].SetActive(true);
                                LeanTween.delayedCall(
                                view.stickerGroup, 0.2f,
                                    delegate ()
                                    {
                                        view.stickerArray[3].Item[1].SetActive(false);
                                        view.stickerArray[3].Item[2].SetActive(true);
                                        LeanTween.delayedCall(
                                        view.stickerGroup, 0.2f,
                                            delegate ()
                                            {
                                                view.stickerArray[3].Item[3].SetActive(true);
                                                LeanTween.scale(
                                                    view.stickerArray[3].Item[3],
                                                    new Vector3(1.1f, 1.1f, 1.0f),
                                                    0.2f)
                                                    .setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                                            });
                                    });
                            });
                break;
        }
        yield return null;
    }
    #endregion

    #region 金币相关

    IEnumerator CoinScale(float coinSize)
    {
        // Each coin saves its final local position, is enlarged 5× and is stacked at world x 0
        // from y −5 downward in 2.2 steps (−5, −7.2, −9.4, …).
        float newY = -5;
        foreach (Coin child in newCoin)
        {
            child.obj.SetActive(true);
            child._position = child._transform.localPosition;
            child._transform.position = new Vector3(0f, newY, 0f);
            child._transform.localScale = new Vector3(coinSize * 5f, coinSize * 5f, 0.5f);
            child._transform.eulerAngles = Vector3.zero;
            newY -= 2.2f;
        }

        // Every 0.2 s one coin flies back to its saved spot over 0.6 s while shrinking to
        // coinSize, the first coin's scale.
        foreach (Coin child in newCoin)
        {
            yield return new WaitForSeconds(0.2f);
            LeanTween.moveLocal(child.obj, child._position, 0.6f).setEase(LeanTweenType.easeInOutQuad);
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinSet);
            LeanTween.scale(child.obj, new Vector3(coinSize, coinSize, 1f),
                            0.6f).setEase(LeanTweenType.easeInCubic);
        }
        yield return new WaitForSeconds(0.5f);
        // The player knife and then the counter reappear 0.5 s and 0.6 s after the last coin
        // starts.
        view.playerKnife.transform.parent.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);
        view.leftCountText.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
    }
    #endregion

    #region 文字相关

    IEnumerator ShowRiskyText()
    {
        // Waits 0.1 s so a fail from the same throw cancels the banner.
        yield return WaitFor.s0_1;
        if (!GameStatus.isFail)
        {
            riskyCount++;
            view.closeText.text = "Risky";
            // Builds text such as "Risky x 3!".
            if (riskyCount > 1)
            {
                view.closeText.text += " x " + riskyCount;
            }
            LeanTween.cancel(view.closeObj);

            view.closeText.text += "!";
            view.closeChildText.text = view.closeText.text;
            // The first showing starts off screen at zero scale. A repeat while showing starts
            // from y 70 at 0.4 scale, and both drop to −160 at 0.8.
            if (!isTextShowing)
            {
                isTextShowing = true;
                view.closeObj.transform.localPosition = _closeObjLPos;
                view.closeObj.transform.localScale = Vector3.zero;
            }
            else
            {
                view.closeObj.transform.localPosition = new Vector3(0f, 70f, 0f);
                view.closeObj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }

            LeanTween.moveLocalY(view.closeObj, -160f, 0.1f);
            LeanTween.scale(view.closeObj, new Vector3(0.8f, 0.8f, 0.8f), 0.1f);

            yield return WaitFor.s1;

            LeanTween.scale(view.closeObj, Vector3.zero, 0.2f);

            // isTextShowing clears only when this fade finishes. A new risky throw cancels it at
            // the start, so the flag stays set across back-to-back banners.
            LeanTween.alpha(view.closeObj, 0f, 0.2f).setOnComplete(
                delegate ()
                {
                    isTextShowing = false;
                });
        }
    }
    #endregion

    #region 教程

    IEnumerator Tutorial()
    {
        view.tutorialGroup.self.SetActive(true);

        LeanTween.alpha(view.tutorialGroup.handObj.GetComponent<RectTransform>(), 1f, 0.5f);
        LeanTween.alpha(view.tutorialGroup.shadowObj.GetComponent<RectTransform>(), 1f, 0.5f);
        LeanTween.alpha(view.tutorialGroup.effectObj.GetComponent<RectTransform>(), 1f, 0.5f);

        // Repeats until a stage beyond the first is reached. The hand presses onto the shadow
        // while shrinking to 0.75 in 0.4 s, flashes the effect for 0.2 s, then returns to a point
        // 10 left and 40 above in 1.2 s.
        while (TechMgr.Datastore.GameDb.highestStageOrderStay < 1)
        {
            LeanTween.moveLocal(view.tutorialGroup.handObj, view.tutorialGroup.shadowObj.transform.localPosition,
                0.4f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.scale(view.tutorialGroup.handObj, new Vector3(0.75f, 0.75f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.scale(view.tutorialGroup.shadowObj, new Vector3(0.75f, 0.75f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(0.4f);

            if (view.tutorialGroup.effectObj != null)
            {
                view.tutorialGroup.effectObj.SetActive(true);
            }
            yield return WaitFor.s0_2;
            if (view.tutorialGroup.effectObj != null)
            {
                view.tutorialGroup.effectObj.SetActive(false);
            }

            LeanTween.moveLocal(view.tutorialGroup.handObj, view.tutorialGroup.shadowObj.transform.localPosition - new Vector3(10f, -40f, 0f), 1.2f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.scale(view.tutorialGroup.handObj, Vector3.one, 1.2f).setEase(LeanTweenType.easeInOutSine);
            LeanTween.scale(view.tutorialGroup.shadowObj, Vector3.one, 1.2f).setEase(LeanTweenType.easeInOutSine);
            yield return new WaitForSeconds(1.2f);
        }
        // Fades out and destroys the whole tutorial group when done.
        LeanTween.alpha(view.tutorialGroup.handObj.GetComponent<RectTransform>(), 0f, 0.5f);
        LeanTween.alpha(view.tutorialGroup.shadowObj.GetComponent<RectTransform>(), 0f, 0.5f);
        LeanTween.alpha(view.tutorialGroup.effectObj.GetComponent<RectTransform>(), 0f, 0.5f).setOnComplete(
            delegate ()
            {
                Destroy(view.tutorialGroup.self);
            });
    }
    #endregion

    #region 截图分享
    IEnumerator TakePhoto()
    {
        GameStatus.isSharePhotoShowing = true;
        view.shareGroup.panel.SetActive(true);
        Scenes.ScreenLock(true);
        // Clones the target into the photo frame and strips PolygonCollider2D from the clone's
        // knives and their second children, so the copy does not collide.
        _fruitCloneObj = Instantiate(view.targetGroup.self, view.shareGroup.photo.transform);
        foreach (Transform obj in _fruitCloneObj.transform.GetChild(1).GetChild(0))
        {
            Destroy(obj.GetComponent<PolygonCollider2D>());
        }
        foreach (Transform obj in _fruitCloneObj.transform.GetChild(1).GetChild(0))
        {
            if (obj.childCount > 1)
            {
                Destroy(obj.GetChild(1).GetComponent<PolygonCollider2D>());
            }
        }
        view.timerText.gameObject.SetActive(false);
        view.targetGroup.self.SetActive(false);
        view.menuGroup.enterImgObj.SetActive(false);
        GameScene.storeView.enterBtn.SetActive(false);
        GameScene.view.missionBtn.SetActive(false);
        _fruitCloneObj.transform.SetAsFirstSibling();
        _fruitCloneObj.transform.localPosition = new Vector2(0f, 180f);
        _fruitCloneObj.transform.GetChild(0).localScale = new Vector3(0.9f, 0.9f, 1f);
        _fruitCloneObj.transform.GetChild(1).localScale = new Vector3(0.9f, 0.9f, 1f);

        view.shareGroup.cancelBtnImg.color = view.UITextColor;
        view.shareGroup.stageNumberText.color = view.UITextColor;
        view.shareGroup.stageText.color = view.UITextColor;
        view.shareGroup.shareBtnText.color = view.UITextColor;
        view.shareGroup.exitBtnText.color = view.UITextColor;
        view.shareGroup.shareBtnImg.color = view.UITextColor;

        view.shareGroup.stageNumberText.text = view.stageNumberText.text;
        // Shows the current stage's fail count. This runs before StageChangeIE advances, so it is
        // the stage just cleared.
        view.shareGroup.attemptCountText.text = failCount.ToString();
        view.shareGroup.attemptCountShadowText.text =
            view.shareGroup.attemptCountText.text;
        // The share button starts almost invisible, and AskForShare pops it in.
        view.shareGroup.shareBtnObj.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        Scenes.ScreenFlash();
        yield return WaitFor.EndOfFrame;
    }

    IEnumerator AskForShare()
    {
        // Resets the four reward coins to their start positions, white and hidden.
        for (int i = 0; i < 4; i++)
        {
            view.shareGroup.coinList[i].transform.localPosition = view.shareGroup.coinV3List[i];
            view.shareGroup.coinList[i].GetComponent<SpriteRenderer>().color = Color.white;
            view.shareGroup.coinList[i].SetActive(false);
        }

        view.shareGroup.photo.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
        view.shareGroup.photo.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        // The photo starts tilted −45° and turns upright after 0.5 s. It then sways, the share
        // button pops, and coins appear at 1, 1.25, 1.5 and 1.75 s before the screen unlocks.
        view.shareGroup.photoGroup.transform.eulerAngles = new Vector3(0f, 0f, -45f);

        yield return new WaitForSeconds(0.5f);
        LeanTween.rotateLocal(view.shareGroup.photoGroup,
            new Vector3(0f, 0f, 0f), 0.25f).setEase(
            LeanTweenType.easeOutCubic).setOnComplete(
            delegate ()
            {
                LeanTween.rotate(view.shareGroup.photo,
                    new Vector3(0f, 0f, -3f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);

                LeanTween.scale(view.shareGroup.shareBtnObj, new Vector3(1.2f, 1.2f, 1f), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(
                    delegate ()
                    {
                        LeanTween.delayedCall(
                            1f, delegate ()
                            {
                                view.shareGroup.coinList[0].SetActive(true);
                            });
                        LeanTween.delayedCall(
                            1.25f, delegate ()
                            {
                                view.shareGroup.coinList[1].SetActive(true);
                            });
                        LeanTween.delayedCall(
                            1.5f, delegate ()
                            {
                                view.shareGroup.coinList[2].SetActive(true);
                            });
                        LeanTween.delayedCall(
                            1.75f, delegate ()
                            {
                                view.shareGroup.coinList[3].SetActive(true);
                            });
                        LeanTween.scale(view.shareGroup.shareBtnObj, Vector3.one,
                            0.2f).setEase(LeanTweenType.easeInOutSine);
                        Scenes.ScreenLock(false);
                    });
            });
        // nowStageOrder was already advanced, so the session logs the previous stage, with index 0
        // wrapping to 999.
        TechMgr.Datastore.GameDb.shareSessionList.Add(new ShareSession
        {
            stageOrder = nowStageOrder == 0 ? 999 : nowStageOrder - 1,
            failCount = TechMgr.Datastore.GameDb.stageDataList[nowStageOrder == 0 ? 999 : nowStageOrder - 1].failCount
        });

        // 金币入框后等待玩家分享/关闭照片选择框
        yield return new WaitUntil(()
            => canCloseSharePanel);

        // After the panel is released, it slides out to −1440 and is reset. The clone is destroyed
        // and the hidden UI comes back.
        Scenes.ScreenLock(true);
        LeanTween.moveLocalX(view.shareGroup.panel, -1440f, 0.33f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.33f);
        view.shareGroup.panel.transform.localPosition = Vector2.zero;
        LeanTween.cancel(view.shareGroup.photoGroup);
        view.shareGroup.photoGroup.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        canCloseSharePanel = false;
        Destroy(_fruitCloneObj);
        view.shareGroup.panel.SetActive(false);

        view.targetGroup.self.SetActive(true);
        view.menuGroup.enterImgObj.SetActive(true);
        GameScene.storeView.enterBtn.SetActive(true);
        GameStatus.isSharePhotoShowing = false;
        yield return WaitFor.EndOfFrame;
    }

    IEnumerator ScreenShotAndShare()
    {
        Scenes.ScreenLock(true);
        LeanTween.cancel(view.shareGroup.photo);
        view.shareGroup.photo.transform.eulerAngles = Vector3.zero;
        view.shareGroup.photo.transform.localScale = Vector3.one;
        float width = 1024f, height = 1280f;
        // Captures a 1024×1280 reference area scaled by Screen.height / 2272. On 1080×1920 the
        // scale is about 0.845, giving an 865×1081 texture.
        float sizeFix = Screen.height / 2272f;
        Texture2D newTex = new Texture2D((int)(width * sizeFix), (int)(height * sizeFix));

        // ReadPixels runs after end of frame so the frame is fully drawn.
        yield return WaitFor.EndOfFrame;

        float screenWidth = Screen.width * (2272f / Screen.height);
        // On 1080×1920 the screen is about 1278 reference units wide. The x origin is (1278 −
        // 1021) / 1278 / 2 × 1080 ≈ 109 px and the y origin 0.845 × (1260 − 640) ≈ 524 px.
        newTex.ReadPixels(new Rect(
            (screenWidth - 1071f + 50f) / screenWidth / 2f * Screen.width,
            (Screen.height / 2272f) * (1260f - height / 2f),
            width * sizeFix, height * sizeFix), 0, 0);
        newTex.Apply();
        byte[] bytes = newTex.EncodeToPNG();
        Destroy(newTex);
        // Writes the PNG to persistentDataPath, where the share call below reads it.
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/Screenshot.png", bytes);
        yield return WaitFor.EndOfFrame;

        // The four coins fly to the coin icon and fade in 1 s. Then shareCoin coins are queued and
        // drained by GetCoin.
        for (int i = 0; i < 4; i++)
        {
            view.shareGroup.coinList[i].SetActive(true);
            LeanTween.move(view.shareGroup.coinList[i], view.coinImgTrans.position, 1f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.alpha(view.shareGroup.coinList[i], 0f, 1f).setEase(LeanTweenType.easeInSine);
        }

        yield return new WaitForSeconds(1f);
        for (int i = 0; i < 4; i++)
        {
            view.shareGroup.coinList[i].SetActive(false);
        }
        // 获取分享奖励金币
        getCoinWaitCount += OGTuner.globalParam.shareCoin;
        StartCoroutine("GetCoin");

        yield return new WaitForSeconds(1f);
        TechMgr.NativeHelper.ShareCustomImage("I just passed the riskiest level in #KnifeIt!\nTry beat me now!",
                                        "http://share.example/knife",
                                        Application.persistentDataPath + "/Screenshot.png");
        // 点击放出分享界面则记录为用户有开启分享菜单
        TechMgr.Datastore.GameDb.shareSessionList[TechMgr.Datastore.GameDb.shareSessionList.Count - 1].response = true;
        yield return WaitFor.EndOfFrame;
        // Marks the share session as opened, releases AskForShare and brings the gift bar back up
        // from its lowered spot.
        canCloseSharePanel = true;
        LeanTween.moveY(GameScene.view.giftGroup.self, GameScene.view.giftGroup.selfPos.y, 0.25f).setEase(LeanTweenType.easeOutSine);
        GameScene.view.giftGroup.icon.transform.localScale = Vector3.one;
        GameScene.view.giftGroup.icon.transform.localPosition = GameScene.view.giftGroup.iconLPos;
        GameScene.model.ShowGiftBar();
    }
    #endregion

    #region 失败复活
    /// <summary>
    /// 吃水果时钟的动画与音效演出
    /// </summary>
    /// <returns></returns>
    IEnumerator RevivePanel_EatFruitAnimation()
    {
        // Runs the revive countdown in ten steps. Each step waits on a delayed call that bumps
        // reviveAnimationOrder, then moves the fruit under the next mask, shakes the clock and
        // plays a bite sound.
        Vector3 tmpV3 = view.revivePanel.clock.transform.localPosition;
        reviveAnimationOrder = 0;
        // The waits between bites are 1, 0.4, 0.4, 1, 0.6, 0.6, 1, 0.8, 0.8 and 1 s, about 7.6 s
        // in total. The clock is put back to its saved position after every shake.
        LeanTween.delayedCall(view.revivePanel.clock, 1f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 0);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[0].transform);
        view.Shake(view.revivePanel.clock, 8f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 0.4f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 1);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[1].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 8f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 0.4f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 2);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[2].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 10f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 1f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 3);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[3].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 8f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        // The No button appears only after the fourth bite.
        view.revivePanel.noBtnObj.SetActive(true);
        LeanTween.delayedCall(view.revivePanel.clock, 0.6f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 4);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[4].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 8f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);

        LeanTween.delayedCall(view.revivePanel.clock, 0.6f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 5);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[5].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 10f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 1f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 6);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[6].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 10f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 0.8f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 7);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[7].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 10f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 0.8f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 8);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[8].transform);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        view.Shake(view.revivePanel.clock, 10f, 0.2f, false);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(view.revivePanel.clock, 1f, delegate ()
        {
            reviveAnimationOrder += 1;
        });
        yield return new WaitUntil(()
            => reviveAnimationOrder > 9);
        view.revivePanel.clock.transform.localPosition = tmpV3;
        LeanTween.cancel(view.revivePanel.clock);
        // Releases ShowRevivePanel when the countdown ends with no choice made.
        canRevivePass = true;
    }

    /// <summary>
    /// 复活面板
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowRevivePanel()
    {
        view.revivePanel.self.SetActive(true);
        view.revivePanel.fruit.SetActive(true);
        view.revivePanel.yesBtnObj.SetActive(true);
        view.revivePanel.noBtnObj.SetActive(false);
        // The fruit image copies the current fruit's sprite.
        view.revivePanel.fruit.GetComponent<Image>().sprite
            = view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].mainObj
            .GetComponent<SpriteRenderer>().sprite;
        if (!TechMgr.Ad.HasVideo())
        { TechMgr.Ad.LoadVideo(); }

        StartCoroutine("RevivePanel_EatFruitAnimation");

        // Logs app time, stage time, stage and fail count each time the panel opens.
        TechMgr.Datastore.GameDb.reviveSessionList.Add(new ReviveSession
        {
            onAppTime = TechMgr.Stats.AccumAppTimeInSeconds,
            onStageTime = TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].stageTimer,
            onStageOrder = nowStageOrder,
            failCount = TechMgr.Datastore.GameDb.stageDataList[nowStageOrder].failCount
        });

        // 等待玩家选择面板是或否
        yield return new WaitUntil(()
            => canRevivePass);
        view.revivePanel.yesBtnObj.SetActive(false);
        view.revivePanel.noBtnObj.SetActive(false);
        // Yes :复活-有影片的话提示看影片；
        // 								无影片的话就复活
        // No  :不复活
        Scenes.ScreenLock(true);
        canRevivePass = false;
        LeanTween.cancel(view.revivePanel.clock);
        // Plays any remaining bites up to mask 8, 0.1 s apart. If reviveAnimationOrder is 4, masks
        // 4 to 8 play in about 0.5 s.
        for (int i = 2; i < 9; i++)
        {
            if (reviveAnimationOrder < i + 1)
            {
                view.revivePanel.fruit.transform.SetParent(view.revivePanel.mask[i].transform);
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Hides the fruit, waits 1 s and closes the panel. VideoRewarded_Revive stops this
        // coroutine by name if a revive video pays out first.
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.clock.transform);
        view.revivePanel.fruit.SetActive(false);
        yield return new WaitForSeconds(1f);
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.self.SetActive(false);
        Scenes.ScreenLock(false);
    }

    #endregion
    #region 领取礼物的礼盒与动画
    private IEnumerator ShowPokeKnifeGift()
    {
        Scenes.ScreenLock(true);
        PauseAll();
        // Claims the gift once, resets the fill bar and icon, then raises the gift box to world y
        // 1 with a back ease. It shrinks under a rotating light, and 1 s later the light, box and
        // mask are removed and the screen unlocks.
        TechMgr.Datastore.GameDb.canGetGift = false;
        GameScene.view.giftGroup.fillLineImg.fillAmount = 0f;
        GameScene.view.giftGroup.giftMask.SetActive(true);
        LeanTween.cancel(GameScene.view.giftGroup.fillLineImg.gameObject);
        GameScene.view.giftGroup.fillLineImg.color = Color.white;
        LeanTween.cancel(GameScene.view.giftGroup.icon);
        GameScene.view.giftGroup.icon.transform.localPosition = GameScene.view.giftGroup.iconLPos;
        GameScene.view.giftGroup.tapZone.SetActive(false);
        GameScene.view.giftGroup.icon.SetActive(false);
        GameScene.view.giftGroup.effectGroup.SetActive(false);
        GameScene.view.giftGroup.gift.SetActive(true);
        GameScene.view.giftGroup.gift.transform.localScale = Vector3.one;
        GameScene.view.giftGroup.gift.transform.localPosition = GameScene.view.giftGroup.giftLPos;
        GameScene.view.giftGroup.bgText.text = "wow!\n"
                    + "make " + TechMgr.Datastore.GameDb.giftPokeGoal.ToString() + " throws";
        LeanTween.moveY(GameScene.view.giftGroup.gift, 1f, 1f).setEase(LeanTweenType.easeOutBack).setOnComplete(
            delegate ()
            {
                GameScene.view.giftGroup.bg.SetActive(true);
                GameScene.view.StartLightRotate(GameScene.view.giftGroup.light.transform);
                LeanTween.scale(GameScene.view.giftGroup.gift, new Vector3(0.6f, 0.6f, 0.6f), 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                    delegate ()
                    {
                        LeanTween.delayedCall(1f, delegate ()
                        {
                            GameScene.view.StopLightRotate();
                            GameScene.view.giftGroup.bg.SetActive(false);
                            GameScene.view.giftGroup.gift.SetActive(false);
                            GameScene.view.giftGroup.giftMask.SetActive(false);
                            Scenes.ScreenLock(false);
                        });
                    });
            });
        // After 2.5 s the gift coins go through the same coin panel as video rewards.
        yield return new WaitForSeconds(2.5f);
        yield return StartCoroutine("VideoRewarded_Coin", TechMgr.Datastore.GameDb.giftCoin);

        // Keeps any surplus progress by subtracting the goal instead of clearing it.
        GameStatus.giftKnifePoke -= TechMgr.Datastore.GameDb.giftPokeGoal;
        //越来越难的设定
        if (TechMgr.Datastore.GameDb.giftPokeGoal + 25f < 150f)
        {
            TechMgr.Datastore.GameDb.giftPokeGoal += 25f;
            TechMgr.Datastore.GameDb.giftCoin += 5;
        }
        else
        {
            TechMgr.Datastore.GameDb.giftPokeGoal = 150f;
        }

        // Stores the 1-based stage number where the gift was claimed.
        TechMgr.Datastore.GameDb.getGiftRewardOnStageNumList.Add(nowStageOrder + 1);

        ResumeAll();
    }
    #endregion
    #region 显示Boss资料与过关奖励
    /// <summary>
    /// Boss reward screen for the boss just cleared, whose stage nowStageOrder now holds.
    /// </summary>
    private IEnumerator ShowBossRewardPanel()
    {

        Scenes.ScreenLock(false);
        GameStatus.isBossRewardShowing = true;
        GameScene.view.bossRewardGroup.SetActive(true);
        GameScene.view.bossRewardGroup.transform.GetComponent<Image>().color
                = new Color(0f, 0f, 0f, 239f / 255f);
        nowBossOrder = -1;
        // StageChangeIE starts this only after finding nowStageOrder in bossStageList, so the
        // search finds the boss index.
        for (int i = 0; i < OGTuner.globalParam.bossStageList.Count; i++)
        {
            if (OGTuner.globalParam.bossStageList[i] == nowStageOrder)
            {
                nowBossStage = OGTuner.globalParam.bossStageList[i];
                nowBossOrder = i;
                break;
            }
        }
        GameScene.view.bossRewardText.text = "BOSS " + (nowBossOrder + 1)
                                                     + " CLEARED";

        // Item numbers per boss in list order. The knife set index is number / 3 − 1, so boss 0
        // uses set 0, boss 1 set 2 and boss 5 set 1.
        List<int> itemOrderList = new List<int>();
        itemOrderList.Add(3); itemOrderList.Add(9); itemOrderList.Add(12);
        itemOrderList.Add(21); itemOrderList.Add(27); itemOrderList.Add(6);
        itemOrderList.Add(24); itemOrderList.Add(18); itemOrderList.Add(15);
        itemOrderList.Add(30);
        GameScene.view.bossRewardItem.transform.SetParent(GameScene.view.bossRewardGroup.transform);
        GameScene.view.bossRewardItem.transform.position = Vector3.zero;
        GameScene.view.bossRewardItem.transform.localScale = new Vector3(2f, 2f, 1f);
        GameScene.view.bossRewardItem.GetComponent<Image>().color = Color.white;
        GameScene.view.bossRewardItem.GetComponent<Image>().sprite
            = GameScene.view.knifeSetList[itemOrderList[nowBossOrder] / 3 - 1]
              .color[2].GetComponent<SpriteRenderer>().sprite;
        GameScene.view.StartCoroutine("LightRotate", GameScene.view.bossRewardLight.transform);
        LeanTween.scale(GameScene.view.bossRewardUseBtn,
            new Vector3(1.1f, 1.1f, 1f), 0.25f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
        GameScene.storeView.itemBossViewList[itemOrderList[nowBossOrder] / 3 - 1].SetActive(false);

        // Waits for outside code to clear isBossRewardShowing. The item then flies to the store
        // button while shrinking and fading.
        yield return new WaitUntil(() => !GameStatus.isBossRewardShowing);
        LeanTween.cancel(GameScene.view.bossRewardUseBtn);
        GameScene.view.bossRewardItem.transform.SetParent(GameScene.view.tempGroup);
        LeanTween.move(GameScene.view.bossRewardItem,
                GameScene.storeView.enterBtn.transform.position, 0.6f).setEase(
                LeanTweenType.easeOutSine);
        LeanTween.scale(GameScene.view.bossRewardItem,
                        new Vector3(0.5f, 0.5f, 1f), 0.5f).setEase(
                        LeanTweenType.easeOutSine);
        LeanTween.alpha(GameScene.view.bossRewardItem.GetComponent<RectTransform>(),
                        0f, 0.5f).setEase(LeanTweenType.easeInSine);
        GameScene.view.bossRewardGroup.transform.GetComponent<Image>().color
                = new Color(0f, 0f, 0f, 0f);
        GameScene.view.bossRewardGroup.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        LeanTween.cancel(GameScene.view.bossRewardItem);
        GameScene.view.bossRewardUseBtn.transform.localScale = Vector3.one;
        GameScene.view.StopCoroutine("LightRotate");
        // Re-locks the screen, since StageChangeIE is still mid-setup with input locked.
        Scenes.ScreenLock(true);
    }
    #endregion

    #region 广告区相关

    public void OnVideoClosed()
    {
        // Reloads a rewarded video after each close so the next offer can play.
        if (!TechMgr.Ad.HasVideo())
        { TechMgr.Ad.LoadVideo(); }
    }

    public void OnVideoRewarded(string type, double amount)
    {
        // The reward is chosen from GameStatus.videoRewardType, set before the ad was shown. The
        // callback's own type and amount are not read.
        switch (GameStatus.videoRewardType)
        {
            case "Revive":
                StartCoroutine("VideoRewarded_Revive");
                break;
            case "Coin":
                switch (GameStatus.coinRewardType)
                {
                    case CoinRewardType.Normal:
                        // A normal coin reward marks the latest purchase-screen session as
                        // rewarded.
                        TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count - 1]
                            .isGetVideoReward = true;
                        StartCoroutine("VideoRewarded_Coin", OGTuner.globalParam.videoFreeCoin);
                        break;
                    case CoinRewardType.Worm:
                        StartCoroutine("VideoRewarded_Coin", OGTuner.globalParam.wormRewardCoin);
                        break;
                }
                break;
        }
    }

    IEnumerator VideoRewarded_Revive()
    {
        Scenes.ScreenLock(true);
        GameStatus.isRevive = true;
        // The panel coroutines were started by name, so they can be stopped by name here.
        StopCoroutine("ShowRevivePanel");
        StopCoroutine("RevivePanel_EatFruitAnimation");
        LeanTween.cancel(view.revivePanel.clock);
        view.revivePanel.fruit.transform.SetParent(view.revivePanel.clock.transform);
        view.revivePanel.self.SetActive(false);

        InitSticker();
        yield return new WaitForSeconds(0.5f);

        if (TechMgr.Datastore.GameDb.highestStageOrderStay > 0)
        { GameScene.view.ActiveStoreUI(true); }
        GameStatus.isFail = false;
        GameStatus.canRotate = true;
        // Continues the failed stage with one knife. The poked counts are wound back so the failed
        // throw does not count.
        GameStatus.nowKnifeLeft = 1;
        GameStatus.nowKnifePoked--;
        GameStatus.missionTotalKnifePoked--;
        riskyCount = 0;
        GameScene.view.ActiveStoreUI(true);
        // Restarts the rotation, speed, timer and show/hide routines that StopGame ended on
        // GameScene.main.
        if (nowParam.reverseTime != 0f)
        { GameScene.main.StartCoroutine("RotateReverse"); }
        if (nowParam.speedSwitchTime != 0f)
        { GameScene.main.StartCoroutine("RotateSpeedSwitch"); }
        if (nowParam.timer != 0)
        { GameScene.main.StartCoroutine("Timer"); }
        else
        {

            view.timerText.gameObject.SetActive(false);

        }
        if (nowParam.showingTime != 0f)
        { GameScene.main.StartCoroutine("ShowHide"); }
        view.attemptGroup.SetActive(true);
        view.leftCount.SetActive(true);
        view.playerKnife.SetActive(true);
        view.playerKnifeStaticShadow.SetActive(true);

        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
        {
            targetGroup.rotateTransform.GetChild(i)
                .GetComponent<SpriteRenderer>().material = view.defaultMaterial;
        }
        view.playerKnifeSpriteRenderer.material = view.defaultMaterial;

        view.grayMaterial.SetFloat("_GrayLevel", 1f);
        view.blackBg.SetActive(false);

        // Restores the touching knives. The one poked later (higher knifePokeOrder) is removed so
        // the throw can be retried.
        touchPlayer[0].GetComponent<SpriteRenderer>().material = view.defaultMaterial;
        touchPlayer[1].GetComponent<SpriteRenderer>().material = view.defaultMaterial;
        touchPlayer[0].GetComponent<SpriteRenderer>().sortingOrder += 1;
        if (touchPlayer[0].GetComponent<Knife>().knifePokeOrder
          > touchPlayer[1].GetComponent<Knife>().knifePokeOrder)
        {
            Destroy(touchPlayer[0]);
        }
        else
        {
            Destroy(touchPlayer[1]);
        }

        view.targetGroup.self.transform.localScale = Vector2.one;
        targetGroup.self.transform.localPosition = new Vector3(targetGroup.self.transform.localPosition.x, 300f, 0f);
        Scenes.ScreenFlash(1f, false, false);
        Scenes.ScreenLock(false);
        GameStatus.isRevive = false;
        // "Second chance" fades in over 2 s and out over 1.5 s. The knife counter, hidden
        // meanwhile, then fades to 0.75.
        view.secondChanceObj.SetActive(true);
        view.leftCountText.color = new Color(
                view.leftCountText.color.r, view.leftCountText.color.g,
                view.leftCountText.color.b, 0f);
        LeanTween.textAlpha(view.secondChanceObj.GetComponent<RectTransform>(),
            1f, 2f).setOnComplete(delegate ()
            {
                LeanTween.textAlpha(view.secondChanceObj.GetComponent<RectTransform>(),
                    0f, 1.5f).setOnComplete(delegate ()
                    {
                        view.secondChanceObj.SetActive(false);
                        LeanTween.textAlpha(view.leftCountText.GetComponent<RectTransform>(),
                            0.75f, 0.5f);
                    });
            });
    }

    IEnumerator VideoRewarded_Coin(int freeCoin)
    {
        Scenes.ScreenLock(true);
        view.videoCoinPanel.self.SetActive(true);
        view.videoCoinPanel.textObj.transform.localScale = Vector3.zero;
        // Resets the reward coins and pops them in 0.05 s apart.
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            view.videoCoinPanel.coinList[i].GetComponent<Image>()
                .color = Color.white;
            view.videoCoinPanel.coinList[i].transform.position
                = view.videoCoinPanel.coinPosList[i];
            view.videoCoinPanel.coinList[i].transform.localScale = Vector3.zero;
        }
        int animationOrder = 0;
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            LeanTween.scale(
                view.videoCoinPanel.coinList[i],
                new Vector3(0.6f, 0.6f, 1f), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(
                delegate ()
                {
                    // animationOrder advances in each completion. All pops share one duration and
                    // start in order, so completions arrive in order and each shrinks its own
                    // coin.
                    LeanTween.scale(
                        view.videoCoinPanel.coinList[animationOrder++],
                        new Vector3(0.4f, 0.4f, 1f), 0.1f).setEase(LeanTweenType.easeInSine);
                });
            yield return new WaitForSeconds(0.05f);
        }
        // Queues the reward and shows the queued total.
        getCoinWaitCount += freeCoin; ;
        view.videoCoinPanel.textObj.GetComponent<Text>().text
                = getCoinWaitCount.ToString();
        LeanTween.scale(
            view.videoCoinPanel.textObj,
            new Vector3(1.5f, 1.5f, 1f), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(
            delegate ()
            {
                LeanTween.scale(
                view.videoCoinPanel.textObj,
                Vector3.one, 0.1f).setEase(LeanTweenType.easeInSine);
            });
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            // Coins fly to the coin icon 0.01 s apart. The first to finish starts GetCoin if it is
            // not already running.
            LeanTween.move(
                view.videoCoinPanel.coinList[i],
                view.coinImgTrans.position, 0.4f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.scale(
                view.videoCoinPanel.coinList[i],
                new Vector3(0.2f, 0.2f, 1f), 0.4f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.alpha(
                view.videoCoinPanel.coinList[i].GetComponent<RectTransform>(),
                0f, 0.4f).setEase(LeanTweenType.easeInExpo).setOnComplete(
                delegate ()
                {
                    if (!isGettingCoin)
                    {
                        StartCoroutine("GetCoin");
                    }
                });
            yield return new WaitForSeconds(0.01f);
        }
        // The label counts down from the queued total to 0 over 0.5 s. This changes only the
        // display.
        LeanTween.value(view.videoCoinPanel.textObj, (float value) =>
        {
            view.videoCoinPanel.textObj.GetComponent<Text>().text =
                    ((int)value).ToString();
        }, getCoinWaitCount, 0f, 0.5f);
        yield return new WaitForSeconds(1f);

        // 是臭鼬獎勵
        if (view.wormDialogPanel.self.activeSelf)
        {
            GameStatus.canEndWormAnimation = true;
            GameStatus.canShowWorm = false;
            view.wormDialogPanel.self.SetActive(false);
            GameScene.storeView.wormFreeCoinBtn.SetActive(true);
            TechMgr.Datastore.GameDb.wormSession[TechMgr.Datastore.GameDb.wormSession.Count - 1].gotRewarded = true;
        }
        else if (freeCoin == OGTuner.globalParam.videoFreeCoin)
        {
            try
            {
                TechMgr.Datastore.GameDb.notEnoughCoinSessionList[
                TechMgr.Datastore.GameDb.notEnoughCoinSessionList.Count - 1].isGotReward = true;
            }
            catch
            {

            }
        }
        view.videoCoinPanel.self.SetActive(false);
        Scenes.ScreenLock(false);
    }

    IEnumerator IapFreeCoinAnimation()
    {
        // Loops forever: each free-coin item hops 10 units and back in 0.2 s, and the next starts
        // 0.09 s later, making a travelling wave.
        while (true)
        {
            foreach (GameObject obj in GameScene.view.iapGroup.videoItemList)
            {
                LeanTween.moveLocalY(
                    obj, obj.transform.localPosition.y + 10f, 0.1f).setLoopPingPong(1);
                yield return new WaitForSeconds(0.09f);
            }
        }
    }

    #endregion

    #endregion

    #endregion
}

/*
 * Save data that Datastore writes and reads as JSON, with public fields included, so each field
 * name is a key in the file. Keys missing from a loaded file keep the values set here. Lists
 * declared without a value stay null.
 */
using System.Collections.Generic;

/// <summary>
/// The save data. Values here are those of a new game; lists left null are built by the code
/// that first uses them.
/// </summary>
public class GameSave
{
    /// <summary>
    /// Most counters start at zero. The exceptions are giftCoin at 10, shareFailCount at 5, and the
    /// three hold counts and three selected frames at 1.
    /// </summary>
    public int gameDbSchemaVersion = 0,
               appOpenCount = 0,
               coinHoldCount = 0,
               coinEarnedCount = 0,
               coinShowCount = 0,
               nowStageOrder = 0,
               highestStageOrderStay = 0,
               highestFail = 0,
               nowFruitOrder = 0,
               nowKnifeOrder = 0,
               nowWallOrder = 0,
               nowBgColorOrder = 0,
               menuBtnDialogShowCount = 0,
               giftCoin = 10,
               shareFailCount = 5,
               reminderCount = 0,
               holdFruitCount = 1,
               holdKnifeCount = 1,
               holdWallCount = 1,
               fruitUnlockCount = 0,
               knifeUnlockCount = 0,
               wallUnlockCount = 0,
               selectedFruitFrame = 1,
               selectedKnifeFrame = 1,
               selectedWallFrame = 1;

    /// <summary>
    /// A new save starts with enableAds and canShowStoreTutorial true and the other two flags
    /// false.
    /// </summary>
    public bool enableAds = true,
                isMissionPlayed = false,
                canGetGift = false,
                canShowStoreTutorial = true;

    /// <summary>
    /// giftKnifePoke starts at 0 against a giftPokeGoal of 25.
    /// </summary>
    public float giftPokeGoal = 25f,
                 giftKnifePoke = 0f;

    /// <summary>
    /// Two entries, both false.
    /// </summary>
    public bool[] isStoreTagActived = new bool[2];

    /// <summary>
    /// bossRewardUnlockList starts with ten false entries and reminderSelectedList starts empty;
    /// the three sold lists are null.
    /// </summary>
    public List<bool> bossRewardUnlockList = new List<bool>(new bool[10]),
                      reminderSelectedList = new List<bool>(),
                      isSoldFruitFrame,
                      isSoldKnifeFrame,
                      isSoldWallFrame;

    /// <summary>
    /// noticeTimer holds five zeros, getGiftRewardOnStageNumList is empty and tipCoinLeftList is
    /// null.
    /// </summary>
    public List<int> tipCoinLeftList,
                     noticeTimer = new List<int> { 0, 0, 0, 0, 0 },
                     getGiftRewardOnStageNumList = new List<int>();

    /// <summary>
    /// Null in a new save.
    /// </summary>
    public List<StageData> stageDataList;
    /// <summary>
    /// Six entries, each a separate MissionData with zero counts and isClear false.
    /// </summary>
    public List<MissionData> missionDataList = new List<MissionData>
    {
        new MissionData(), new MissionData(), new MissionData(),
        new MissionData(), new MissionData(), new MissionData()
    };
    /// <summary>
    /// All three frame lists are null in a new save.
    /// </summary>
    public List<FrameData> fruitFrameDataList, knifeFrameDataList, wallFrameDataList;
    /// <summary>
    /// This and the session lists below start empty rather than null.
    /// </summary>
    public List<ItemAnalytics> itemAnalyticsList = new List<ItemAnalytics>();
    public List<StoreSession> storeSessionList = new List<StoreSession>();
    public List<WormSession> wormSession = new List<WormSession>();
    public List<NotEnoughCoinSession> notEnoughCoinSessionList = new List<NotEnoughCoinSession>();
    public List<ShareSession> shareSessionList = new List<ShareSession>();
    public List<ReviveSession> reviveSessionList = new List<ReviveSession>();
    public List<IapSession> iapSessionList = new List<IapSession>();
    public List<TipSession> tipSessionList = new List<TipSession>();
}

public class StageData
{
    public int stageTimer, failCount, coinLeft, coinEarned, storeEnterCount;
}

public class MissionData
{
    public int attempts, playTime, firstClearAttempts, firstClearUsedTime, clearCount;
    public bool isClear;
}

public class FrameData
{
    public string sku;
    public int itemAnalyticsOrder, itemUsageDuration, itemUsageNumOfStages;
}

public class ItemAnalytics
{
    public string itemType, sku;
    public int price, unlockOnAppTime, unlockOnStageOrder, unlockOnCoinBalanceBefore, unlockOnStoreSessionNum;
}

public class StoreSession
{
    public int openOnStageNum, sessionDuration,
               fruitFrame_ChangeOrder, knifeFrame_ChangeOrder, wallFrame_ChangeOrder;
    public int entryButton;
    public string fruitFrame_ChangeSku, knifeFrame_ChangeSku, wallFrame_ChangeSku;
    public bool isChangedTag;
    /// <summary>
    /// In a new StoreSession these buy lists and the sku lists below are null.
    /// </summary>
    public List<int> fruitFrame_BuyOrderList, knifeFrame_BuyOrderList, wallFrame_BuyOrderList;
    public List<string> fruitFrame_BuySkuList, knifeFrame_BuySkuList, wallFrame_BuySkuList;
}

public class WormSession
{
    public float showOnAppTime;
    public int showOnStoreSession;
    public bool isTapped, tappedBtn, gotRewarded;
}

public class NotEnoughCoinSession
{
    public float onAppTime;
    public int onStageTime, onStageOrder;
    public bool isSelectYes, isGotReward;
}

public class ShareSession
{
    public int stageOrder, failCount;
    public bool response;
}

public class ReviveSession
{
    public float onAppTime;
    public int onStageTime, onStageOrder, failCount;
    public bool isRevive;
}

public class IapSession
{
    public int openOnStageNum, openOnHoldCoin;
    /// <summary>
    /// Null in a new IapSession.
    /// </summary>
    public List<bool> itemPurchaseList;
    public bool isVideoBtnTapped, isGetVideoReward;
}

public class TipSession
{
    public int tipOrder, coinEarn;
}

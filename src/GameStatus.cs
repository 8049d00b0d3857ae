/// <summary>
/// Shared state of the running game. Apart from the properties read from the save, every launch
/// starts from these values.
/// </summary>
public static class GameStatus
{
    /// <summary>
    /// Each launch starts from these flags. Some have fixed roles in the code shown. isFail makes
    /// Knife.OnTriggerEnter2D ignore every hit, and MissionBase.ResetWhenMissionEnd treats it as
    /// the mission's end. isMenuShowing is overwritten every frame by Menu.Update from menuImg[1],
    /// so a direct write lasts one frame at most. enableStore is cleared by Mission.StartMission
    /// and set again when a mission ends. isTopFail is set when a top knife lands on a stuck knife.
    /// </summary>
    public static bool activeTipTimer = false,
                       canEndWormAnimation = false,
                       canJudge = false,
                       canOpenStore = true,
                       canPostDataWhenGaming = true,
                       canRevive = true,
                       canRotate = false,
                       canShare = true,
                       canShot = true,
                       canShotLight = true,
                       canShowCoinEnterAnimation = true,
                       canShowInterstitial = true,
                       canShowWorm = false,
                       canSkipBossRibbon = true,
                       canSkipIntro = false,
                       canSkipStoreTutorial = true,
                       canSkipTip = false,
                       canTiming = false,
                       enableStore = true,
                       isBannerShowing = false,
                       isBossRewardShowing = false,
                       isBossStage = false,
                       isFail = false,
                       isHomeShowing = false,
                       isIntroShowing = false,
                       isMenuCallHome = false,
                       isMenuShowing = false,
                       isPause = false,
                       isRevive = false,
                       isSharePhotoShowing = false,
                       isSkipping = false,
                       isSomeIntroShowing = false,
                       isSuccess = false,
                       isTimeUp = false,
                       isTopFail = false,
                       startInCW = false;

    /// <summary>
    /// 0 is the story; 1 and up is the running mission, as an index into missionParamList.
    /// </summary>
    public static int nowMission = 0,
                      missionStageOrder = 0,
                      missionTotalKnifePoked = 0,
                      nowBgColorOrder = 0,
                      nowBossRewardKnifeFrameOrder = 0,
                      nowKnifePoked = 0,
                      nowKnifeShoted = 0,
                      nowTipOrder = 0,
                      prevInterstitialShowTime = 0,
                      skipCost = 50,
                      totalLeftKnife = 0;

    /// <summary>
    /// This field is read and written only through nowKnifeLeft, so every change passes the story's
    /// label update.
    /// </summary>
    private static int _nowKnifeLeft;

    /// <summary>
    /// Knives left to throw; in the story the count shows in leftCountText.
    /// </summary>
    public static int nowKnifeLeft
    {
        get { return _nowKnifeLeft; }
        set
        {
            _nowKnifeLeft = value;
            // Only the story refreshes leftCountText. In a mission (nowMission of 1 or more) the
            // count changes but the label keeps its last text. In the story the write needs
            // GameScene.view to be set.
            if (nowMission == 0)
            {
                GameScene.view.leftCountText.text = value.ToString();
            }
        }
    }

    /// <summary>
    /// The knife set and its colour follow the saved knife order, three colours a set.
    /// </summary>
    public static int nowKnifeType
    {
        // The saved order counts colours across sets. Order 7 gives type 7 / 3 = 2 and colour 7 %
        // 3 = 1, so orders 6, 7 and 8 are the three colours of set 2.
        get { return TechMgr.Datastore.GameDb.nowKnifeOrder / 3; }
    }
    public static int nowKnifeColor
    {
        get { return TechMgr.Datastore.GameDb.nowKnifeOrder % 3; }
    }

    /// <summary>
    /// The value is held in the save as a float. Knife.FillGift adds one per stuck knife and
    /// divides it by giftPokeGoal for the bar: 3 pokes toward a goal of 10 fill 0.3 of it.
    /// </summary>
    public static float giftKnifePoke
    {
        get { return TechMgr.Datastore.GameDb.giftKnifePoke; }
        set { TechMgr.Datastore.GameDb.giftKnifePoke = value; }
    }

    /// <summary>
    /// The sign of nowRotateSpeed is the spin's direction. Knife.Stick compares its size with
    /// nowRotateMaxSpeed: with a max of 120 and shotSpeedChange 0.5, a throw at -120 sets -60, and
    /// the next throw sets -120 again. nowShotTime is the flight time, in seconds, that StartShot
    /// gives a knife.
    /// </summary>
    public static float nowRotateMaxSpeed = 0f,
                        nowRotateMinSpeed = 0f,
                        nowRotateSpeed = 0f,
                        nowShotTime = 0.2f;

    public static string videoRewardType = string.Empty;
    public static CoinRewardType coinRewardType = CoinRewardType.Normal;
    public static NoticeTag noticeTag = NoticeTag.Select;
}

public enum CoinRewardType
{
    Normal,
    Worm
}

public enum NoticeTag
{
    Select,
    Skip
}

public enum NowStoreTag
{
    Fruit,
    Knife,
    Wall
}

using UnityEngine;

/// <summary>
/// The level menu. menuImg[0] shows while it is closed and menuImg[1] while it is open; a tap on
/// the screen closes it (GameController.TapScreen). While it shows, stage setups wait for it.
/// </summary>
public class Menu : MonoBehaviour
{
    public static Menu instance;

    public GameObject[] menuImg;
    public RectTransform menuRect;

    void Awake()
    {
        instance = this;
        menuImg[1].SetActive(false);
    }

    void Update()
    {
        GameStatus.isMenuShowing = menuImg[1].activeSelf;
    }

    public void OnMenuBtnDown()
    {
        if (menuImg[1].activeSelf)
        {
            return;
        }
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        Scenes.ScreenLock(true);
        GameScene.view.skipGroup.coinText.text = "x" + GameStatus.skipCost;
        LeanTween.moveX(menuRect, 0f, 0.5f)
            .setEase(LeanTweenType.easeInOutSine)
            .setOnComplete(() => { Scenes.ScreenLock(false); });
        menuImg[0].SetActive(false);
        menuImg[1].SetActive(true);
    }

    /// <summary>
    /// Pays skipCost coins and goes on to the next stage as a clear would; in a mission, as its
    /// next fruit button does.
    /// </summary>
    public void OnSkipBtnDown()
    {
        if (GameScene.model.coinHoldCount < GameStatus.skipCost)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
            return;
        }
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.coinHoldCount -= GameStatus.skipCost;
        GameStatus.isSkipping = true;
        Close();
        if (GameStatus.nowMission == 0)
        {
            GameScene.model.StartCoroutine("StageChangeIE", true);
        }
        else
        {
            GameScene.model.StartCoroutine("Success", false);
        }
    }

    /// <summary>
    /// Rebuilds a stage already reached; it starts once the menu closes. level is 1-based.
    /// </summary>
    public void OnLevelBtnDown(int level)
    {
        if (level < 1 || level - 1 > TechMgr.Datastore.GameDb.highestStageOrderStay)
        {
            return;
        }
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.nowStageOrder = level - 1;
        GameScene.model.StartCoroutine("StageChangeIE", false);
    }

    public void OnHomeBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameStatus.isMenuCallHome = true;
        Close();
        Scenes.instance.PopupScene<HomeScene>();
    }

    void Close()
    {
        if (menuImg[1].activeSelf)
        {
            GameScene.ctrl.TapScreen();
        }
    }
}

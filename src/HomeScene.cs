/*
 * Runs the home screen shown over the game. Start clears any running mission when nowMission is
 * nonzero, then skins the background, target and title colours from the saved wall and fruit
 * choices, and launches StartAnime. StartAnime plays the title intro and then either runs
 * StartGame at once (when appOpenCount is above 3 and isMenuCallHome is false) or enables tapping
 * and loops the hand hint. While tapping is enabled, dragging turns the target preview toward the
 * pointer and releasing starts StartGame. StartGame spins the preview, matches the rotation
 * direction to the drag, animates titles and knives into place, resumes the model and closes this
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeScene : BaseScene
{
    public GameObject tapPanel;

    public GameObject title_Knife;

    public GameObject title_Fruit;

    public GameObject title_VS;

    public GameObject melon;

    public Transform melonChildTransform;

    public GameObject tapHint;

    public GameObject handShadow;

    public GameObject hand;

    /// <summary>
    /// Set true only on StartAnime's tap-prompt path, so OnPointerDrag and OnPointerUp do nothing
    /// during the intro or when the game auto-starts.
    /// </summary>
    private bool canTap;

    private Vector3 firstPos;

    private Vector3 newPos;

    /// <summary>
    /// Last drag angle in degrees. It starts at 50, so a game that starts without a drag spins in
    /// the positive direction.
    /// </summary>
    private float rotateValue = 50f;

    /// <summary>
    /// Local Y of the stage text, saved in StartGame before the text is pushed 500 units up so it
    /// can slide back; stageNumberY does the same for the number.
    /// </summary>
    private float stageTextY;

    private float stageNumberY;

    /// <summary>
    /// Cached once and yielded by StartAnime instead of allocating a new instance.
    /// </summary>
    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Reads and writes go straight to GameScene.model, so StartGame moves the model's own knife
    /// objects.
    /// </summary>
    private List<GameObject> newKnife
    {
        get
        {
            return GameScene.model.newKnife;
        }
        set
        {
            GameScene.model.newKnife = value;
        }
    }

    /// <summary>
    /// Paired with newKnife by index: StartGame loops over newKnife.Count and uses the same index
    /// here, so this list needs at least as many entries.
    /// </summary>
    private List<GameObject> newShadow
    {
        get
        {
            return GameScene.model.newShadow;
        }
        set
        {
            GameScene.model.newShadow = value;
        }
    }

    private void Start()
    {
        // A nonzero mission means one was in progress. Its coroutines and tweens are stopped, the
        // mission object is reset and its UI hidden, and the store is re-enabled.
        if (GameStatus.nowMission != 0)
        {
            GameScene.main.StopAllCoroutines();
            if (GameScene.main.extraKnife != null)
            {
                LeanTween.cancel(GameScene.main.extraKnife);
            }
            if (GameScene.view.leftKnifeTempGroup.gameObject != null)
            {
                LeanTween.cancel(GameScene.view.leftKnifeTempGroup.gameObject);
            }
            if (GameScene.view.nextFruitBtn != null)
            {
                LeanTween.cancel(GameScene.view.nextFruitBtn);
            }
            if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
            {
                OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().ResetWhenMissionEnd();
            }
            GameScene.view.totalLeftKnifeImageGroup.SetActive(false);
            GameScene.view.nextFruitBtn.SetActive(false);
            GameStatus.enableStore = true;
            GameScene.view.ActiveStoreUI(isActive: true);
            if (GameScene.view.darkModeMask.activeSelf)
            {
                GameScene.view.darkModeMask.SetActive(false);
            }
            // Cleared before StageChangeIE starts, so the coroutine's first step, which runs
            // inside StartCoroutine, already sees mission 0.
            GameStatus.nowMission = 0;
            GameScene.model.StartCoroutine("StageChangeIE", false);
        }
        // Wall order 0 gives a plain green panel with no sprite. Any positive order uses that wall
        // sprite, tinted white so it shows unchanged.
        if (TechMgr.Datastore.GameDb.nowWallOrder > 0)
        {
            tapPanel.GetComponent<Image>().sprite = GameScene.view.wallSetList[TechMgr.Datastore.GameDb.nowWallOrder];
            tapPanel.GetComponent<Image>().color = Color.white;
        }
        else
        {
            tapPanel.GetComponent<Image>().sprite = null;
            tapPanel.GetComponent<Image>().color = Scenes.BgColor.green;
        }
        // Falls back to the first target's shadow sprite when the chosen fruit has none. The main
        // sprite set below has no such fallback.
        if (GameScene.view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].shadowSprite != null)
        {
            melon.GetComponent<Image>().sprite = GameScene.view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].shadowSprite;
        }
        else
        {
            melon.GetComponent<Image>().sprite = GameScene.view.targetSetList[0].shadowSprite;
        }
        melonChildTransform.GetComponent<Image>().sprite = GameScene.view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].mainSprite;
        // wallItemList is read one entry past nowWallOrder, so wall 0 reads entry 1. Light walls
        // get near-black (0.1) titles and hint for contrast, and all others get white.
        if (OGTuner.globalParam.wallItemList[TechMgr.Datastore.GameDb.nowWallOrder + 1].isLight)
        {
            title_Knife.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            title_Fruit.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            title_VS.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            tapHint.GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
        }
        else
        {
            title_Knife.GetComponent<Image>().color = Color.white;
            title_Fruit.GetComponent<Image>().color = Color.white;
            title_VS.GetComponent<Image>().color = Color.white;
            tapHint.GetComponent<Text>().color = Color.white;
        }
        // The hint and hand stay hidden until StartAnime's tap path. The melon's alpha is set to 0
        // so it can fade in.
        tapHint.SetActive(value: false);
        handShadow.SetActive(value: false);
        melon.GetComponent<Image>().color = new Color(0.12156863f, 0.12156863f, 0.12156863f, 0f);
        StartCoroutine("StartAnime");
    }

    private IEnumerator StartAnime()
    {
        // Rotation and timing stay off until StartGame turns rotation back on, so the game
        // underneath cannot act while the home screen shows.
        GameStatus.isHomeShowing = true;
        GameStatus.canRotate = false;
        GameStatus.canTiming = false;
        yield return waitForEndOfFrame;
        yield return new WaitForSeconds(0.25f);
        // Each title fades to full alpha while overshooting to scale 1.2 over 0.5s, then settles
        // to 1 in 0.2s. The Knife title starts first, Fruit 0.1s later and VS 0.25s after Fruit.
        LeanTween.alpha(title_Knife.GetComponent<RectTransform>(), 1f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(title_Knife, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.scale(title_Knife, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(title_Fruit.GetComponent<RectTransform>(), 1f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(title_Fruit, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.scale(title_Fruit, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });
        yield return new WaitForSeconds(0.25f);
        LeanTween.alpha(title_VS.GetComponent<RectTransform>(), 1f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(title_VS, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.scale(title_VS, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });
        // The melon fades only to 63/255 alpha and grows to 1.6. When its child finishes fading
        // in, the melon shrinks back to 1.3.
        LeanTween.alpha(melon.GetComponent<RectTransform>(), 63f / 255f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(melon, new Vector3(1.6f, 1.6f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.alpha(melon.transform.GetChild(0).GetComponent<RectTransform>(), 1f, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.scale(melon, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });
        // Loops forever (-1) between full and half text alpha. The hint is still inactive here, so
        // the pulse only shows once it is enabled below.
        LeanTween.textAlpha(tapHint.GetComponent<RectTransform>(), 0.5f, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
        // Gives the VS and melon tweens time to finish; the whole intro is about 1.3s plus one
        // frame.
        yield return new WaitForSeconds(0.7f);
        // Returning players (more than 3 app opens) skip the tap prompt unless the menu opened
        // this screen. isMenuCallHome is cleared only on the prompt path.
        if (TechMgr.Datastore.GameDb.appOpenCount > 3 && !GameStatus.isMenuCallHome)
        {
            StartCoroutine("StartGame");
            yield break;
        }
        GameStatus.isMenuCallHome = false;
        canTap = true;
        tapHint.SetActive(value: true);
        StartCoroutine("HandAnimation");
    }

    private IEnumerator HandAnimation()
    {
        handShadow.SetActive(value: true);
        // Start positions are captured once, so every loop restarts the hint from the same spot.
        Vector3 handShadowV3 = handShadow.transform.position;
        Vector3 handV3 = hand.transform.position;
        while (true)
        {
            handShadow.transform.position = handShadowV3;
            // The hand starts 0.4 left and 0.6 up and eases onto its rest point in 0.5s.
            hand.transform.position = new Vector3(handV3.x - 0.4f, handV3.y + 0.6f, 0f);
            LeanTween.move(hand, handV3, 0.5f).setEase(LeanTweenType.easeInSine);
            yield return new WaitForSeconds(0.5f);
            // X and Y move 5 units with different easings, so the shadow follows a curve. The 1s
            // wait covers the 0.5s move plus a 0.5s pause.
            LeanTween.moveX(handShadow, handShadowV3.x - 5f, 0.5f).setEase(LeanTweenType.easeInQuad);
            LeanTween.moveY(handShadow, handShadowV3.y - 5f, 0.5f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Resets the melon to fully transparent on each press.
    /// </summary>
    public void OnPointDown()
    {
        melon.GetComponent<Image>().color = new Color(0.12156863f, 0.12156863f, 0.12156863f, 0f);
    }

    public void OnPointerUp()
    {
        if (canTap)
        {
            StartCoroutine("StartGame");
        }
    }

    public void OnPointerDrag()
    {
        if (canTap)
        {
            // The angle is measured from the world origin. 57.29578 converts radians to degrees,
            // so a pointer at world (1, 1) gives 45.
            newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            rotateValue = Mathf.Atan2(newPos.y, newPos.x) * 57.29578f;
            melonChildTransform.rotation = Quaternion.Euler(0f, 0f, rotateValue);
        }
    }

    private IEnumerator StartGame()
    {
        tapHint.SetActive(value: false);
        handShadow.SetActive(value: false);
        melon.GetComponent<Image>().color = new Color(0.12156863f, 0.12156863f, 0.12156863f, 0f);
        StopCoroutine("HandAnimation");
        // Input stays locked for the whole sequence until the unlock near the end.
        Scenes.ScreenLock(true);
        // The sign of rotateValue picks the spin direction. For example, -30 gives -1000 + -150 =
        // -1150 degrees over 1.6s.
        LeanTween.rotateZ(melonChildTransform.gameObject, ((rotateValue > 0f) ? 1000 : (-1000)) + rotateValue * 5f, 1.6f).setEase(LeanTweenType.easeOutSine);
        // When the stored speed's sign disagrees with the drag, the speed and the three clock
        // fills are flipped together so they stay consistent. An angle of exactly 0 leaves them
        // unchanged.
        if ((MainGame.nowRotateSpeed < 0f && rotateValue > 0f) || (MainGame.nowRotateSpeed > 0f && rotateValue < 0f))
        {
            MainGame.nowRotateSpeed *= -1f;
            GameScene.view.clockGroup.rotateImg.fillClockwise = !GameScene.view.clockGroup.rotateImg.fillClockwise;
            GameScene.view.clockGroup.speedImg.fillClockwise = !GameScene.view.clockGroup.speedImg.fillClockwise;
            GameScene.view.clockGroup.speedImg2.fillClockwise = !GameScene.view.clockGroup.speedImg2.fillClockwise;
        }
        yield return new WaitForSeconds(0.4f);
        GameStatus.canRotate = true;
        // The melon shrinks to the stage's target size and moves onto the real target while the
        // titles dip.
        LeanTween.scale(melon, new Vector3(OGTuner.stageParam[TechMgr.Datastore.GameDb.nowStageOrder].targetSize, OGTuner.stageParam[TechMgr.Datastore.GameDb.nowStageOrder].targetSize, 1f), 0.4f);
        LeanTween.move(melon, GameScene.view.targetGroup.target.transform.position, 0.4f);
        // Each title dips 20 or 30 units first, then the completion callback throws all three 800
        // units up.
        LeanTween.moveLocalY(title_Knife, title_Knife.transform.localPosition.y - 20f, 0.2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalY(title_VS, title_VS.transform.localPosition.y - 20f, 0.2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalY(title_Fruit, title_Fruit.transform.localPosition.y - 30f, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.moveLocalY(title_Knife, title_Knife.transform.localPosition.y + 800f, 0.35f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocalY(title_Fruit, title_Knife.transform.localPosition.y + 800f, 0.4f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocalY(title_VS, title_VS.transform.localPosition.y + 800f, 0.4f).setEase(LeanTweenType.easeInSine);
        });
        // Knives and shadows are pushed out to 5 times their local offset so the later loop can
        // fly them back by dividing by 5.
        for (int j = 0; j < newKnife.Count; j++)
        {
            newKnife[j].transform.localPosition = new Vector3(newKnife[j].transform.localPosition.x * 5f, newKnife[j].transform.localPosition.y * 5f, 1f);
            newShadow[j].transform.localPosition = new Vector3(newShadow[j].transform.localPosition.x * 5f, newShadow[j].transform.localPosition.y * 5f, 1f);
        }
        GameScene.view.playerGroup_HandShadow.transform.position = new Vector3(GameScene.view.playerGroup_HandShadow.transform.position.x, GameScene.view.playerKnife.transform.position.y, GameScene.view.playerKnife.transform.position.z);
        // Parks the player group below the screen. For example, a 1920-pixel-high screen gives y =
        // -9.6.
        GameScene.view.playerGroup.transform.position = new Vector3(0f, -Screen.height / 200f, 0f);
        yield return new WaitForSeconds(0.4f);
        LeanTween.delayedCall(0.1f, (Action)delegate
        {
            Scenes.ScreenFlash(0.5f, false, true);
        });
        LeanTween.alpha(tapPanel.GetComponent<RectTransform>(), 0f, 0.5f);
        // Saved here and reused later, since the stage text and number are raised 500 units now
        // and slid back after the fade.
        stageTextY = GameScene.view.stageTextObj.transform.localPosition.y;
        stageNumberY = GameScene.view.stageNumber.transform.localPosition.y;
        GameScene.view.stageTextObj.transform.localPosition = new Vector3(0f, stageTextY + 500f, 0f);
        GameScene.view.stageNumber.transform.localPosition = new Vector3(0f, stageNumberY + 500f, 0f);
        LeanTween.alpha(melon.GetComponent<RectTransform>(), 0f, 0.5f);
        LeanTween.alpha(melon.transform.GetChild(0).GetComponent<RectTransform>(), 0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        LeanTween.moveLocalY(GameScene.view.stageTextObj, stageTextY, 0.4f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalY(GameScene.view.stageNumber, stageNumberY, 0.4f).setEase(LeanTweenType.easeOutSine);
        // The target's position is saved because the per-knife shakes move it, and it is restored
        // after the knives land.
        Vector3 targetTmpV3 = GameScene.view.targetGroup.imgGroup.transform.position;
        for (int i = 0; i < newKnife.Count; i++)
        {
            // Knives start 0.075s apart, each taking 0.25s. When a shadow arrives, a poke sound
            // plays and the target shakes.
            yield return new WaitForSeconds(0.075f);
            LeanTween.moveLocal(newKnife[i], new Vector3(newKnife[i].transform.localPosition.x / 5f, newKnife[i].transform.localPosition.y / 5f, 0f), 0.25f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocal(newShadow[i], new Vector3(newShadow[i].transform.localPosition.x / 5f, newShadow[i].transform.localPosition.y / 5f, 0f), 0.25f).setEase(LeanTweenType.easeInSine).setOnComplete((Action)delegate
            {
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Poke);
                GameScene.view.ShakeOnce(GameScene.view.targetGroup.imgGroup, 2f, 0.02f);
            });
        }
        GameScene.view.playerGroup_HandShadow.SetActive(value: true);
        Vector3 handTmpV3 = GameScene.view.playerGroup_HandShadow.transform.position;
        // The player group rises to y 0 first; only then does the hand shadow return to the Y it
        // had before.
        LeanTween.moveY(GameScene.view.playerGroup, 0f, 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
        {
            LeanTween.moveY(GameScene.view.playerGroup_HandShadow, handTmpV3.y, 0.6f).setEase(LeanTweenType.easeInSine);
        });
        yield return new WaitForSeconds(0.5f);
        GameScene.view.targetGroup.imgGroup.transform.position = targetTmpV3;
        yield return new WaitForSeconds(0.6f);
        // Cleanup runs after the last tweens, about 1.1s after the knives start. The screen is
        // unlocked, the home flag is cleared, the model resumes, the hand shadow goes back to its
        // place, and this scene closes.
        GameScene.view.playerGroup_HandShadow.SetActive(value: false);
        Scenes.ScreenLock(false);
        GameStatus.isHomeShowing = false;
        GameScene.model.ResumeAll();
        GameScene.view.playerGroup_HandShadow.transform.position = handTmpV3;
        Scenes.instance.CloseScene<HomeScene>();
    }
}

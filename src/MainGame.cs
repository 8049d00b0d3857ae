/*
 * Runs the spinning target during a stage. Init reads the current stage or mission parameters
 * (nowParam), sets the starting spin speed, and restarts the timed coroutines for direction
 * reversal, speed switching, countdown, hiding knives and knives dropped from above. Update turns
 * the target every frame and, when no timed switch is set, swings the speed between its limits.
 * Shot throws one knife, and ShotTopKnife drops knives from above. Nearly all state lives in the
 * static GameStatus and in GameScene.view and GameScene.model, so other classes can read and
 * change it between these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainGame : MonoBehaviour
{
    #region references
    /// <summary>
    /// Chosen again on every read: when nowMission is 0 it is the regular stage at nowStageOrder,
    /// otherwise the mission's stage at missionStageOrder, so a change to those indexes takes
    /// effect at once.
    /// </summary>
    private StageParameters nowParam
    {
        get { return GameStatus.nowMission == 0 ?
            OGTuner.stageParam[GameScene.model.nowStageOrder] :
            OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList[GameStatus.missionStageOrder]; }
    }
    private float maxRotateSpeed
    {
        get { return GameStatus.nowRotateMaxSpeed; }
        set { GameStatus.nowRotateMaxSpeed = value; }
    }
    private float minRotateSpeed
    {
        get { return GameStatus.nowRotateMinSpeed; }
        set { GameStatus.nowRotateMinSpeed = value; }
    }
    private GameView.TargetGroup targetGroup
    {
        get { return GameScene.view.targetGroup; }
        set { GameScene.view.targetGroup = value; }
    }
    private List<StageData> stageDataList
    {
        get { return TechMgr.Datastore.GameDb.stageDataList; }
        set { TechMgr.Datastore.GameDb.stageDataList = value; }
    }
    /// <summary>
    /// Its sign sets the spin direction. Update turns by this value, and a clockwise start
    /// (startInCW) negates it.
    /// </summary>
    public static float nowRotateSpeed
    {
        get { return GameStatus.nowRotateSpeed; }
        set { GameStatus.nowRotateSpeed = value; }
    }
    private int nowStageOrder
    {
        get { return GameScene.model.nowStageOrder; }
    }
    private int _timeCount;
    /// <summary>
    /// Setting this also updates the on-screen text, but only on stages with a timer.
    /// </summary>
    private int TimeCount
    {
        get
        {
            return _timeCount;
        }
        set
        {
            _timeCount = value;

            if(nowParam.timer != 0)
            {
                GameScene.view.timerText.text = "Time:" + _timeCount;
                // Failure starts only when the count reaches exactly 0 with knives still left. If
                // no knives are left, reaching 0 does nothing.
                if(_timeCount == 0 && GameStatus.nowKnifeLeft != 0)
                {
                    GameStatus.isTimeUp = true;
                    // The Shot is stopped first so no knife can still be thrown once Fail
                    // has started.
                    GameScene.main.StopCoroutine("Shot");
                    GameScene.model.StartCoroutine("Fail");
                }
            }
        }
    }
    /// <summary>
    /// Amount added to or taken from the speed on each frame of Update's oscillation. It is
    /// computed in Init.
    /// </summary>
    private float rotateSpeedStep;
    private GameView.ClockGroup clockGroup
    {
        get { return GameScene.view.clockGroup; }
        set { GameScene.view.clockGroup = value; }
    }
    /// <summary>
    /// Count used by ShotExtraKnife. A negative start value never reaches 0 because only positive
    /// counts are decremented, so the drops never end.
    /// </summary>
    private int extraKnifeLeft;
    #endregion
    
    /// <summary>
    /// Gathers every object this class starts a LeanTween on, and may hold the same object more
    /// than once. Init replaces it with an empty list.
    /// </summary>
    public List<GameObject> leanTweenObjList = new List<GameObject>();
    /// <summary>
    /// Holds the most recent knife made by ShotTopKnife.
    /// </summary>
    public GameObject extraKnife;

    public void Init()
    {
        leanTweenObjList = new List<GameObject>();

        // The starting speed is whichever limit has the smaller magnitude, with its sign kept. For
        // example, min 60 and max -100 gives 60, and a clockwise start turns that into -60.
        if (Mathf.Abs(nowParam.rotateSpeedMin) < Mathf.Abs(nowParam.rotateSpeedMax))
        {
            GameStatus.nowRotateSpeed = nowParam.rotateSpeedMin;
        }
        else
        {
            GameStatus.nowRotateSpeed = nowParam.rotateSpeedMax;
        }
        if (GameStatus.startInCW) { GameStatus.nowRotateSpeed *= -1; }
        // Fail-based slowdown applies only to regular stages that drop no extra knives.
        if (GameStatus.nowMission == 0 && nowParam.extraKnife == 0) { RubberBanding(); }
        // Example: min 100 and max 300 give 0.01 × 400 / 8 = 0.5 per frame.
        rotateSpeedStep = 0.01f * (Mathf.Abs(nowParam.rotateSpeedMax) + Mathf.Abs(nowParam.rotateSpeedMin)) / 8;
        maxRotateSpeed = nowParam.rotateSpeedMax;
        minRotateSpeed = nowParam.rotateSpeedMin;

        // Each coroutine is stopped by name before it is restarted, so calling Init again never
        // leaves two copies running. A zero parameter leaves that feature off.
        StopCoroutine("RotateReverse");
        if (nowParam.reverseTime != 0f)
        {
            StartCoroutine("RotateReverse");
        }
        StopCoroutine("RotateSpeedSwitch");
        if (nowParam.speedSwitchTime != 0f)
        {
            StartCoroutine("RotateSpeedSwitch");
        }

        // Cleared before the timer starts, because TimeCount sets it when the count runs out.
        GameStatus.isTimeUp = false;
        StopCoroutine("Timer");
        if (nowParam.timer != 0)
        {
            StartCoroutine("Timer");
        }
        else
        {
            GameScene.view.timerText.gameObject.SetActive(false);
        }

        StopCoroutine("ShowHide");
        if(nowParam.showingTime != 0f)
        {
            StartCoroutine("ShowHide");
        }
        StopCoroutine("ShotExtraKnife");
        if(nowParam.extraKnifeTime != 0f)
        {
            StartCoroutine("ShotExtraKnife");
        }
    }

    /// <summary>
    /// Scales the current, max and min speeds by a factor from this stage's fail count and its
    /// index. Four or fewer fails give 1.0. Five give 0.98, and each further fail takes 0.02 more,
    /// down to 0.70 from 19 fails on.
    /// </summary>
    void RubberBanding()
    {
        float multiple = 0.01f;
        if (stageDataList[nowStageOrder].failCount > 4)
        {
            switch (stageDataList[nowStageOrder].failCount)
            {
                case 5: multiple *= 98f; break;
                case 6: multiple *= 96f; break;
                case 7: multiple *= 94f; break;
                case 8: multiple *= 92f; break;
                case 9: multiple *= 90f; break;
                case 10: multiple *= 88f; break;
                case 11: multiple *= 86f; break;
                case 12: multiple *= 84f; break;
                case 13: multiple *= 82f; break;
                case 14: multiple *= 80f; break;
                case 15: multiple *= 78f; break;
                case 16: multiple *= 76f; break;
                case 17: multiple *= 74f; break;
                case 18: multiple *= 72f; break;
                default: multiple *= 70f; break;
            }

        }
        else
        {
            multiple *= 100f;
        }
        // Adds 10% per full hundred stages. Stage 250 gives Floor(2.5) = 2, so ×1.2; with 7 fails
        // the total is 0.94 × 1.2 = 1.128.
        multiple *= 1 + Mathf.Floor(nowStageOrder / 100f) * 0.1f;
        nowRotateSpeed *= multiple;
        maxRotateSpeed *= multiple;
        minRotateSpeed *= multiple;
    }

    /// <summary>
    /// Holds Update's current swing direction between frames.
    /// </summary>
    bool speedSwitch = true;
    void Update()
    {
        if (GameStatus.canRotate)
        {
            // Oscillates only when there is no timed speed switch, no shotSpeedChange, and the two
            // limits differ.
            if(nowParam.speedSwitchTime == 0 && nowParam.shotSpeedChange == 0 && maxRotateSpeed != minRotateSpeed)
            {
                // speedSwitch true means speed is moving toward maxRotateSpeed. False means it is
                // moving toward -minRotateSpeed. A clockwise start mirrors both: toward
                // -maxRotateSpeed, then minRotateSpeed.
                if (speedSwitch)
                {
                    if (!GameStatus.startInCW)
                    {
                        // The step is added once per frame and not scaled by deltaTime, and the
                        // bound is checked before stepping, so the speed can pass the limit by up
                        // to one step before the direction flips.
                        if (nowRotateSpeed < maxRotateSpeed)
                        {
                            nowRotateSpeed += rotateSpeedStep;
                        }
                        else
                        {
                            speedSwitch = false;
                        }
                    }
                    else
                    {
                        if (nowRotateSpeed > -maxRotateSpeed)
                        {
                            nowRotateSpeed -= rotateSpeedStep;
                        }
                        else
                        {
                            speedSwitch = false;
                        }
                    }
                }
                else
                {
                    if (!GameStatus.startInCW)
                    {
                        if (nowRotateSpeed > -minRotateSpeed)
                        {
                            nowRotateSpeed -= rotateSpeedStep;
                        }
                        else
                        {
                            speedSwitch = true;
                        }
                    }
                    else
                    {
                        if (nowRotateSpeed < minRotateSpeed)
                        {
                            nowRotateSpeed += rotateSpeedStep;
                        }
                        else
                        {
                            speedSwitch = true;
                        }
                    }
                }
            }
            // Turns the target by speed × deltaTime × 0.48 degrees; speed 100 at 60 fps gives 0.8°
            // per frame. The shadow group copies the rotation afterwards so it stays aligned.
            targetGroup.target.transform.Rotate(0, 0, nowRotateSpeed * Time.deltaTime * 0.48f);
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.target.transform.rotation;
        }
    }

    #region action
    /// <summary>
    /// One cached instruction, reused by every coroutine here, that waits until the game is
    /// unpaused.
    /// </summary>
    WaitWhile waitWhilePause = new WaitWhile(() => GameStatus.isPause);
    /// <summary>
    /// Waits for the menu to close, then counts down one second at a time. It counts only while the
    /// target spins and canTiming is set; while the speed is 0 it checks again every 0.1 s. A
    /// revive keeps the count it had, and each decrement goes through TimeCount, which starts the
    /// failure at 0.
    /// </summary>
    IEnumerator Timer()
    {

        yield return new WaitUntil(() => !GameStatus.isMenuShowing);
        GameScene.view.timerText.gameObject.SetActive(true);
        if (!GameStatus.isRevive) { TimeCount = nowParam.timer; }
        while (TimeCount > 0)
        {
            yield return waitWhilePause;
            if (nowRotateSpeed != 0)
            {
                yield return WaitFor.s1;
                if (GameStatus.canTiming)
                {
                    TimeCount--;
                }
            }
            else
            {
                yield return WaitFor.s0_1;
            }
        }
    }
    /// <summary>
    /// Regular stages launch a copy of the waiting player knife, while mission stages launch the
    /// first object in leftKnifeObjList. In both cases canShot comes back after 0.05 s, and the
    /// next knife shows 0.05 s later if any are left.
    /// </summary>
    IEnumerator Shot()
    {
        if (GameStatus.nowMission == 0)
        {
            // Restarted on every throw, so canOpenStore stays false until 0.2 s after the latest
            // one.
            StopCoroutine("CanOpenStoreTimer");
            StartCoroutine("CanOpenStoreTimer");

            GameStatus.nowKnifeLeft--;
            // The waiting knife itself stays in place and is hidden; only the copy flies.
            GameScene.model.lastUsedKnife = Instantiate(GameScene.view.playerKnife, GameScene.view.tempGroup);
            GameScene.view.playerKnife.SetActive(false);
            GameScene.view.playerKnifeStaticShadow.SetActive(false);
            Knife knifeCloneScript = GameScene.model.lastUsedKnife.GetComponent<Knife>();
            knifeCloneScript.StartShot();
            Rigidbody2D knifeCloneRigid = GameScene.model.lastUsedKnife.GetComponent<Rigidbody2D>();
            // Turning on simulation with a Dynamic body passes the copy to 2D physics.
            knifeCloneRigid.simulated = true;
            knifeCloneRigid.bodyType = RigidbodyType2D.Dynamic;
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Shot);

            if (nowParam.shotTop)
            {
                // Drops a second knife from as far above the target as the player knife is below
                // it, rounded down. For example, target y 2 and knife y -3.5 give 2 + Floor(5.5) =
                // 7.
                ShotTopKnife(GameStatus.nowShotTime * 1.25f, (GameScene.view.targetGroup.target.transform.position.y + Mathf.Floor(GameScene.view.targetGroup.target.transform.position.y - GameScene.view.playerKnife.transform.position.y)));
            }
            yield return WaitFor.s0_05;
            GameStatus.canShot = true;

            yield return WaitFor.s0_05;
            if(GameStatus.nowKnifeLeft > 0)
            {
                GameScene.view.playerKnife.SetActive(true);
                GameScene.view.playerKnifeStaticShadow.SetActive(true);
            }
        }
        else
        {
            // knifeLeft 0 means no limit. Once the limit is reached, no knife is thrown, but
            // canShot is still restored.
            if (nowParam.knifeLeft == 0 || (nowParam.knifeLeft > 0 && GameStatus.nowKnifeShoted < nowParam.knifeLeft))
            {
                GameStatus.nowKnifeLeft--;
                GameStatus.totalLeftKnife--;
                GameScene.model.leftKnifeObjList[0].SetActive(true);
                GameScene.model.lastUsedKnife = GameScene.model.leftKnifeObjList[0];
                GameScene.model.lastUsedKnife.transform.SetParent(GameScene.view.tempGroup.transform);
                // Removed only after it is reparented and stored, so index 0 now points at the
                // next waiting knife, which is the one shown below.
                GameScene.model.leftKnifeObjList.RemoveAt(0);
                if (OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj != null)
                {
                    // The mission's object, when set, is told which knife was just thrown.
                    OGTuner.globalParam.missionParamList[GameStatus.nowMission].obj.GetComponent<MissionBase>().OnKnifeShot(GameScene.model.lastUsedKnife);
                }
                GameScene.view.playerKnife.SetActive(false);
                GameScene.view.playerKnifeStaticShadow.SetActive(false);

                Knife knifeCloneScript = GameScene.model.lastUsedKnife.GetComponent<Knife>();
                knifeCloneScript.StartShot();
                Rigidbody2D knifeCloneRigid = GameScene.model.lastUsedKnife.GetComponent<Rigidbody2D>();
                knifeCloneRigid.simulated = true;
                knifeCloneRigid.bodyType = RigidbodyType2D.Dynamic;
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Shot);

                if (nowParam.shotTop)
                {
                    ShotTopKnife(GameStatus.nowShotTime * 1.25f, (GameScene.view.targetGroup.target.transform.position.y + Mathf.Floor(GameScene.view.targetGroup.target.transform.position.y - GameScene.view.playerKnife.transform.position.y)));
                }
                GameStatus.nowKnifeShoted++;

                yield return WaitFor.s0_05;
            }
            GameStatus.canShot = true;
            yield return WaitFor.s0_05;
            if (GameStatus.totalLeftKnife > 0)
            {
                GameScene.model.leftKnifeObjList[0].SetActive(true);
                GameScene.view.playerKnifeStaticShadow.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Blocks opening the store for 0.2 s after a throw.
    /// </summary>
    IEnumerator CanOpenStoreTimer()
    {
        GameStatus.canOpenStore = false;
        yield return new WaitForSeconds(0.2f);
        GameStatus.canOpenStore = true;
    }
    /// <summary>
    /// Waits for the menu to close, then reverses direction. A clock fill runs over reverseTime,
    /// and the next reversal waits until that tween completes and the game is unpaused. A revive
    /// keeps the clock's current fill.
    /// </summary>
    IEnumerator RotateReverse()
    {
        yield return new WaitUntil(() => !GameStatus.isMenuShowing);
        bool canRotateReverse = false;
        clockGroup.rotateObj.SetActive(true);
        clockGroup.rotateImg.fillClockwise = !GameStatus.startInCW;
        if(!GameStatus.isRevive) { clockGroup.rotateImg.fillAmount = 1; }
        leanTweenObjList.Add(clockGroup.rotateObj);
        while (true)
        {
            yield return waitWhilePause;
            
            // The flip comes at the top of the loop, so the first reversal happens as soon as the
            // menu closes.
            nowRotateSpeed *= -1;
            canRotateReverse = false;
            if (nowRotateSpeed > 0)
            {
                LeanTween.value(clockGroup.rotateObj, v =>
                {
                    clockGroup.rotateImg.fillAmount = v;
                }, 1, 0, nowParam.reverseTime).setOnComplete(() =>
                {
                    canRotateReverse = true;
                });
                // Left and right direction labels appear only on stages up to 20.
                if(TechMgr.Datastore.GameDb.nowStageOrder <= 20)
                {
                    clockGroup.leftTextObj.SetActive(true);
                    clockGroup.rightTextObj.SetActive(false);
                }
            }
            else
            {
                LeanTween.value(clockGroup.rotateObj, v =>
                {
                    clockGroup.rotateImg.fillAmount = v;
                }, 0, 1, nowParam.reverseTime).setOnComplete(() =>
                {
                    canRotateReverse = true;
                });
                if (TechMgr.Datastore.GameDb.nowStageOrder <= 20)
                {
                    clockGroup.leftTextObj.SetActive(false);
                    clockGroup.rightTextObj.SetActive(true);
                }
            }
            yield return new WaitUntil(() =>
            {
                return canRotateReverse;
            });

        }
    }
    /// <summary>
    /// Toggles the speed magnitude between the max and min limits every speedSwitchTime, keeping
    /// the current sign. The two speed dials are shown only when reverseTime is 0.
    /// </summary>
    IEnumerator RotateSpeedSwitch()
    {
        yield return new WaitUntil(() => !GameStatus.isMenuShowing);
        if(nowParam.reverseTime == 0)
        {
            clockGroup.speedObj.SetActive(true);
            clockGroup.speedObj2.SetActive(true);
            clockGroup.speedImg.fillClockwise = !GameStatus.startInCW;
            clockGroup.speedImg2.fillClockwise = !GameStatus.startInCW;
        }
        if (!GameStatus.isRevive) { clockGroup.speedImg.fillAmount = 1; }
        
        bool canSwitch = false;
        // One cached wait that reads the captured canSwitch flag, which is cleared after each
        // wait.
        WaitUntil waitUntilCanSwitch = new WaitUntil(() =>
        {
            return canSwitch;
        });
        while (true)
        {
            yield return waitWhilePause;
            // && binds tighter than ||. Only a speed exactly equal to ±max drops to min; any other
            // value, such as a starting speed of min, goes to max. Example: with max 100 and min
            // 60, a speed of -100 becomes -60.
            if (nowRotateSpeed > 0 && nowRotateSpeed == maxRotateSpeed || nowRotateSpeed < 0 && nowRotateSpeed == -maxRotateSpeed)
            {
                nowRotateSpeed = nowRotateSpeed > 0 ? minRotateSpeed : -minRotateSpeed;
                // The dial being reset to full moves to first sibling, so it draws behind the dial
                // that drains from 1 to 0.
                clockGroup.speedObj.transform.SetAsFirstSibling();
                clockGroup.speedImg.fillAmount = 1;
                LeanTween.value(clockGroup.rotateObj, v =>
                {
                    clockGroup.speedImg2.fillAmount = v;
                }, 1, 0, nowParam.speedSwitchTime).setOnComplete(() =>
                {
                    canSwitch = true;
                });
                // The fast label shows during the max phase, only on stages up to 18.
                if (TechMgr.Datastore.GameDb.nowStageOrder <= 18)
                {
                    clockGroup.fastTextObj.SetActive(false);
                }
            }
            else
            {
                nowRotateSpeed = nowRotateSpeed > 0 ? maxRotateSpeed : -maxRotateSpeed;
                clockGroup.speedObj2.transform.SetAsFirstSibling();
                clockGroup.speedImg2.fillAmount = 1;
                LeanTween.value(clockGroup.rotateObj, v =>
                {
                    clockGroup.speedImg.fillAmount = v;
                }, 1, 0, nowParam.speedSwitchTime).setOnComplete(() =>
                {
                    canSwitch = true;
                });
                if (TechMgr.Datastore.GameDb.nowStageOrder <= 18)
                {
                    clockGroup.fastTextObj.SetActive(true);
                }
            }
            yield return waitUntilCanSwitch;
            canSwitch = false;
        }
        
    }
    
    /// <summary>
    /// After showingTime, fades out the stuck knives (direct children tagged Player) and their
    /// shadows over 0.5 s. A negative hidingTime keeps them hidden and ends the coroutine.
    /// Otherwise, after hidingTime, knives return to full alpha and shadows to 50/255, and the loop
    /// repeats.
    /// </summary>
    IEnumerator ShowHide()
    {
        while (true)
        {
            yield return waitWhilePause;
            yield return new WaitForSeconds(nowParam.showingTime);
            yield return waitWhilePause;
            
            foreach(Transform trans in GameScene.view.targetGroup.shadowImgGroup.transform)
            {
                if (trans.name == "Knife Shadow(Clone)")
                {
                    leanTweenObjList.Add(trans.gameObject);
                    LeanTween.alpha(trans.gameObject, 0, 0.5f);
                }
            }

            foreach (Transform trans in GameScene.view.targetGroup.rotateTransform)
            {
                if (trans.tag == "Player")
                {
                    leanTweenObjList.Add(trans.gameObject);
                    LeanTween.alpha(trans.gameObject, 0, 0.5f);
                }
            }

            if (nowParam.hidingTime < 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(nowParam.hidingTime);
            yield return waitWhilePause;

            foreach (Transform trans in GameScene.view.targetGroup.shadowImgGroup.transform)
            {
                if (trans.name == "Knife Shadow(Clone)")
                {
                    leanTweenObjList.Add(trans.gameObject);
                    LeanTween.alpha(trans.gameObject, 50f / 255f, 0.5f);
                }
            }

            foreach (Transform trans in GameScene.view.targetGroup.rotateTransform)
            {
                if (trans.tag == "Player")
                {
                    leanTweenObjList.Add(trans.gameObject);
                    LeanTween.alpha(trans.gameObject, 1, 0.5f);
                }
            }
        }
    }
    /// <summary>
    /// Shows the hidden knives for showingTime, fading in over 0.2 s and out over 0.4 s.
    /// canShotLight stays false until the fade-out has started.
    /// </summary>
    IEnumerator ShotShow()
    {
        yield return waitWhilePause;
        GameStatus.canShotLight = false;

        foreach (Transform trans in GameScene.view.targetGroup.shadowImgGroup.transform)
        {
            if (trans.name == "Knife Shadow(Clone)")
            {
                leanTweenObjList.Add(trans.gameObject);
                LeanTween.alpha(trans.gameObject, 50f / 255f, 0.2f);
            }
        }

        foreach (Transform trans in GameScene.view.targetGroup.rotateTransform)
        {
            if (trans.tag == "Player")
            {
                leanTweenObjList.Add(trans.gameObject);
                LeanTween.alpha(trans.gameObject, 1, 0.2f);
            }
        }
        yield return new WaitForSeconds(nowParam.showingTime);
        yield return waitWhilePause;

        foreach (Transform trans in GameScene.view.targetGroup.shadowImgGroup.transform)
        {
            if (trans.name == "Knife Shadow(Clone)")
            {
                leanTweenObjList.Add(trans.gameObject);
                LeanTween.alpha(trans.gameObject, 0, 0.4f);
            }
        }

        foreach (Transform trans in GameScene.view.targetGroup.rotateTransform)
        {
            if (trans.tag == "Player")
            {
                leanTweenObjList.Add(trans.gameObject);
                LeanTween.alpha(trans.gameObject, 0, 0.4f);
            }
        }
        GameStatus.canShotLight = true;
    }
    /// <summary>
    /// The first run records the button's position and later runs restore it, undoing the bob
    /// offset. A zero vector means nothing is recorded yet.
    /// </summary>
    Vector3 nextFruitBtnTmpV3 = Vector3.zero;
    /// <summary>
    /// Shows the button under a mask, then removes the mask once at least 1.5 s have passed and at
    /// least one knife has been thrown.
    /// </summary>
    IEnumerator ShowNextFruitBtn()
    {
        GameScene.view.nextFruitBtn.SetActive(true);
        GameScene.view.nextFruitBtnMask.SetActive(true);
        if (nextFruitBtnTmpV3 == Vector3.zero)
        {
            nextFruitBtnTmpV3 = GameScene.view.nextFruitBtn.transform.position;
        }
        else
        {
            GameScene.view.nextFruitBtn.transform.position = nextFruitBtnTmpV3;
        }

        bool canShow = false;
        leanTweenObjList.Add(GameScene.view.nextFruitBtn);
        LeanTween.delayedCall(GameScene.view.nextFruitBtn,
        1.5f, () =>
        {
            canShow = true;
        });
        yield return new WaitUntil(() =>
        {
            return canShow;
        });
        yield return new WaitUntil(() =>
        {
            return GameStatus.nowKnifeShoted > 0;
        });
        GameScene.view.nextFruitBtnMask.SetActive(false);

        if (GameStatus.missionStageOrder == 0)
        {
            // Cancelling first keeps ping-pong loops from stacking on the button; the delayed call
            // on the same object has already fired by then.
            LeanTween.cancel(GameScene.view.nextFruitBtn);
            // Only the first stage of a mission makes the button bob 20 units every 0.25 s.
            LeanTween.moveLocalY(GameScene.view.nextFruitBtn, GameScene.view.nextFruitBtn.transform.localPosition.y + 20, 0.25f).setEase(LeanTweenType.easeOutSine).setLoopPingPong();
        }
    }
    /// <summary>
    /// Drops a knife from 3 world units above the top of the screen every extraKnifeTime, with a
    /// fly time of 2.4 × nowShotTime, until extraKnifeLeft reaches 0.
    /// </summary>
    IEnumerator ShotExtraKnife()
    {
        extraKnifeLeft = nowParam.extraKnife;
        bool canShot = false;
        while (extraKnifeLeft != 0)
        {
            yield return waitWhilePause;
            if(extraKnifeLeft > 0) { extraKnifeLeft--; }

            ShotTopKnife(GameStatus.nowShotTime * 2f * 1.2f, (Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y + 3f));
            leanTweenObjList.Add(GameScene.view.leftKnifeTempGroup.gameObject);
            LeanTween.delayedCall(GameScene.view.leftKnifeTempGroup.gameObject, nowParam.extraKnifeTime, () =>
            {
                canShot = true;
            });
            
            yield return new WaitUntil(() => canShot);
            canShot = false;
        }
    }

    /// <summary>
    /// The copy is activated because the player knife it is cloned from may be hidden. It is turned
    /// 180° to point down and given physics. It then flies to local y 475 + 170 × targetSize (645
    /// when targetSize is 1), and its collider offset is reset when it arrives.
    /// </summary>
    void ShotTopKnife(float flyTime, float startY)
    {
        extraKnife = Instantiate(GameScene.view.playerKnife, GameScene.view.tempGroup);
        if (!extraKnife.activeSelf) { extraKnife.SetActive(true); }
        extraKnife.transform.position = new Vector3(0, startY, 0);
        extraKnife.transform.eulerAngles = new Vector3(0, 0, 180);

        extraKnife.GetComponent<Knife>().isTopKnife = true;
        Rigidbody2D rigid = extraKnife.GetComponent<Rigidbody2D>();
        rigid.simulated = true;
        rigid.bodyType = RigidbodyType2D.Dynamic;

        leanTweenObjList.Add(extraKnife);
        // This local keeps the callback on this knife even if a later call replaces extraKnife.
        GameObject knife = extraKnife;
        LeanTween.moveLocalY(extraKnife, 475 + 170 * nowParam.targetSize, flyTime).setOnComplete(() =>
        {
            knife.GetComponent<PolygonCollider2D>().offset = Vector2.zero;
        });
    }
    #endregion
}

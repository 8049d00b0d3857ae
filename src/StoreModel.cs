/*
 * Runs the in-game store screen: opening and closing its panel with tweens, tracking the active
 * tab (fruit, knife or wall), the clicked and the saved selected frame on each tab, the buy and
 * select buttons, and timed reminder, new-item and worm animations. The tab-routed properties
 * (selectedNowFrame, clickedNowFrameOrder, nowFrameList) dispatch on nowTag, so most methods act
 * on whichever tab is active. Saved selections live in TechMgr.Datastore.GameDb, while clicked
 * orders live only in fields. OpenStore adds a StoreSession and starts a per-second duration
 * timer; CloseStore stops that timer and starts a usage timer for the clicked frame. Init must run
 * first, because it captures resting positions and seeds missing save data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Reaches its view and controller through GameScene statics, so both must exist before any member
/// below runs.
/// </summary>
public class StoreModel : MonoBehaviour
{
    public bool canOpenStore = true;
    public int totalItemCount;
    public int totalItemPrice;
    public List<int> lockedItemPriceList = new List<int>();
    /// <summary>
    /// Set false while ShowNewItem is waiting and set true 3 seconds later; ShowNewItem holds its
    /// overlay open until this is true.
    /// </summary>
    public bool canHideNewItem;
    /// <summary>
    /// Keeps ShowReminderTimer from starting a second reminder while one is on screen; HideReminder
    /// clears it.
    /// </summary>
    public bool isReminderShowing;
    /// <summary>
    /// Resting local x of the reminder banner. ShowReminder slides the banner to this plus 1000,
    /// and HideReminder slides it back here.
    /// </summary>
    public float bannerObjX;

    /// <summary>
    /// Item child of the clicked cell that is currently animating. SelectFrameSwitch restores its
    /// saved rotation and scale before it replaces it.
    /// </summary>
    public GameObject selectedItem;
    /// <summary>
    /// Rotation and scale captured before the looping select tween starts, so the item can be put
    /// back exactly when that tween is cancelled.
    /// </summary>
    private Quaternion selectedItemQ;
    private Vector3 selectedItemScale;
    /// <summary>
    /// ShowBuyBtn and ShowSelectBtn keep these two flags mutually exclusive; HideBtn clears both.
    /// </summary>
    private bool isSelectBtnShowing;
    private bool isBuyBtnShowing;

    /// <summary>
    /// Flips after every item-name change so the name text slides out in alternating directions.
    /// </summary>
    private bool textMoveRight = true;

    private StoreView View
    {
        get { return GameScene.storeView; }
        set { GameScene.storeView = value; }
    }

    private StoreController Ctrl
    {
        get { return GameScene.storeCtrl; }
        set { GameScene.storeCtrl = value; }
    }

    /// <summary>
    /// Maps inputs 0 to 9 onto a fixed set of indexes, for example 3 returns 21 and 5 returns 6.
    /// Any other input returns -1, so a caller must check for -1 before using the result as an
    /// index.
    /// </summary>
    public int BossKnifeOrder(int originOrder)
    {
        switch (originOrder)
        {
            case 0:
                return 3;
            case 1:
                return 9;
            case 2:
                return 12;
            case 3:
                return 21;
            case 4:
                return 27;
            case 5:
                return 6;
            case 6:
                return 24;
            case 7:
                return 18;
            case 8:
                return 15;
            case 9:
                return 30;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Per-tab clicked frame orders, held only in memory. OpenStore resets them from the saved
    /// selected frames each time the store opens.
    /// </summary>
    public int _clickedFruitFrameOrder;
    public int _clickedKnifeFrameOrder;
    public int _clickedWallFrameOrder;

    /// <summary>
    /// Reads or writes the saved selected frame of the active tab. For an unmatched tag the getter
    /// returns 0 and the setter does nothing. The value indexes nowFrameList directly, but
    /// CloseStore and Init pass it minus one to the DirectSet methods.
    /// </summary>
    public int selectedNowFrame
    {
        get
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    return TechMgr.Datastore.GameDb.selectedFruitFrame;
                case NowStoreTag.Knife:
                    return TechMgr.Datastore.GameDb.selectedKnifeFrame;
                case NowStoreTag.Wall:
                    return TechMgr.Datastore.GameDb.selectedWallFrame;
            }

            return 0;
        }
        set
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    TechMgr.Datastore.GameDb.selectedFruitFrame = value;
                    break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.selectedKnifeFrame = value;
                    break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.selectedWallFrame = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Same dispatch as selectedNowFrame, but over the in-memory clicked orders. CloseStore uses
    /// this value to index the active tab's FrameData list.
    /// </summary>
    public int clickedNowFrameOrder
    {
        get
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    return _clickedFruitFrameOrder;
                case NowStoreTag.Knife:
                    return _clickedKnifeFrameOrder;
                case NowStoreTag.Wall:
                    return _clickedWallFrameOrder;
            }

            return 0;
        }
        set
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    _clickedFruitFrameOrder = value;
                    break;
                case NowStoreTag.Knife:
                    _clickedKnifeFrameOrder = value;
                    break;
                case NowStoreTag.Wall:
                    _clickedWallFrameOrder = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Unlike the other tab-routed getters, this one falls back to the wall list for an unmatched
    /// tag instead of returning a default.
    /// </summary>
    public List<StoreView.FrameList> nowFrameList
    {
        get
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    return View.fruitFrameList;
                case NowStoreTag.Knife:
                    return View.knifeFrameList;
                case NowStoreTag.Wall:
                default:
                    return View.wallFrameList;
            }
        }
        set
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    View.fruitFrameList = value;
                    break;
                case NowStoreTag.Knife:
                    View.knifeFrameList = value;
                    break;
                case NowStoreTag.Wall:
                    View.wallFrameList = value;
                    break;
            }
        }
    }

    private NowStoreTag _nowTag;

    /// <summary>
    /// Setting the tab has side effects, even when the value is unchanged (OpenStore relies on
    /// this). Every tab tween is cancelled and its scale reset, idle bounce loops restart on all
    /// three tabs, and then the newly active tab's loop is cancelled so that tab stays still. The
    /// (int) cast requires the enum's values to match the storeTab indexes 0 to 2.
    /// </summary>
    public NowStoreTag nowTag
    {
        get { return _nowTag; }
        set
        {
            _nowTag = value;
            LeanTween.cancel(View.storeTab[0].tabObj);
            View.storeTab[0].tabTransform.localScale = Vector3.one;
            LeanTween.cancel(View.storeTab[1].tabObj);
            View.storeTab[1].tabTransform.localScale = Vector3.one;
            LeanTween.cancel(View.storeTab[2].tabObj);
            View.storeTab[2].tabTransform.localScale = Vector3.one;

            // The staggered delays of 11, 10 and 9 seconds keep the tabs from bouncing in sync.
            // Each firing stretches the tab to 1.2 and back, then to 1.1 and back, taking 0.24·2 +
            // 0.2·2 = 0.88 seconds in all, and the ping-pong delay makes this repeat without end.
            LeanTween.delayedCall(View.storeTab[0].tabObj, 11f, () =>
            {
                LeanTween.scaleY(View.storeTab[0].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong(1).setOnComplete(() =>
                    {
                        LeanTween.scaleY(View.storeTab[0].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine)
                            .setLoopPingPong(1);
                    });
            }).setLoopPingPong(-1);
            LeanTween.delayedCall(View.storeTab[1].tabObj, 10f, () =>
            {
                LeanTween.scaleY(View.storeTab[1].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong(1).setOnComplete(() =>
                    {
                        LeanTween.scaleY(View.storeTab[1].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine)
                            .setLoopPingPong(1);
                    });
            }).setLoopPingPong(-1);
            LeanTween.delayedCall(View.storeTab[2].tabObj, 9f, () =>
            {
                LeanTween.scaleY(View.storeTab[2].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong(1).setOnComplete(() =>
                    {
                        LeanTween.scaleY(View.storeTab[2].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine)
                            .setLoopPingPong(1);
                    });
            }).setLoopPingPong(-1);
            // Cancelling by tabObj also removes the delayedCall registered on that object just
            // above, so the active tab never bounces.
            LeanTween.cancel(View.storeTab[(int) value].tabObj);
            View.storeTab[(int) value].tabTransform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Index 0 and index 1 drive where the new tag appears in OpenStore, and once both are true the
    /// tag is destroyed.
    /// </summary>
    public bool[] isStoreTagActived
    {
        get { return TechMgr.Datastore.GameDb.isStoreTagActived; }
        set { TechMgr.Datastore.GameDb.isStoreTagActived = value; }
    }

    /// <summary>
    /// Resting positions captured in Init and used as return targets by the opening and reminder
    /// tweens.
    /// </summary>
    private Vector3 itemNameLineLPos;
    private Vector3 itemBoxObjLPos;
    public bool isDialogBoxHiding;
    public Vector3 newTagPos;

    /// <summary>
    /// Captures the resting positions before any tween can move them, repairs missing save data,
    /// and applies the saved wall at startup.
    /// </summary>
    public void Init()
    {
        // ShowReminderTimer only has reminders for counts 0 to 3, so once four have been shown it
        // is never started again.
        if (TechMgr.Datastore.GameDb.reminderCount <= 3)
            StartCoroutine(nameof(ShowReminderTimer));

        itemBoxObjLPos = View.reminder.itemBoxObj.transform.localPosition;
        itemNameLineLPos = View.itemNameLineObj.transform.localPosition;
        newTagPos = View.newTag.transform.position;
        InitNoData();
        // The scroll listener is attached only while the player holds three items or fewer;
        // CloseStore uses the same condition to fade the dialog box.
        if (TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount +
            TechMgr.Datastore.GameDb.holdWallCount <= 3)
        {
            View.scrollView.onValueChanged.AddListener(Ctrl.OnScrollValueChange);
        }

        GameScene.model.DirectSetWall(TechMgr.Datastore.GameDb.selectedWallFrame - 1);
    }

    /// <summary>
    /// Seeds save data when the lists are absent. Each sold list starts as false, true, followed by
    /// one false per set; the knife list gets three per set. For example, 5 target sets give
    /// isSoldFruitFrame seven entries. Only the fruit list is checked, but all three sold lists are
    /// rebuilt together.
    /// </summary>
    private void InitNoData()
    {
        if (TechMgr.Datastore.GameDb.isSoldFruitFrame == null || TechMgr.Datastore.GameDb.isSoldFruitFrame.Count == 0)
        {
            TechMgr.Datastore.GameDb.isSoldFruitFrame = new List<bool> { false, true };
            TechMgr.Datastore.GameDb.isSoldKnifeFrame = new List<bool> { false, true };
            TechMgr.Datastore.GameDb.isSoldWallFrame = new List<bool> { false, true };
            
            for (int i = 1; i <= GameScene.view.targetSetList.Count; i++)
                TechMgr.Datastore.GameDb.isSoldFruitFrame.Add(false);
            for (int i = 1; i <= GameScene.view.knifeSetList.Count * 3; i++)
                TechMgr.Datastore.GameDb.isSoldKnifeFrame.Add(false);
            for (int i = 1; i <= GameScene.view.wallSetList.Count; i++)
                TechMgr.Datastore.GameDb.isSoldWallFrame.Add(false);
        }

        // The FrameData lists are rebuilt together whenever the fruit list is missing or shorter
        // than the set count, which discards any stored usage durations. Each inclusive loop adds
        // Count + 1 entries, so each globalParam item list must have at least that many entries.
        if (TechMgr.Datastore.GameDb.fruitFrameDataList == null ||
            TechMgr.Datastore.GameDb.fruitFrameDataList.Count < GameScene.view.targetSetList.Count)
        {
            TechMgr.Datastore.GameDb.fruitFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.targetSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.fruitFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.fruitItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }

            TechMgr.Datastore.GameDb.knifeFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.knifeSetList.Count * 3; i++)
            {
                TechMgr.Datastore.GameDb.knifeFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.knifeItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }

            TechMgr.Datastore.GameDb.wallFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.wallSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.wallFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.wallItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }
        }
    }

    /// <summary>
    /// Moves the highlight into the clicked cell. The select base goes to the back, and the
    /// selection frame is placed near the top of the cell's children, below the last two when the
    /// cell has more than five children and below the last one otherwise.
    /// </summary>
    public void SelectFrameSwitch(Transform parent)
    {
        View.selectBase.transform.SetParent(parent);
        View.selectBase.transform.SetAsFirstSibling();
        View.selectFrameTransform.SetParent(parent);
        // After SetParent the frame is the last child, so the count includes it. For example, 4
        // children put it at index 2 and 6 children put it at index 3.
        if (View.selectFrameTransform.parent.childCount > 5)
            View.selectFrameTransform.SetSiblingIndex(View.selectFrameTransform.parent.childCount - 3);
        else
            View.selectFrameTransform.SetSiblingIndex(View.selectFrameTransform.parent.childCount - 2);

        // Zero offsets make both rects exactly fill their anchor area inside the new parent.
        View.selectBase.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        View.selectBase.GetComponent<RectTransform>().offsetMax = Vector2.zero;

        View.selectFrameRectTransform.offsetMin = Vector2.zero;
        View.selectFrameRectTransform.offsetMax = Vector2.zero;
        // The tween is cancelled first, and then the saved pose is restored, so a running loop
        // cannot overwrite the reset.
        if (selectedItem != null)
        {
            LeanTween.cancel(selectedItem);
            selectedItem.transform.rotation = selectedItemQ;
            selectedItem.transform.localScale = selectedItemScale;
        }

        // With the select base now at index 0, index 1 is the cell's first original child, so
        // every cell needs at least one child of its own.
        selectedItem = parent.GetChild(1).gameObject;
        selectedItemScale = selectedItem.transform.localScale;
        selectedItemQ = selectedItem.transform.rotation;

        // Slides the name out, swaps the text at the far side, then slides it in to x 0. For
        // example, when textMoveRight is true the name exits to -10, re-enters from 10, and the
        // next call mirrors this.
        LeanTween.moveX(View.itemNameText.gameObject, textMoveRight ? -10 : 10, 0.2f).setEase(LeanTweenType.easeInSine)
            .setOnComplete(() =>
            {
                View.itemNameText.text = selectedItem.name;
                View.itemNameText.transform.position =
                    new Vector3(textMoveRight ? 10 : -10, View.itemNameText.transform.position.y);
                LeanTween.moveX(View.itemNameText.gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutSine);
                textMoveRight = !textMoveRight;
            });
    }

    /// <summary>
    /// Does nothing if the buy group is already showing. The flag is set at once, while the pop-in
    /// starts 0.1 seconds later: the group snaps to local y -95 (undoing HideBtn's -545), is
    /// squashed to zero width, and then grows to 1.3.
    /// </summary>
    public void ShowBuyBtn()
    {
        if (!isBuyBtnShowing)
        {
            isBuyBtnShowing = true;
            LeanTween.delayedCall(0.1f, () =>
            {
                View.BuyBtnGroupObj.transform.localPosition = new Vector3(View.BuyBtnGroupObj.transform.localPosition.x,
                    -95);
                View.BuyBtnGroupObj.transform.localScale = new Vector3(0, 0.65f, 1f);
                LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
            });

            // Squashes the select group away at the same time so the two button groups never stay
            // visible together.
            if (isSelectBtnShowing)
            {
                LeanTween.scale(View.SelectBtnGroupObj, new Vector3(0, 0.65f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                isSelectBtnShowing = false;
            }
        }
    }

    /// <summary>
    /// Mirror of ShowBuyBtn with the two groups swapped.
    /// </summary>
    public void ShowSelectBtn()
    {
        if (!isSelectBtnShowing)
        {
            isSelectBtnShowing = true;
            LeanTween.delayedCall(0.1f, () =>
            {
                View.SelectBtnGroupObj.transform.localPosition = new Vector3(
                    View.SelectBtnGroupObj.transform.localPosition.x,
                    -95);
                View.SelectBtnGroupObj.transform.localScale = new Vector3(0, 0.65f, 1f);
                LeanTween.scale(View.SelectBtnGroupObj, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
            });

            if (isBuyBtnShowing)
            {
                LeanTween.scale(View.BuyBtnGroupObj, new Vector3(0, 0.65f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                isBuyBtnShowing = false;
            }
        }
    }

    /// <summary>
    /// Slides whichever group is showing down to local y -545; the Show methods put it back at -95.
    /// </summary>
    public void HideBtn()
    {
        if (isBuyBtnShowing)
        {
            LeanTween.moveLocalY(View.BuyBtnGroupObj, -545, 0.3f).setEase(LeanTweenType.easeInSine);
            isBuyBtnShowing = false;
        }

        if (isSelectBtnShowing)
        {
            LeanTween.moveLocalY(View.SelectBtnGroupObj, -545, 0.3f).setEase(LeanTweenType.easeInSine);
            isSelectBtnShowing = false;
        }
    }

    /// <summary>
    /// Waits until the end of the frame so the selection frame placed by SelectFrameSwitch has its
    /// new position before the tick is aligned to it.
    /// </summary>
    IEnumerator SwitchTick()
    {
        yield return WaitFor.EndOfFrame;
        View.tick.transform.SetParent(nowFrameList[selectedNowFrame].self.transform);
        switch (nowTag)
        {
            case NowStoreTag.Knife:
                // The offset is Screen.width / (Screen.height / 2272) / 1280, which is 1 unit on a
                // 1280×2272 screen and about 0.998 on 1080×1920. Knife places the tick below and
                // to the left of the frame; fruit and wall place it below and to the right.
                View.tick.transform.position = new Vector3(
                    View.selectFrameTransform.position.x - Screen.width / (Screen.height / 2272f) / 1280,
                    View.selectFrameTransform.position.y - Screen.width / (Screen.height / 2272f) / 1280);
                break;
            case NowStoreTag.Fruit:
            case NowStoreTag.Wall:
                View.tick.transform.position = new Vector3(
                    View.selectFrameTransform.position.x + Screen.width / (Screen.height / 2272f) / 1280,
                    View.selectFrameTransform.position.y - Screen.width / (Screen.height / 2272f) / 1280);
                break;
        }
    }

    /// <summary>
    /// Opens the store and records the visit; _entry is stored as the session's entryButton.
    /// </summary>
    public void OpenStore(int _entry)
    {
        View.topGroup.SetActive(true);
        // Integer Random.Range excludes its upper bound, so with videoFreeCoin 20 the worm reward
        // is 25 to 29.
        OGTuner.globalParam.wormRewardCoin = Random.Range(OGTuner.globalParam.videoFreeCoin + 5, OGTuner.globalParam.videoFreeCoin + 10);
        // Assigning the current tab to itself runs the setter, which restarts the tab bounce
        // loops.
        nowTag = _nowTag;
        GameScene.model.PauseAll();
        _clickedFruitFrameOrder = TechMgr.Datastore.GameDb.selectedFruitFrame;
        _clickedKnifeFrameOrder = TechMgr.Datastore.GameDb.selectedKnifeFrame;
        _clickedWallFrameOrder = TechMgr.Datastore.GameDb.selectedWallFrame;
        foreach (Transform child in GameScene.instance.StoreCanvas.transform.GetChild(1))
        {
            if (child.name != "Enter Button" && child.name != "New Item Anime")
                child.gameObject.SetActive(true);
        }

        foreach (Transform child in GameScene.instance.StoreCanvas.transform)
        {
            if (child.name != "View.panel" && child.name != "Coin Count Img" && child.name != "Reminder Group" && child.name != "Notice Box")
                child.gameObject.SetActive(true);
        }

        // Counts store visits per stage in that stage's saved data.
        TechMgr.Datastore.GameDb.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].storeEnterCount++;
        View.panel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        View.itemNameLineObj.transform.localPosition = new Vector3(0, itemNameLineLPos.y - 1500, 1);
        // The panel's pivot is 0.5 here, so a move to local x 0 centres it. The rest of the
        // opening sequence runs in the completion callbacks, after the panel has arrived.
        LeanTween.moveLocalX(View.panel, 0, 0.4f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
        {
            GameScene.view.coinText.color = Color.white;
            // Drops the top group's offsetMax from 360 to 0, pulling it into view; CloseStore runs
            // the reverse.
            LeanTween.value(View.topGroup, value =>
                {
                    View.topGroup.GetComponent<RectTransform>().offsetMax = new Vector2(0, value);
                }, 360, 0, 0.2f)
                .setEase(LeanTweenType.easeOutCubic);
            LeanTween.moveLocalY(View.itemNameLineObj, itemNameLineLPos.y + 40, 0.3f).setEase(LeanTweenType.easeOutSine)
                .setOnComplete(() =>
                {
                    // The game canvases are disabled only after the store fully covers them.
                    Scenes.ScreenLock(false);
                    GameScene.instance.MainCanvas.gameObject.SetActive(false);
                    GameScene.instance.RotateCanvas.gameObject.SetActive(false);
                    GameScene.instance.wallCanvas.gameObject.SetActive(false);
                    LeanTween.moveLocalY(View.itemNameLineObj, itemNameLineLPos.y, 0.1f)
                        .setEase(LeanTweenType.easeInOutSine);
                    // The new tag shows on the knife tab until that tab has been opened. After
                    // that it moves to the wall tab, placed at 3.5 units at 1280 × 2272. Once
                    // both tabs have been opened the tag is destroyed, so later code must
                    // null-check View.newTag.
                    if (isStoreTagActived[0])
                    {
                        if (isStoreTagActived[1])
                        {
                            Destroy(View.newTag);
                        }
                        else
                        {
                            View.newTag.transform.position = new Vector3(3.5f * (Screen.width / (Screen.height / 2272f)) / 1280, newTagPos.y);
                            View.newTag.SetActive(true);
                        }
                    }
                    else
                    {
                        View.newTag.transform.position = new Vector3(0, newTagPos.y);
                        View.newTag.SetActive(true);
                    }

                    // The session for this visit is added synchronously before this callback runs,
                    // so Count includes it. The third store visit always shows the worm, and later
                    // visits show it with a 1 in 4 chance (Range(0, 4) yields 0 to 3). The first
                    // two visits leave canShowWorm unchanged.
                    if (TechMgr.Datastore.GameDb.storeSessionList.Count == 3)
                        GameStatus.canShowWorm = true;
                    else if (TechMgr.Datastore.GameDb.storeSessionList.Count > 3)
                        GameStatus.canShowWorm = Random.Range(0, 4) == 0;

                    if (GameStatus.canShowWorm) 
                        StartCoroutine(nameof(WormAnimation));
                });
            StartCoroutine(nameof(SwitchTick));
        });
        // Change orders of -1 and empty skus mark that nothing was changed yet in this session.
        // StoreSessionTimer always increments the last entry, so this entry must exist before that
        // timer starts.
        TechMgr.Datastore.GameDb.storeSessionList.Add(new StoreSession
        {
            openOnStageNum = TechMgr.Datastore.GameDb.nowStageOrder,
            entryButton = _entry,
            isChangedTag = false,
            fruitFrame_BuyOrderList = new List<int>(),
            fruitFrame_BuySkuList = new List<string>(),
            knifeFrame_BuyOrderList = new List<int>(),
            knifeFrame_BuySkuList = new List<string>(),
            wallFrame_BuyOrderList = new List<int>(),
            wallFrame_BuySkuList = new List<string>(),
            fruitFrame_ChangeOrder = -1,
            fruitFrame_ChangeSku = string.Empty,
            knifeFrame_ChangeOrder = -1,
            knifeFrame_ChangeSku = string.Empty,
            wallFrame_ChangeOrder = -1,
            wallFrame_ChangeSku = string.Empty,
            sessionDuration = 0
        });
        StartCoroutine(nameof(StoreSessionTimer));
        // Stopping by name ends the usage timer that the previous CloseStore started by name.
        StopCoroutine(nameof(FrameUsedTimer));
        
        // Must come after the clicked orders are reset, so the highlight lands on the saved
        // selection of the active tab.
        SelectFrameSwitch(nowFrameList[selectedNowFrame].self.transform);
        
        // Bounces the new tag up 0.8 and then 0.4 units, repeating every 2 seconds. It is skipped
        // once the tag has been destroyed.
        if(View.newTag != null)
            LeanTween.delayedCall(View.newTag, 2f, () =>
            {
                LeanTween.moveY(View.newTag, newTagPos.y + 0.8f, 0.18f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1).setOnComplete(()=>
                {
                    LeanTween.moveY(View.newTag, newTagPos.y + 0.4f, 0.16f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                });
            }).setLoopPingPong(-1);
        
        // Dims the IAP button while the store is open; CloseStore restores UITextColor.
        GameScene.view.iapGroup.btn.GetComponent<Image>().color = new Color(0.24705882f, 0.24705882f, 0.24705882f, 1.0f);
        if (!GameStatus.canSkipStoreTutorial) GameStatus.canSkipStoreTutorial = true;
    }

    /// <summary>
    /// Starts an endless loop on selectedItem: knife items rock 15° around z, and fruit and wall
    /// items pulse to 1.2× scale. SelectFrameSwitch must run first, so the pose this loop starts
    /// from is the one that gets restored later.
    /// </summary>
    public void SelectAnimation(Transform parent)
    {
        switch (nowTag)
        {
            case NowStoreTag.Knife:
                LeanTween.rotateZ(selectedItem, selectedItemQ.eulerAngles.z + 15, 0.5f).setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong(-1);
                break;
            case NowStoreTag.Fruit:
            case NowStoreTag.Wall:
                LeanTween.scale(selectedItem, selectedItem.transform.localScale * 1.2f, 0.5f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setLoopPingPong(-1);
                break;
        }
    }

    /// <summary>
    /// Hides the price and removes the custom material from the item image, or from the item's
    /// child 1 when the item object itself has no Image.
    /// </summary>
    public void SetSoldFrame(StoreView.FrameList frameList)
    {
        frameList.priceText.gameObject.SetActive(false);
        if (frameList.itemObj.GetComponent<Image>() != null)
            frameList.itemObj.GetComponent<Image>().material = null;
        else
            frameList.itemObj.transform.GetChild(1).GetComponent<Image>().material = null;
    }

    /// <summary>
    /// knifeOrder indexes knifeFrameList. Any earlier copy is destroyed, and a fresh clone of that
    /// item is stretched into the reminder box, given the default material on its child 1, and
    /// rocked 15°.
    /// </summary>
    void ShowReminder(int knifeOrder)
    {
        View.reminder.groupObj.SetActive(true);
        if (View.reminder.itemBoxObj.transform.childCount != 0)
        {
            foreach (Transform child in View.reminder.itemBoxObj.transform)
                Destroy(child.gameObject);
        }

        View.reminderItem = Instantiate(View.knifeFrameList[knifeOrder].itemObj, View.reminder.itemBoxObj.transform).gameObject;
        View.reminderItem.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        View.reminderItem.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        View.reminderItem.transform.GetChild(1).GetComponent<Image>().material = GameScene.view.defaultMaterial;
        LeanTween.cancel(View.reminderItem);
        var itemReminderQ = View.reminderItem.transform.rotation;
        LeanTween.rotateZ(View.reminderItem, itemReminderQ.eulerAngles.z + 15, 0.5f).setEase(LeanTweenType.easeInOutSine)
            .setLoopPingPong(-1);
        // The banner slides in by 1000 from bannerObjX. After 0.4 seconds the item box overshoots
        // to +1220 and settles at +1120 from its resting x, and 7 seconds after that the reminder
        // hides itself.
        LeanTween.moveLocalX(View.reminder.bannerObj, bannerObjX + 1000, 0.8f).setEase(LeanTweenType.easeOutSine);
        View.reminder.itemBoxObj.transform.localPosition = itemBoxObjLPos;
        LeanTween.delayedCall(0.4f, () =>
        {
            LeanTween.moveLocalX(View.reminder.itemBoxObj, itemBoxObjLPos.x + 1220, 0.3f)
                .setEase(LeanTweenType.easeOutSine)
                .setOnComplete(() =>
                {
                    LeanTween.moveLocalX(View.reminder.itemBoxObj, itemBoxObjLPos.x + 1120, 0.2f)
                        .setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                        {
                            LeanTween.delayedCall(7, HideReminder);
                        });
                });
        });
        LeanTween.alpha(View.reminder.shadowRT, 1f, 1f);
        StartCoroutine(nameof(LightRotate), View.reminder.lightTransform);
    }

    /// <summary>
    /// Runs on the automatic 7-second timeout as well as from any other caller, and each run
    /// appends false to reminderSelectedList.
    /// </summary>
    public void HideReminder()
    {
        isReminderShowing = false;
        TechMgr.Datastore.GameDb.reminderSelectedList.Add(false);
        LeanTween.cancel(View.reminderItem);
        // Nudges the banner 40 units further before it slides back to bannerObjX; the group is
        // disabled only when that slide ends.
        LeanTween.moveLocalX(View.reminder.bannerObj, View.reminder.bannerObj.transform.localPosition.x + 40, 0.15f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.moveLocalX(View.reminder.bannerObj, bannerObjX, 0.4f).setEase(LeanTweenType.easeInSine)
                .setOnComplete(() => { View.reminder.groupObj.SetActive(false); });
        });
        LeanTween.alpha(View.reminder.shadowRT, 0, 1f);
        // Stopping by name ends every LightRotate this component started by name, including the
        // one ShowNewItem runs.
        StopCoroutine(nameof(LightRotate));
    }

    /// <summary>
    /// Adds one to the frame's itemUsageDuration on each WaitFor.s1 yield until OpenStore stops it
    /// by name.
    /// </summary>
    IEnumerator FrameUsedTimer(FrameData frameData)
    {
        while (true)
        {
            yield return WaitFor.s1;
            frameData.itemUsageDuration++;
        }
    }
    
    /// <summary>
    /// Increments the duration of the last StoreSession each tick until CloseStore stops it.
    /// </summary>
    IEnumerator StoreSessionTimer()
    {
        while (true)
        {
            yield return WaitFor.s1;
            TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1]
                .sessionDuration++;
        }
    }

    /// <summary>
    /// The first reminder waits 180 seconds, and each shown reminder adds 120, so the waits are
    /// 180, 300, 420 and 540 seconds.
    /// </summary>
    private float reminderWaitTimer = 180f;

    /// <summary>
    /// Each wait is followed by waiting for no active mission, no pause and rotation allowed.
    /// Counts 0 to 3 show the knife at index 30, 6, 18 or 13. If a reminder is already showing, the
    /// pass is skipped and the same wait repeats. On the pass after the fourth reminder no case
    /// matches and the loop ends.
    /// </summary>
    IEnumerator ShowReminderTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(reminderWaitTimer);
            yield return new WaitUntil(() => GameStatus.nowMission == 0 && !GameStatus.isPause && GameStatus.canRotate);
            if (!isReminderShowing)
            {
                isReminderShowing = true;
                switch (TechMgr.Datastore.GameDb.reminderCount)
                {
                    case 0:
                        ShowReminder(30);
                        break;
                    case 1:
                        ShowReminder(6);
                        break;
                    case 2:
                        ShowReminder(18);
                        break;
                    case 3:
                        ShowReminder(13);
                        break;
                }

                if (TechMgr.Datastore.GameDb.reminderCount < 4)
                {
                    TechMgr.Datastore.GameDb.reminderCount++;
                    reminderWaitTimer += 120f;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows a newly gained item large in an overlay and then puts it back in its cell. The screen
    /// is locked for 0.5 seconds at the start and 0.5 seconds at the end, and the overlay stays at
    /// least 3 seconds in between.
    /// </summary>
    IEnumerator ShowNewItem(StoreView.FrameList obj)
    {
        Scenes.ScreenLock(true);
        View.scrollView.StopMovement();
        View.newItemAnime.groupObj.SetActive(true);
        foreach (Transform child in View.newItemAnime.groupObj.transform)
        {
            child.gameObject.SetActive(true);
        }

        StartCoroutine(nameof(LightRotate), View.newItemAnime.lightObj.transform);
        // The original parent and the offsets are saved so the item can be returned to its cell
        // afterwards.
        var parentTmp = obj.itemObj.transform.parent;
        obj.itemObj.transform.SetParent(View.newItemAnime.groupObj.transform);
        var objRectTransform =
            obj.itemObj.GetComponent<RectTransform>();
        var minV = objRectTransform.offsetMin;
        var maxV = objRectTransform.offsetMax;
        var minXTmp = minV.x;
        var minYTmp = minV.y;
        var maxXTmp = maxV.x;
        var maxYTmp = maxV.y;
        // Fixed offsets inset the item by 300 on each side and by 600 at the bottom and 510 at the
        // top of the overlay.
        objRectTransform.offsetMin = new Vector2(300, 600);
        objRectTransform.offsetMax = new Vector2(-300, -510);
        View.newItemAnime.bannerText.text = obj.itemObj.name;
        yield return new WaitForSeconds(0.5f);
        Scenes.ScreenLock(false);
        canHideNewItem = false;
        LeanTween.delayedCall(3f, () => { canHideNewItem = true; });
        yield return new WaitUntil(() => canHideNewItem);
        Scenes.ScreenLock(true);
        // Four tweens animate each offset component from its overlay value back to the saved one
        // over 0.25 seconds. Each tween writes only its own component, so they do not overwrite
        // each other.
        LeanTween.value(obj.itemObj, value1 =>
        {
            objRectTransform.offsetMin = new Vector2(value1, objRectTransform.offsetMin.y);
        }, 300, minXTmp, 0.25f);
        LeanTween.value(obj.itemObj, value2 =>
        {
            objRectTransform.offsetMax = new Vector2(value2, objRectTransform.offsetMax.y);
        }, -300, maxXTmp, 0.25f);
        LeanTween.value(obj.itemObj, value3 =>
        {
            objRectTransform.offsetMin = new Vector2(objRectTransform.offsetMin.x, value3);
        }, 600, minYTmp, 0.25f);
        LeanTween.value(obj.itemObj, value4 =>
        {
            objRectTransform.offsetMax = new Vector2(objRectTransform.offsetMax.x, value4);
        }, -510, maxYTmp, 0.25f);
        StopCoroutine(nameof(LightRotate));
        foreach (Transform child in View.newItemAnime.groupObj.transform)
        {
            if (child.gameObject != obj.itemObj)
                child.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);
        Scenes.ScreenLock(false);
        // The item goes back as the first sibling of its cell and then starts the select
        // animation, with the select button shown.
        obj.itemObj.transform.SetParent(parentTmp);
        obj.itemObj.transform.SetAsFirstSibling();
        View.newItemAnime.groupObj.SetActive(false);
        SelectAnimation(obj.self.transform);
        ShowSelectBtn();
    }

    /// <summary>
    /// Spins the transform 100 degrees per second around z, updating once per frame.
    /// </summary>
    IEnumerator LightRotate(Transform objTransform)
    {
        while (true)
        {
            objTransform.Rotate(0, 0, Time.deltaTime * 100);
            yield return WaitFor.EndOfFrame;
        }
    }

    /// <summary>
    /// Returns from the store to the game. The game canvases are enabled before the panel leaves,
    /// so the game is visible behind it.
    /// </summary>
    private IEnumerator CloseStore()
    {
        Scenes.ScreenLock(true);
        GameScene.instance.MainCanvas.gameObject.SetActive(true);
        GameScene.instance.RotateCanvas.gameObject.SetActive(true);
        GameScene.instance.wallCanvas.gameObject.SetActive(true);

        LeanTween.cancel(View.itemNameText.gameObject);
        HideBtn();
        // Applies the saved selections of all three tabs to the game, each as its selected frame
        // minus one.
        GameScene.model.DirectSetFruit(TechMgr.Datastore.GameDb.selectedFruitFrame - 1);
        GameScene.model.DirectSetKnife(TechMgr.Datastore.GameDb.selectedKnifeFrame - 1);
        GameScene.model.DirectSetWall(TechMgr.Datastore.GameDb.selectedWallFrame - 1);
        yield return WaitFor.s0_1;
        StopCoroutine(nameof(StoreSessionTimer));
        // Only the frame clicked on the active tab gets a usage timer, indexed by
        // clickedNowFrameOrder into that tab's FrameData list.
        switch (nowTag)
        {
            case NowStoreTag.Fruit:
                StartCoroutine(nameof(FrameUsedTimer), TechMgr.Datastore.GameDb.fruitFrameDataList[clickedNowFrameOrder]);
                break;
            case NowStoreTag.Knife:
                StartCoroutine(nameof(FrameUsedTimer), TechMgr.Datastore.GameDb.knifeFrameDataList[clickedNowFrameOrder]);
                break;
            case NowStoreTag.Wall:
                StartCoroutine(nameof(FrameUsedTimer), TechMgr.Datastore.GameDb.wallFrameDataList[clickedNowFrameOrder]);
                break;
        }

        // Rect left edge = position − pivot × width. Moving the pivot from 0.5 to 1.5 therefore
        // shifts the panel one full width left at the same local x 0, which slides it off screen.
        View.panel.GetComponent<RectTransform>().pivot = new Vector2(1.5f, 0.5f);
        // On a fruit change, control passes to StageChangeIE. This branch neither unlocks the
        // screen nor hides the store children.
        if (GameModel.isFruitChange)
        {
            GameScene.model.StartCoroutine("StageChangeIE", false);
            LeanTween.moveLocalX(View.panel, 0, 0.5f).setEase(LeanTweenType.easeInOutCubic);
        }
        else
        {
            if (GameScene.model.isTextShowing)
                GameScene.model.riskyCount--;
            // Once the panel is out, the screen unlocks, rotation and timing resume unless the
            // game has failed, and store children are deactivated apart from the names listed.
            // ResumeAll fires after 0.5 seconds to match the slide.
            LeanTween.moveLocalX(View.panel, 0, 0.5f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
            {
                Scenes.ScreenLock(false);
                if (!GameStatus.isFail)
                {
                    GameStatus.canRotate = true;
                    GameStatus.canTiming = true;
                }

                foreach (Transform child in GameScene.instance.StoreCanvas.transform.GetChild(1))
                {
                    if (child.name != "Enter Button" && child.name != "New Item Anime")
                        child.gameObject.SetActive(false);
                }

                foreach (Transform child in GameScene.instance.StoreCanvas.transform)
                {
                    if (child.name != "Panel" && child.name != "Coin Group" && child.name != "Reminder Group" && child.name != "New Tag")
                        child.gameObject.SetActive(false);
                }
            });
            LeanTween.delayedCall(0.5f, () =>
            {
                GameScene.model.ResumeAll();
            });
        }

        // Raises the top group's offsetMax from 0 to 360, the reverse of OpenStore, and hides the
        // group after 0.25 seconds.
        LeanTween.value(View.topGroup, value =>
        {
            View.topGroup.GetComponent<RectTransform>().offsetMax = new Vector2(0, value);
        }, 0, 360, 0.5f).setEase(LeanTweenType.easeOutCubic);
        GameScene.view.iapGroup.btn.GetComponent<Image>().color = GameScene.view.UITextColor;

        yield return new WaitForSeconds(0.25f);
        View.topGroup.SetActive(false);
        GameScene.view.coinText.color = GameScene.view.UITextColor;
        // The new tag may already have been destroyed in OpenStore, so it is checked for null
        // before its bounce is cancelled and its height reset.
        if (View.newTag != null)
        {
            LeanTween.cancel(View.newTag);
            View.newTag.transform.position = new Vector3(View.newTag.transform.position.x, newTagPos.y);
            View.newTag.SetActive(false);
        }

        // Cancels every tab bounce loop that the nowTag setter started and resets each tab's
        // scale.
        LeanTween.cancel(View.storeTab[0].tabObj);
        View.storeTab[0].tabTransform.localScale = Vector3.one;
        LeanTween.cancel(View.storeTab[1].tabObj);
        View.storeTab[1].tabTransform.localScale = Vector3.one;
        LeanTween.cancel(View.storeTab[2].tabObj);
        View.storeTab[2].tabTransform.localScale = Vector3.one;

        if (TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount +
            TechMgr.Datastore.GameDb.holdWallCount <= 3)
        {
            LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0f, 0.1f);
            LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0f, 0.1f);
        }

        // Ends any worm sequence early; cancelling by wormFreeCoinBtn removes all of its chained
        // delayed calls.
        StopCoroutine(nameof(WormAnimation));
        LeanTween.cancel(View.wormFreeCoinBtn);
        for (int i = 0; i < View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }

        if (TechMgr.Datastore.GameDb.canShowStoreTutorial)
            TechMgr.Datastore.GameDb.canShowStoreTutorial = false;
    }

    /// <summary>
    /// Button index 1 opens the IAP panel; any other index does nothing.
    /// </summary>
    public void OnAlertDismissedDelegate(int buttonIndex)
    {
        if (buttonIndex == 1)
            GameScene.ctrl.OnIAPPanelBtnDown();
    }
   
    public void ShowAdVideo()
    {
        // In the editor the coin reward is granted at once without an ad.
        if (OGPlatform.IsEditor)
        {
            GameScene.model.OnVideoRewarded("Coin", 0d);
            return;
        }

        if (TechMgr.Ad.HasVideo())
        {
            TechMgr.Ad.ShowVideo();
        }
        else
        {
            TechMgr.NativeHelper.ShowAlert(
                "Failed to load video",
                "Failed to load video.\nPlease check your network coonection.",
                "Okay",
                null
            );
        }
    }

    /// <summary>
    /// Logs a WormSession with the app time and the index of the store session that OpenStore just
    /// added, then plays the worm frames. wormList needs at least six entries.
    /// </summary>
    private IEnumerator WormAnimation()
    {
        TechMgr.Datastore.GameDb.wormSession.Add(new WormSession
        {
            showOnAppTime = TechMgr.Stats.AccumAppTimeInSeconds,
            showOnStoreSession = TechMgr.Datastore.GameDb.storeSessionList.Count - 1
        });
        View.wormFreeCoinBtn.SetActive(true);

        View.wormList[0].SetActive(true);
        for (int i = 1; i < View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }

        // Timeline: frame 0 shows, then frame 1 at 0.1 s, frame 2 at 0.2 s and frame 3 at 0.4 s.
        // At 3.1 s the peek plays frames 4, 5 for 1 s, 4 and then 3. The 3-second call loops, so
        // the peek repeats every 3 seconds.
        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
        {
            View.wormList[0].SetActive(false);
            View.wormList[1].SetActive(true);
            LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
            {
                View.wormList[1].SetActive(false);
                View.wormList[2].SetActive(true);
                LeanTween.delayedCall(View.wormFreeCoinBtn, 0.2f, () =>
                {
                    View.wormList[2].SetActive(false);
                    View.wormList[3].SetActive(true);
                });
            });
            LeanTween.delayedCall(View.wormFreeCoinBtn, 3, () =>
            {
                View.wormList[3].SetActive(false);
                View.wormList[4].SetActive(true);
                LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
                {
                    View.wormList[4].SetActive(false);
                    View.wormList[5].SetActive(true);
                    LeanTween.delayedCall(View.wormFreeCoinBtn, 1f, () =>
                    {
                        View.wormList[5].SetActive(false);
                        View.wormList[4].SetActive(true);
                        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
                        {
                            View.wormList[4].SetActive(false);
                            View.wormList[3].SetActive(true);
                        });
                    });
                });
            }).setLoopPingPong(-1);
        });

        // Waits for the external end signal and resets the flag so the next worm can wait again.
        yield return new WaitUntil(() => GameStatus.canEndWormAnimation);
        Scenes.ScreenLock(true);
        GameStatus.canEndWormAnimation = false;
        LeanTween.cancel(View.wormFreeCoinBtn);
        for (int i = 0; i < View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }

        // Retreat: frame 1 for 0.5 seconds, then frame 0 for 0.25 seconds, after which the button
        // hides and the screen unlocks.
        View.wormList[1].SetActive(true);
        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.5f, () =>
        {
            View.wormList[1].SetActive(false);
            View.wormList[0].SetActive(true);
            LeanTween.delayedCall(View.wormFreeCoinBtn, 0.25f, () =>
            {
                View.wormList[0].SetActive(false);
                View.wormFreeCoinBtn.SetActive(false);
                Scenes.ScreenLock(false);
            });
        });
    }
}

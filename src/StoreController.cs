/*
 * Drives the in-game store screen: it turns button, tab, frame, scroll and reminder taps into
 * changes on the shared store view and store model, which are held in GameScene statics. Most taps
 * run animations through LeanTween and hold input with Scenes.ScreenLock while they play.
 * Purchases, selections and tab changes are written into TechMgr.Datastore.GameDb, which is then
 * saved. A frame tap reads and writes Model.clickedNowFrameOrder and Model.selectedNowFrame.
 * OnBuyBtnDown and OnSelectBtnDown depend on those two indices, so they must follow OnFrameDown.
 * Time-based work such as closing the store or showing a new item is started on the model by
 * coroutine name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Holds no state of its own; everything it changes lives on the store model, the store view,
/// GameScene or GameDb. Its public methods are meant as UI event targets.
/// </summary>
public class StoreController : MonoBehaviour {
    //==========================================
    #region A. Key Data Structure Declaration and Initialization
    //==========================================
    
    private StoreView View{
        // Reads the shared static, so every controller instance and the rest of GameScene see the
        // same view object.
        get{
            return GameScene.storeView;
        }
        set{
            GameScene.storeView = value;
        }
    }
    /// <summary>
    /// Backed by GameScene.storeModel in the same way as View. Assigning here replaces the model
    /// for all other users of that static.
    /// </summary>
    private StoreModel Model{
        get{
            return GameScene.storeModel;
        }
        set{
            GameScene.storeModel = value;
        }
    }
    /// <summary>
    /// Maps the current tab to its persisted sold-flag list in GameDb, so callers can index by
    /// frame order without checking the tab. Any tag other than Fruit or Knife reads the wall list.
    /// </summary>
    private List<bool> isSoldNowFrame{
        get{
            switch(Model.nowTag){
                case NowStoreTag.Fruit:
                    return TechMgr.Datastore.GameDb.isSoldFruitFrame;
                case NowStoreTag.Knife:
                    return TechMgr.Datastore.GameDb.isSoldKnifeFrame;
                default:
                    return TechMgr.Datastore.GameDb.isSoldWallFrame;
            }
        } 
        // Only the three named tags write back. Any other value of Model.nowTag leaves all three
        // lists unchanged.
        set{
            switch(Model.nowTag){
                case NowStoreTag.Fruit:
                    TechMgr.Datastore.GameDb.isSoldFruitFrame = value;
                break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.isSoldKnifeFrame = value;
                break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.isSoldWallFrame = value;
                break;
            }
        }
    }
    
    #endregion
    //==========================================
    #region X. Export Functions
    //==========================================
    public void OnStoreBtnDown(){
        // All three flags must allow it. One is global game status and one is the store model's
        // own flag, so the intro or either gate can block the store.
        if( GameStatus.isIntroShowing == false && 
            GameStatus.canOpenStore == true &&
            Model.canOpenStore == true){
            //---------------------------------
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button );
            // Locks input before the store opens. This method never unlocks it, so releasing the
            // lock is left to the opening sequence.
            Scenes.ScreenLock(true);
            View.btnNotice.SetActive(false);
            // Cancels any tween still running on the entry button, then sets its rect offsets to
            // fixed values. This keeps a cancelled tween from leaving the button partly animated.
            LeanTween.cancel(View.enterBtn);
            View.enterBtn.GetComponent<RectTransform>().offsetMax = new Vector2( 229,222 );
            View.enterBtn.GetComponent<RectTransform>().offsetMin = new Vector2( -5,0 );
            // This entry passes 0; the reminder path in OnReminderPointerDown opens the store with
            // 1.
            Model.OpenStore(0);            
        }
    }
    
    
    public void OnNewItemPointerDown(){
        // Only raises a flag for the model to act on; nothing here hides the item.
        Model.canHideNewItem = true;
    }
    /// <summary>
    /// selectTag is the raw tab index. It is cast straight to NowStoreTag and compared with
    /// TagButtonID, so both enums must share the order of View.storeTab.
    /// </summary>
    public void OnTagDown(int selectTag){
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button );
        //---------------------------------
        for(int i=0; i<View.storeTab.Length; i++){
            // Exactly one tab base is active and tinted with the selection color. An out-of-range
            // selectTag leaves every tab off and white.
            View.storeTab[i].baseObj.SetActive(i==selectTag);
            View.storeTab[i].tagText.color = (i==selectTag)? View.selectTabColor: Color.white;
        }
        Model.nowTag = (NowStoreTag)selectTag;
        // All three panels are hidden first so that only the chosen one is shown. The scroll
        // view's content is pointed at that panel's RectTransform, so scrolling moves the visible
        // list.
        View.fruitPanel.SetActive(false);
        View.knifePanel.SetActive(false);
        View.wallPanel.SetActive(false);
        switch(Model.nowTag){
            case NowStoreTag.Fruit:
                View.fruitPanel.SetActive(true);
                View.scrollView.content = View.fruitPanelRT;
                break;
            case NowStoreTag.Knife:
                View.knifePanel.SetActive(true);
                View.scrollView.content = View.knifePanelRT;
                break;
            case NowStoreTag.Wall:
                View.wallPanel.SetActive(true);
                View.scrollView.content = View.wallPanelRT;
                break;
        }
        // Moves the selection marker onto the frame stored in Model.selectedNowFrame, indexed into
        // Model.nowFrameList. Any action buttons left over from the previous tab are then hidden.
        Model.SelectFrameSwitch(Model.nowFrameList[Model.selectedNowFrame].self.transform);
        Model.HideBtn();
        //---------------------------------
        if(selectTag == (int)TagButtonID.KNIFE){
            if(Model.isStoreTagActived[1] == false){
                View.newTag.transform.position = new Vector3(3, Model.newTagPos.y, 0);
                View.newTag.SetActive(true);
            }else{
                if(View.newTag != null){
                    Destroy(View.newTag);
                }
            }
            if(Model.isStoreTagActived[0] == false){
                Model.isStoreTagActived[0] = true;
            }
        }else if(selectTag == (int)TagButtonID.WALL){
            // Visiting the wall tab sets the second flag. If the knife tab was already seen, the
            // marker object is destroyed here as well.
            if(Model.isStoreTagActived[1] == false){
                Model.isStoreTagActived[1] = true;
            }
            if(Model.isStoreTagActived[0] == true){
                Destroy(View.newTag);
            }
        }
        //---------------------------------
        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].isChangedTag = true;
        // Syncs the last-clicked index to the current selection. A first tap on the already
        // selected frame then counts as a repeat tap in OnFrameDown.
        Model.clickedNowFrameOrder = Model.selectedNowFrame;
        Model.StartCoroutine("SwitchTick");
    }
    /// <summary>
    /// Handles the first and second taps on a frame. A frame whose sku is the string "Null" is
    /// ignored entirely, with no sound.
    /// </summary>
    public void OnFrameDown(int clickedFrameOrder){
        if(Model.nowFrameList[clickedFrameOrder].sku != "Null"){
            // Moves the highlight only to frames that are sold, or unsold and not at a multiple of
            // 3. Frame 0 also requires the current tab's slot 0 to be sold, and the tap must be on
            // a different frame than last time. Example: unsold frame 6 gives 6 % 3 == 0, so the
            // highlight stays where it is.
            if( Model.nowFrameList[clickedFrameOrder].isSold == true || 
                ( Model.nowFrameList[clickedFrameOrder].isSold == false && clickedFrameOrder%3 != 0 )
              ){
                if( clickedFrameOrder > 0  ||
                    isSoldNowFrame[0] == true
                  ){
                    if(clickedFrameOrder != Model.clickedNowFrameOrder){
                        Model.SelectFrameSwitch(Model.nowFrameList[clickedFrameOrder].self.transform);
                    }
                }    
            }
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button );
            //---------------------------------
            if(Model.nowFrameList[clickedFrameOrder].isSold == true){
                if(clickedFrameOrder == Model.clickedNowFrameOrder){
                    Model.StartCoroutine("CloseStore");
                    Model.StartCoroutine("SwitchTick");
                }else{
                    Model.ShowSelectBtn();
                }
                //---------------------------------
                Model.clickedNowFrameOrder = clickedFrameOrder;
                Model.selectedNowFrame = clickedFrameOrder;
                Model.SelectAnimation(Model.nowFrameList[clickedFrameOrder].self.transform);
                // Records which frame and sku were chosen for the current tab in the latest store
                // session. Only the last choice per tab is kept.
                switch(Model.nowTag){
                    case NowStoreTag.Fruit:
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_ChangeOrder = Model.selectedNowFrame;
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
                        break;
                    case NowStoreTag.Knife:
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_ChangeOrder = Model.selectedNowFrame;
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
                        break;
                    case NowStoreTag.Wall:
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_ChangeOrder = Model.selectedNowFrame;
                        TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
                        break;
                }
            }else if(clickedFrameOrder > 0){
                // Knife frames at multiples of 3 are the boss-locked ones. They show an alert
                // naming the stage from OGTuner's bossStageList and never reach buying. Example:
                // frame 9 reads bossStageList[1]. A multiple of 3 with no matching case shows
                // nothing. This branch does not update clickedNowFrameOrder.
                if(Model.nowTag == NowStoreTag.Knife && clickedFrameOrder%3 == 0){
                    switch(clickedFrameOrder){
                        case 3:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[0] + " (Boss 1) to unlock this knife for free!", "Okay", null);
                            break;
                        case 9:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[1] + " (Boss 2) to unlock this knife for free!", "Okay", null);
                            break;
                        case 12:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[2] + " (Boss 3) to unlock this knife for free!", "Okay", null);
                            break;
                        case 21:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[3] + " (Boss 4) to unlock this knife for free!", "Okay", null);
                            break;
                        case 27:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[4] + " (Boss 5) to unlock this knife for free!", "Okay", null);
                            break;
                        case 6:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[5] + " (Boss 6) to unlock this knife for free!", "Okay", null);
                            break;
                        case 24:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[6] + " (Boss 7) to unlock this knife for free!", "Okay", null);
                            break;
                        case 18:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[7] + " (Boss 8) to unlock this knife for free!", "Okay", null);
                            break;
                        case 15:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[8] + " (Boss 9) to unlock this knife for free!", "Okay", null);
                            break;
                        case 30:
                            TechMgr.NativeHelper.ShowAlert("Locked", "Clear level " + OGTuner.globalParam.bossStageList[9] + " (Boss 10) to unlock this knife for free!", "Okay", null);
                            break;
                        case 28:
                            break;
                        case 29:
                            break;
                    }
                    
                }else{  
                    // A second tap on the same unsold frame buys it directly, using the
                    // clickedNowFrameOrder that the first tap stored below.
                    if(clickedFrameOrder == Model.clickedNowFrameOrder){
                        OnBuyBtnDown();
                    }else if(clickedFrameOrder > 0){
                        // Positions the hint dialog 1.2 world units above the tapped frame. The
                        // dialog is faded in to 0.8 alpha over 0.5 s only while three or fewer
                        // items are held in total.
                        View.dialogBox.transform.position = new Vector3(Model.nowFrameList[clickedFrameOrder].self.transform.position.x, Model.nowFrameList[clickedFrameOrder].self.transform.position.y + 1.2f, 0);
                        if(TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3){  //db: tutorial FTUE
                            LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0.8f, 0.5f);
                            LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0.8f, 0.5f);
                        }
                        Model.ShowBuyBtn();
                    }else{
                        Model.HideBtn();
                    }
                    //---------------------------------
                    Model.clickedNowFrameOrder = clickedFrameOrder;

                }
            }
        }
    }
    /// <summary>
    /// Buys the frame at Model.clickedNowFrameOrder on the current tab. Input is locked first; each
    /// branch below decides when it is released.
    /// </summary>
    public void OnBuyBtnDown(){
        Scenes.ScreenLock(true);
        // Fades the hint dialog out under the same three-or-fewer-items rule that faded it in.
        if(TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3){  //db: tutorial FTUE
            LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0, 0.5f);
            LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0, 0.5f);
        }
        // Affordability uses the price from nowFrameList. The successful branch subtracts the
        // price from the tab's own view frame list instead.
        if(GameScene.model.coinHoldCount < Model.nowFrameList[Model.clickedNowFrameOrder].price){ //没钱
            //---------------------------------
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
            
            // Punches the buy button group up to 1.4 scale, then settles it to 1.3.
            LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.4f,1.4f,1),  0.05f).setEase(LeanTweenType.easeOutSine).setOnComplete( ()=>{ //动画层
                LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.3f,1.3f,1),  0.1f).setEase(LeanTweenType.easeInSine);
            });
            
            // Shakes the coin counter. Each ping-pong step goes out and comes back, with offsets
            // of 12 then 6 measured from the position at the moment that step starts. The end of
            // the last vertical step is what releases the screen lock.
            LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y - 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                    LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                        LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                            Scenes.ScreenLock(false);
                        });
                    });
                });
            });
            // The horizontal shake runs alongside the vertical one with the same 12 and 6 offsets
            // but no unlock at the end.
            LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x + 12, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x - 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                    LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                        LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                    });
                });
            });
            
			// The coin base shakes opposite to the counter (down where the counter goes up, left
			// where it goes right), so the two move apart.
			LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y - 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                    LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                        LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                    });
                });
            });
            LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x - 12, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                    LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete( ()=>{ //动画层
                        LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                    });
                });
            });
            
            // Locks input again before the delayed alert.
            Scenes.ScreenLock(true);
            // After 0.2 s, a not-enough-coins record is added with the app time, the current stage
            // timer and the stage order. The reward type is then set to "Coin" before the alert is
            // offered.
            LeanTween.delayedCall(0.2f, ()=>{
                //---------------------------------
                TechMgr.Datastore.GameDb.notEnoughCoinSessionList.Add(new NotEnoughCoinSession{
                    onAppTime = TechMgr.Stats.AccumAppTimeInSeconds,
                    onStageTime = TechMgr.Datastore.GameDb.stageDataList[GameScene.model.nowStageOrder].stageTimer,
                    onStageOrder = GameScene.model.nowStageOrder
                });
                GameStatus.videoRewardType = "Coin";
                TechMgr.NativeHelper.ShowAlert("No enough coins!", "Uh-oh, you don’t have enough coins to buy this knife.\nWatch a video to get "+ OGTuner.globalParam.videoFreeCoin +" free coins!", "Not Now", "Sure!",
                    //回调
                    (value)=>{ 
                        //---------------------------------
                        TechMgr.Datastore.GameDb.notEnoughCoinSessionList[TechMgr.Datastore.GameDb.notEnoughCoinSessionList.Count-1].isSelectYes = (value == 1);
                        GameScene.storeModel.OnAlertDismissedDelegate(value);
         
                    }
                );
            });
        }else{  //还有钱
            // Removes only the first entry whose price equals this item's price. Duplicate prices
            // stay, and the list is left unchanged if none match.
            for(int i=0; i<Model.lockedItemPriceList.Count; i++){
                if(Model.lockedItemPriceList[i] == Model.nowFrameList[Model.clickedNowFrameOrder].price){
                    Model.lockedItemPriceList.RemoveAt(i);
                    break;
                }
            }
            // All three tab branches follow the same order. The analytics record is built before
            // coins are subtracted, so unlockOnCoinBalanceBefore holds the pre-purchase balance.
            // Reordering those steps would log the balance after the purchase.
            switch(Model.nowTag){
                case NowStoreTag.Fruit:
                    // Clearing the Image material makes it draw with Unity's default UI material.
                    // For fruit and knife this is the second child of the item object; for walls
                    // it is the item object itself.
                    TechMgr.Datastore.GameDb.holdFruitCount ++;
                    (View.fruitFrameList[Model.clickedNowFrameOrder].itemObj.transform.GetChild(1).GetComponent<Image>()).material = null;
                    View.fruitFrameList[Model.clickedNowFrameOrder].isSold = true;
                    TechMgr.Datastore.GameDb.fruitUnlockCount ++;
                    TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics{
                        itemType = "Fruit",
                        sku = (Model.nowFrameList[Model.clickedNowFrameOrder].sku),
                        price = View.fruitFrameList[Model.clickedNowFrameOrder].price,
                        unlockOnAppTime = (int)TechMgr.Stats.AppTimeInSeconds,
                        unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder,
                        unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount,
                        unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count-1
                    });
                    // Links the frame's saved data to the analytics entry just appended, at the
                    // last index, and resets its usage counters to zero.
                    TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count-1;
                    TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
                    TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;
                    Model.SetSoldFrame(View.fruitFrameList[Model.clickedNowFrameOrder]);
                    Model.selectedNowFrame = Model.clickedNowFrameOrder;
                    
                    // Deducts the view frame's price and persists the sold flag by frame order.
                    // The item object is then renamed to its sku.
                    GameScene.model.coinHoldCount = GameScene.model.coinHoldCount - View.fruitFrameList[Model.clickedNowFrameOrder].price;
                    TechMgr.Datastore.GameDb.isSoldFruitFrame[Model.clickedNowFrameOrder] = true;
                    View.fruitFrameList[Model.clickedNowFrameOrder].itemObj.name = View.fruitFrameList[Model.clickedNowFrameOrder].sku;
                    Model.StartCoroutine("ShowNewItem", View.fruitFrameList[Model.clickedNowFrameOrder]);
                    
                    // Appends to per-session buy lists, so several purchases in one store visit
                    // are all kept.
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);
                break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.holdKnifeCount ++;
                    (View.knifeFrameList[Model.clickedNowFrameOrder].itemObj.transform.GetChild(1).GetComponent<Image>()).material = null;
                    View.knifeFrameList[Model.clickedNowFrameOrder].isSold = true;
                    TechMgr.Datastore.GameDb.knifeUnlockCount ++;
                    TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics{
                        itemType = "Knife",
                        sku = (Model.nowFrameList[Model.clickedNowFrameOrder].sku),
                        price = View.knifeFrameList[Model.clickedNowFrameOrder].price,
                        unlockOnAppTime = (int)TechMgr.Stats.AppTimeInSeconds,
                        unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder,
                        unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount,
                        unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count-1
                    });
                    TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count-1;
                    TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
                    TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;
                    Model.SetSoldFrame(View.knifeFrameList[Model.clickedNowFrameOrder]);
                    Model.selectedNowFrame = Model.clickedNowFrameOrder;
                    
                    GameScene.model.coinHoldCount = GameScene.model.coinHoldCount - View.knifeFrameList[Model.clickedNowFrameOrder].price;
                    TechMgr.Datastore.GameDb.isSoldKnifeFrame[Model.clickedNowFrameOrder] = true;
                    View.knifeFrameList[Model.clickedNowFrameOrder].itemObj.name = View.knifeFrameList[Model.clickedNowFrameOrder].sku;
                    Model.StartCoroutine("ShowNewItem", View.knifeFrameList[Model.clickedNowFrameOrder]);
                    
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);
                break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.holdWallCount ++;
                    (View.wallFrameList[Model.clickedNowFrameOrder].itemObj.GetComponent<Image>()).material = null;
					View.wallFrameList[Model.clickedNowFrameOrder].isSold = true;
                    TechMgr.Datastore.GameDb.wallUnlockCount ++;
                    TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics{
                        itemType = "Wall",
                        sku = (Model.nowFrameList[Model.clickedNowFrameOrder].sku),
                        price = View.wallFrameList[Model.clickedNowFrameOrder].price,
                        unlockOnAppTime = (int)TechMgr.Stats.AppTimeInSeconds,
                        unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder,
                        unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount,
                        unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count-1
                    });
                    TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count-1;
                    TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
                    TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;
                    Model.SetSoldFrame(View.wallFrameList[Model.clickedNowFrameOrder]);
                    Model.selectedNowFrame = Model.clickedNowFrameOrder;
                    
                    GameScene.model.coinHoldCount = GameScene.model.coinHoldCount - View.wallFrameList[Model.clickedNowFrameOrder].price;
                    TechMgr.Datastore.GameDb.isSoldWallFrame[Model.clickedNowFrameOrder] = true;
                    View.wallFrameList[Model.clickedNowFrameOrder].itemObj.name = View.wallFrameList[Model.clickedNowFrameOrder].sku;
                    Model.StartCoroutine("ShowNewItem", View.wallFrameList[Model.clickedNowFrameOrder]);
                    
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
                    TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);
                break;
            }
            // Checked after the hold count was incremented. The tutorial scroll listener is
            // removed only while the new total is still three or fewer.
            if(TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3){  //db: tutorial FTUE
                View.scrollView.onValueChanged.RemoveListener(OnScrollValueChange);
            }
            //---------------------------------
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Unlock );
            // Shows the name of the model's selectedItem and saves GameDb to disk. The screen lock
            // taken at the start is not released in this branch.
            View.itemNameText.text = Model.selectedItem.name;
            TechMgr.Datastore.SaveGameDbToDisk();
            Model.HideBtn();
        }
                
    }
    /// <summary>
    /// Confirms the frame chosen by OnFrameDown. Unlike OnExitBtnDown it also starts SwitchTick,
    /// then logs the choice into the latest store session.
    /// </summary>
    public void OnSelectBtnDown(){

        Model.StartCoroutine("CloseStore");
        Model.StartCoroutine("SwitchTick");

        switch(Model.nowTag){
            case NowStoreTag.Fruit:
                // Order comes from selectedNowFrame and sku from clickedNowFrameOrder. The
                // sold-frame branch of OnFrameDown sets both to the same frame before this button
                // appears.
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_ChangeOrder = Model.selectedNowFrame;
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].fruitFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
                break;
            case NowStoreTag.Knife:
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_ChangeOrder = Model.selectedNowFrame;
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].knifeFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
                break;
            case NowStoreTag.Wall:
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_ChangeOrder = Model.selectedNowFrame;
                TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count-1].wallFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
                break;
        }
    
    }
    
    
    /// <summary>
    /// Answers the reminder banner: isOpenStore is true to open the store, false to dismiss. The
    /// choice is appended to reminderSelectedList in call order.
    /// </summary>
    public void OnReminderPointerDown(bool isOpenStore){
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);        
        //---------------------------------
        Scenes.ScreenLock(true);
            TechMgr.Datastore.GameDb.reminderSelectedList.Add(isOpenStore);
        LeanTween.cancel(View.reminderItem);
        // The banner nudges 40 units right over 0.15 s, then slides to Model.bannerObjX over 0.4
        // s. After that the reminder group is hidden and its showing flag cleared.
        LeanTween.moveLocalX(View.reminder.bannerObj, View.reminder.bannerObj.transform.localPosition.x + 40, 0.15f).setEase(LeanTweenType.easeOutSine).setOnComplete(()=>{
            LeanTween.moveLocalX(View.reminder.bannerObj, Model.bannerObjX, 0.4f).setEase(LeanTweenType.easeInSine).setOnComplete(()=>{
                View.reminder.groupObj.SetActive(false);
                Model.isReminderShowing = false;
            });
            // When opening, the store opens 0.3 s after the nudge ends with the lock still held.
            // When dismissing, input is unlocked at that point, while the slide-out is still
            // running.
            if(isOpenStore){
                LeanTween.delayedCall(0.3f, ()=>{
                    Model.OpenStore(1);
                });
                
            }else{
                Scenes.ScreenLock(false);
            }
        });
        
        LeanTween.alpha(View.reminder.shadowRT, 0, 1.0f);
        // A coroutine stopped by name this way must have been started by name on the same model.
        Model.StopCoroutine("LightRotate");
    }
    /// <summary>
    /// Closes the store without starting SwitchTick and without logging anything.
    /// </summary>
    public void OnExitBtnDown(){
        Model.StartCoroutine("CloseStore");
    }
    
    /// <summary>
    /// Scroll listener used during the tutorial. The first scroll event starts a 0.1 s fade of the
    /// hint dialog.
    /// </summary>
    public void OnScrollValueChange(Vector2 value){
        if( TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3
            && Model.isDialogBoxHiding == false
            ){  //db: tutorial FTUE
            // Set before the fade and cleared only on its completion, so continuous scroll events
            // do not restart the tween every frame.
            Model.isDialogBoxHiding = true;
            LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0, 0.1f);
            LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0, 0.1f).setOnComplete(()=>{
				Model.isDialogBoxHiding = false;
			});
        }
    }
    /// <summary>
    /// Opens the worm reward dialog. It shows the reward coin amount from OGTuner and hides the
    /// worm button so the offer cannot be tapped again. The tap is then marked on the latest worm
    /// session.
    /// </summary>
    public void OnWormBtnDown(){
        Scenes.ScreenLock(true);
        GameScene.view.wormDialogPanel.coinText.text = OGTuner.globalParam.wormRewardCoin+"";
        // Cancelling tweens on the worm object also drops its delayed calls from an earlier
        // opening. Those calls are tied to the same object below. The worm's rotation is then
        // reset to zero.
        LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
        GameScene.view.wormDialogPanel.worm.transform.eulerAngles = new Vector3(0, 0, 0);
        
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Poke_Kiwi);
        GameScene.view.wormDialogPanel.self.SetActive(true);
        
        View.wormFreeCoinBtn.SetActive(false);
    
    	// The window and both buttons start at zero scale. The window grows to full size over 0.5
    	// s.
    	GameScene.view.wormDialogPanel.window.transform.localScale = new Vector2(0, 0);
    	LeanTween.scale(GameScene.view.wormDialogPanel.window, new Vector3(1,1,1), 0.5f).setEaseOutSine();
    	
    	GameScene.view.wormDialogPanel.yesBtn.transform.localScale = new Vector2(0, 0);
    	GameScene.view.wormDialogPanel.noBtn.transform.localScale = new Vector2(0, 0);
    	
    	// Keeps the worm's resting position, then parks it at x = 1500 so it can slide back in.
    	var tmpV3 = GameScene.view.wormDialogPanel.worm.transform.localPosition;
    	GameScene.view.wormDialogPanel.worm.transform.localPosition = new Vector3(1500, tmpV3.y, tmpV3.z);
    	GameScene.view.wormDialogPanel.worm_Face0.SetActive(true);
		GameScene.view.wormDialogPanel.worm_Face1.SetActive(false);
    	// After 0.25 s the worm slides to 50 units left of its rest position over 0.25 s, then
    	// settles back to rest. A further 0.25 s later both buttons grow in. Each path unlocks the
    	// screen when it finishes.
    	LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.25f, ()=>{
    		LeanTween.moveLocal(GameScene.view.wormDialogPanel.worm, new Vector3(tmpV3.x-50, tmpV3.y, tmpV3.z), 0.25f).setEaseOutSine().setOnComplete(()=>{
    			LeanTween.moveLocal(GameScene.view.wormDialogPanel.worm, tmpV3, 0.2f).setEaseInOutSine();
    			Scenes.ScreenLock(false);
    		});
    		LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.25f, ()=>{
    			LeanTween.scale(GameScene.view.wormDialogPanel.yesBtn, new Vector3(1,1,1), 0.25f).setEaseOutSine();
    			LeanTween.scale(GameScene.view.wormDialogPanel.noBtn, new Vector3(1,1,1), 0.25f).setEaseOutSine().setOnComplete(()=>{
    				Scenes.ScreenLock(false);
    			});
    		});
    		
    		// Starts an endless sway toward 3 degrees and back on the worm's Z axis.
    		LeanTween.rotateZ(GameScene.view.wormDialogPanel.worm, 3, 1.0f).setEaseInOutSine().setLoopPingPong(-1);
    	});
    	
    	// Starting 4 s in, this looping delayed call blinks the eyes twice by swapping the two eye
    	// objects for 0.1 s, 0.05 s and 0.1 s.
    	LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 4, ()=>{
    		GameScene.view.wormDialogPanel.worm_Eye0.SetActive(false);
			GameScene.view.wormDialogPanel.worm_Eye1.SetActive(true);
			LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.1f, ()=>{
				GameScene.view.wormDialogPanel.worm_Eye0.SetActive(true);
				GameScene.view.wormDialogPanel.worm_Eye1.SetActive(false);
				LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.05f, ()=>{
					GameScene.view.wormDialogPanel.worm_Eye0.SetActive(false);
					GameScene.view.wormDialogPanel.worm_Eye1.SetActive(true);
					LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.1f, ()=>{
						GameScene.view.wormDialogPanel.worm_Eye0.SetActive(true);
						GameScene.view.wormDialogPanel.worm_Eye1.SetActive(false);
					});
				});
			});
    	}).setLoopPingPong(-1);
    	// Indexes the last wormSession entry, so a session must have been added before this button
    	// can be pressed.
    	TechMgr.Datastore.GameDb.wormSession[TechMgr.Datastore.GameDb.wormSession.Count-1].isTapped = true;
    }
    
    
    #endregion
    //==========================================
    /// <summary>
    /// The store tabs, in the order of NowStoreTag and storeTab.
    /// </summary>
    public enum TagButtonID{
        FRUIT,
        /// <summary>
        /// KNIFE and WALL are compared with OnTagDown's raw int argument, so their values (1 and 2)
        /// must match the tab indices.
        /// </summary>
        KNIFE,
        WALL
    }
}

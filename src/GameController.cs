/*
 * Receives UI taps for the game screen and turns them into changes of the shared GameStatus,
 * GameDb and GameScene state, LeanTween animations and coroutines on GameScene.model or
 * GameScene.main. Many handlers lock the screen with Scenes.ScreenLock(true) while a tween plays
 * and unlock it in a completion callback or delayed call. Video rewards run directly in the
 * editor, otherwise show an ad if one is loaded or a native alert. Session lists in GameDb are
 * logged by writing to their last entry, which must already exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TechMgr.Datastore;
using TechMgr;

public class GameController : MonoBehaviour
{
    float firstY;
    float lastY;

    bool canPlaySfx = true;

    public void TapScreen()
    {
        // menuImg[1] being active marks the menu as open, so the tap closes it instead of playing.
        // The slide targets x 0 when menuImg[0] is already active and 450 otherwise, and the
        // screen stays locked for the 0.5 second tween.
        if(Menu.instance.menuImg[1].activeSelf)
        {
            Scenes.ScreenLock(true);
            LeanTween.moveX(Menu.instance.menuRect, Menu.instance.menuImg[0].activeSelf ? 0f: 450f, 0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setOnComplete(() => { Scenes.ScreenLock(false); });
            Menu.instance.menuImg[0].SetActive(true);
            Menu.instance.menuImg[1].SetActive(false);
        }else
        {
            // After a failure a tap restores the fail screen: the store opens only once a stage
            // above zero has been reached, and the gift group slides back to its stored position.
            if (GameStatus.isFail)
            {
                if (GameDb.highestStageOrderStay > 0)
                {
                    GameScene.view.ActiveStoreUI(true);
                }
                LeanTween.moveY(GameScene.view.giftGroup.self, GameScene.view.giftGroup.selfPos.y, .25f)
                                .setEase(LeanTweenType.easeOutSine);
                if (GameDb.canGetGift)
                {
                    // The icon's scale and position are reset before the gift bar is shown 0.25
                    // seconds later, matching the 0.25 second slide.
                    GameScene.view.giftGroup.icon.transform.localScale = Vector3.one;
                    GameScene.view.giftGroup.icon.transform.localPosition = GameScene.view.giftGroup.iconLPos;
                    LeanTween.delayedCall(GameScene.view.giftGroup.icon, .25f, () => GameScene.model.ShowGiftBar());
                }
                if (GameStatus.nowMission == 0)
                {
                    GameScene.model.StartCoroutine("StageChangeIE", false);
                }
            }else if ((GameStatus.nowMission == 0 && GameStatus.nowKnifeLeft > 0) //判定條件
                || (GameStatus.nowMission != 0 && GameStatus.totalLeftKnife > 0))
            {
                // Reached only when knives remain: the per-stage nowKnifeLeft for mission 0, or
                // totalLeftKnife for other missions.
                GameStatus.canJudge = true;
                GameScene.view.playerKnife.SetActive(true);
                GameScene.view.playerKnifeStaticShadow.SetActive(true);
                // canShot gates firing: it is cleared before Shot restarts, so further taps skip
                // the restart until it is set true again, and stopping first keeps a single Shot
                // coroutine running.
                if (GameStatus.canShot)
                {
                    GameStatus.canShot = false;
                    GameScene.main.StopCoroutine("Shot");
                    GameScene.main.StartCoroutine("Shot");
                }
            }
        }
    }

    public void OnReviveYesBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameStatus.videoRewardType = "Revive";
        // In the editor the reward callback runs at once with an empty id and zero; elsewhere an
        // ad plays if loaded, or an alert is shown.
        if(OGPlatform.IsEditor)
        {
            GameScene.model.OnVideoRewarded(string.Empty, 0);
        }else if(TechMgr.Ad.HasVideo())
        {
            TechMgr.Ad.ShowVideo();
        }else
        {
            TechMgr.NativeHelper.ShowAlert("Failed to load video", "Failed to load video.\nPlease check your network connection.", "Okay");
        }
        // Set on the newest revive session after whichever branch ran, the alert branch included.
        GameDb.reviveSessionList[GameDb.reviveSessionList.Count - 1].isRevive = true;
    }

    public void OnIntroOkBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // Ping-pong once: the button dips 20 units and returns, 0.1 seconds each way.
        LeanTween.moveLocalY(GameScene.view.introGroup.okButton, GameScene.view.introGroup.okButton.transform.localPosition.y - 20, .1f)
                          .setLoopPingPong(1);
        GameStatus.canSkipIntro = true;
    }

    public void OnShareConfirmBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.StartCoroutine("ScreenShotAndShare");
    }

    public void OnShareCancelBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // Mirrors the fail path in TapScreen: the share panel may close, and the gift group and
        // gift bar are restored.
        GameScene.model.canCloseSharePanel = true;
        LeanTween.moveY(GameScene.view.giftGroup.self, GameScene.view.giftGroup.selfPos.y, .25f)
                .setEase(LeanTweenType.easeOutSine);
        GameScene.view.giftGroup.icon.transform.localScale = Vector3.one;
        GameScene.view.giftGroup.icon.transform.localPosition = GameScene.view.giftGroup.iconLPos;
        LeanTween.delayedCall(GameScene.view.giftGroup.icon, .25f, () => GameScene.model.ShowGiftBar());
    }

    public void OnTipPointerDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        if(GameStatus.canSkipTip)
        {
            GameModel.isSkipTip = true;
        }
    }

    public void OnTipCoinPointerDown()
    {
        // Tip coins are counted per tip in tipCoinLeftList at nowTipOrder. With 1 left, the
        // button's tween is cancelled, the count drops to 0 and the last coin flies; the next tap
        // finds 0 and hides the button.
        if(GameDb.tipCoinLeftList[GameStatus.nowTipOrder] == 1)
        {
            LeanTween.cancel(GameView.tipCoinBtnObj);
        }
        if(GameDb.tipCoinLeftList[GameStatus.nowTipOrder] > 0)
        {
            GameDb.tipCoinLeftList[GameStatus.nowTipOrder]--;
            // The newest tip session counts the coin at once, while the held and earned totals
            // rise only when the flight ends.
            GameDb.tipSessionList[GameDb.tipSessionList.Count - 1].coinEarn++;

            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinGet);

            GameObject coinObj = GameView.tipCoinBtnObj.transform.GetChild(0).gameObject;

            coinObj.SetActive(true);

            Transform originalParent = transform.parent;
            // Moving the coin to tempGroup detaches it from the button, so the button's bounce and
            // later hiding do not carry it.
            coinObj.transform.SetParent(GameScene.view.tempGroup.transform);

            LeanTween.moveY(GameView.tipCoinBtnObj, GameView.tipCoinBtnObj.transform.position.y - 0.1f, 0.05f).setLoopPingPong(1);
            LeanTween.scale(GameView.tipCoinBtnObj, new Vector3(0.9f, 0.9f, 1f), 0.05f).setLoopPingPong(1);

            LeanTween.move(coinObj, GameScene.view.coinImgTrans.position, 0.5f).setEase(LeanTweenType.easeOutExpo);
            // Both x and y scale from localScale.x times 0.4, so a coin at scale 1 shrinks to 0.4
            // over 0.4 seconds while it moves for 0.5.
            LeanTween.scale(coinObj, new Vector3(coinObj.transform.localScale.x * 0.4f, coinObj.transform.localScale.x * 0.4f, 1f), 0.4f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.alpha(coinObj.GetComponent<RectTransform>(), 0, 0.5f).setEase(LeanTweenType.easeInSine)
            .setOnComplete(() => 
            {
                coinObj.SetActive(false);
                GameScene.model.coinHoldCount++;
                GameDb.coinEarnedCount++;
            });
        }
        else
        {
            GameView.tipCoinBtnObj.GetComponent<Button>().interactable = false;

            GameView.tipCoinBtnObj.SetActive(false);
        }
    }

    public void OnReviveAnimationPointerDown()
    {
        GameScene.model.reviveAnimationOrder ++;
    }

    public void OnWormYesBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // The screen stays locked from here until the delayed call at 1.75 seconds.
        Scenes.ScreenLock(true);
        LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
        GameScene.view.wormDialogPanel.worm_Face0.SetActive(false);
        GameScene.view.wormDialogPanel.worm_Face1.SetActive(true);

        Vector3 tmpV3 = GameScene.view.wormDialogPanel.heart.transform.position;
        GameScene.view.wormDialogPanel.heart.GetComponent<Image>().color = Color.white;
        // Heart timeline: move to world (0, 2, 0) in 0.25 s, wait 0.25 s, fade over 1.25 s, ending
        // at 1.75 s, while the scale grows to one over 1.5 s.
        LeanTween.move(GameScene.view.wormDialogPanel.heart, new Vector3(0f, 2f, 0f), .25f).setEase(LeanTweenType.easeOutSine)
                 .setOnComplete(() => 
                 {
                     LeanTween.delayedCall(0.25f, () => 
                     {
                         LeanTween.alpha(GameScene.view.wormDialogPanel.heart.GetComponent<RectTransform>(), 0f, 1.25f);
                     });
                 });
        LeanTween.scale(GameScene.view.wormDialogPanel.heart, Vector3.one, 1.5f).setEase(LeanTweenType.easeOutQuad);
        // At 1.75 s the fade has finished; the ad is requested as a Worm coin reward and the heart
        // is reset to zero scale at its saved position for the next use.
        LeanTween.delayedCall(1.75f, () => 
        {
            GameStatus.videoRewardType = "Coin";
            Scenes.ScreenLock(false);
            GameStatus.coinRewardType = CoinRewardType.Worm;
            GameScene.storeModel.ShowAdVideo();
            GameScene.view.wormDialogPanel.heart.transform.localScale = Vector3.zero;
            GameScene.view.wormDialogPanel.heart.transform.position = tmpV3;
        });

        // Logged on the newest worm session as soon as the button is tapped, before the ad.
        GameDb.wormSession[GameDb.wormSession.Count - 1].tappedBtn = true;
    }

    public void OnWormNoBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.view.wormDialogPanel.self.SetActive(false);
        GameScene.storeView.wormFreeCoinBtn.SetActive(true);
        LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
    }

    public void OnGiftBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.StartCoroutine("ShowPokeKnifeGift");
    }

    public void OnBossRewardBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

        // The store's clicked frame and the saved selection both take the reward frame;
        // DirectSetKnife gets it minus one, so frame 3 sets knife 2.
        GameScene.storeModel._clickedKnifeFrameOrder = GameStatus.nowBossRewardKnifeFrameOrder;
        GameDb.selectedKnifeFrame = GameStatus.nowBossRewardKnifeFrameOrder;
        GameScene.model.DirectSetKnife(GameDb.selectedKnifeFrame - 1);

        Scenes.ScreenLock(true);
        LeanTween.moveLocalY(GameScene.view.bossRewardUseBtn, GameScene.view.bossRewardUseBtn.transform.localPosition.y - 20, .1f)
                          .setLoopPingPong(1).setOnComplete(() => 
                          {
                              Scenes.ScreenLock(false);
                              // canPlaySfx is cleared so OnBossExitBtnDown skips its button sound,
                              // which this handler already played; that method sets it true again.
                              canPlaySfx = false;
                              OnBossExitBtnDown();
                          });
    }

    public void OnBossExitBtnDown()
    {
        if(canPlaySfx)
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        canPlaySfx = true;
        GameStatus.isBossRewardShowing = false;
    }

    public void OnBossRibbonBtnDown()
    {
        GameStatus.canSkipBossRibbon = true;
        LeanTween.moveLocalY(GameScene.view.bossRibbon.btn, GameScene.view.bossRibbon.btn.transform.localPosition.y - 5f, .1f)
                 .setLoopPingPong(1);
    }

	public void OnIAPPanelBtnDown()
    {
        // The panel opens only once canSkipStoreTutorial is set; otherwise the tap does nothing.
        if (GameStatus.canSkipStoreTutorial)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
            GameScene.view.iapGroup.self.SetActive(true);
        Scenes.ScreenLock(true);
        GameScene.model.PauseAll();
            // The panel is pushed 2000 units right and the backdrop made transparent, then both
            // tween in over 0.25 s: the panel to x 0, the backdrop to 0.9 alpha.
            GameScene.view.iapGroup.panel.transform.localPosition = new Vector3(GameScene.view.iapGroup.panel.transform.localPosition.x + 2000f,
                GameScene.view.iapGroup.panel.transform.localPosition.y,
                GameScene.view.iapGroup.panel.transform.localPosition.z);
            GameScene.view.iapGroup.self.GetComponent<Image>().color = new Color(0f,0f,0f,0f);
            LeanTween.moveLocalX(GameScene.view.iapGroup.panel, 0f, .25f).setEase(LeanTweenType.easeOutSine);
            LeanTween.alpha(GameScene.view.iapGroup.self.GetComponent<RectTransform>(), 0.9f, .25f).setOnComplete(() => 
            {
                Scenes.ScreenLock(false);
                // The free coin animation starts only after the screen unlocks; OnIAPCancelBtnDown
                // stops it by name and resumes what PauseAll paused.
                GameScene.model.StartCoroutine("IapFreeCoinAnimation");
            });

            // A new session records the stage and held coins at opening, with four purchase flags
            // all false.
            GameDb.iapSessionList.Add(new IapSession()
            {
                openOnStageNum = GameScene.model.nowStageOrder,
                openOnHoldCoin = GameScene.model.coinHoldCount,
                itemPurchaseList = new List<bool>() {false, false, false, false}
            });
        }
    }

	public void OnIAPCancelBtnDown()
    {
        Scenes.ScreenLock(true);
        GameScene.model.StopCoroutine("IapFreeCoinAnimation");

        // The panel slides 2000 units right from where it is; after the fade its x is reset to 0,
        // so the next opening's +2000 offset starts from 0 again.
        LeanTween.moveLocalX(GameScene.view.iapGroup.panel, GameScene.view.iapGroup.panel.transform.localPosition.x + 2000f, .25f).setEase(LeanTweenType.easeInSine);
        LeanTween.alpha(GameScene.view.iapGroup.self.GetComponent<RectTransform>(), 0f, .25f).setOnComplete(() => 
        {
            GameScene.view.iapGroup.panel.transform.localPosition = new Vector3(0f,
                          GameScene.view.iapGroup.panel.transform.localPosition.y,
                          GameScene.view.iapGroup.panel.transform.localPosition.z);
            Scenes.ScreenLock(false);
            GameScene.view.iapGroup.self.SetActive(false);
            GameScene.model.ResumeAll();
        });
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
    }

	public void OnIAPVideoBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        Scenes.ScreenLock(true);

        // Press feedback: item button 0 drops 10 units and tweens back to its saved y in 0.1 s,
        // and the reward logic waits the same 0.1 s.
        float btnCurY = GameScene.view.iapGroup.itemBtnList[0].transform.localPosition.y;
        GameScene.view.iapGroup.itemBtnList[0].transform.localPosition = new Vector3(GameScene.view.iapGroup.itemBtnList[0].transform.localPosition.x,
                                                                                     GameScene.view.iapGroup.itemBtnList[0].transform.localPosition.y - 10f,
                                                                                     GameScene.view.iapGroup.itemBtnList[0].transform.localPosition.z);
        LeanTween.moveLocalY(GameScene.view.iapGroup.itemBtnList[0], btnCurY, .1f);

        GameDb.iapSessionList[GameDb.iapSessionList.Count - 1].isVideoBtnTapped = true;

        LeanTween.delayedCall(.1f, () => 
        {
            // Both reward fields are set before any video; in the editor the coin coroutine runs
            // directly with videoFreeCoin as its amount.
            GameStatus.coinRewardType = CoinRewardType.Normal;
            GameStatus.videoRewardType = "Coin";
            if(OGPlatform.IsEditor)
            {
                GameScene.model.StartCoroutine("VideoRewarded_Coin", OGTuner.globalParam.videoFreeCoin);
            }else if(TechMgr.Ad.HasVideo())
            {
                TechMgr.Ad.ShowVideo();
            }else
            {
                TechMgr.NativeHelper.ShowAlert("Failed to load video", "Failed to load video.\nPlease check your network connection.", "Okay");
            }
            // The lock is released right after the ad or alert is requested, not when it closes.
            Scenes.ScreenLock(false);
        });
		
	}

	public void OnIAPCoinPackBuyBtnDown(int packOrder)
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        Scenes.ScreenLock(true);

        // packOrder picks both the button and the product id, so 2 bounces itemBtnList[2] and buys
        // coin_pack_2.
        float btnCurY = GameScene.view.iapGroup.itemBtnList[packOrder].transform.localPosition.y;
        GameScene.view.iapGroup.itemBtnList[packOrder].transform.localPosition = new Vector3(GameScene.view.iapGroup.itemBtnList[packOrder].transform.localPosition.x,
            GameScene.view.iapGroup.itemBtnList[packOrder].transform.localPosition.y - 10f, 
            GameScene.view.iapGroup.itemBtnList[packOrder].transform.localPosition.z);
        LeanTween.moveLocalY(GameScene.view.iapGroup.itemBtnList[packOrder], btnCurY, .1f);

        LeanTween.delayedCall(.1f, () => 
        {
            TechMgr.Billing.PurchaseProduct($"coin_pack_{packOrder}");
            Scenes.ScreenLock(false);
        });
    }

    public void OnIAPRemoveAdsBuyBtnDown()
    {
        // The remove-ads button responds only while ads are enabled; it uses item button 4.
        if(GameDb.enableAds)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
            Scenes.ScreenLock(true);

            float btnCurY = GameScene.view.iapGroup.itemBtnList[4].transform.localPosition.y;
            GameScene.view.iapGroup.itemBtnList[4].transform.localPosition = new Vector3(GameScene.view.iapGroup.itemBtnList[4].transform.localPosition.x,
                GameScene.view.iapGroup.itemBtnList[4].transform.localPosition.y - 10f, 
                GameScene.view.iapGroup.itemBtnList[4].transform.localPosition.z);
            LeanTween.moveLocalY(GameScene.view.iapGroup.itemBtnList[4], btnCurY, .1f);
            LeanTween.delayedCall(.1f, () => 
            {
                TechMgr.Billing.PurchaseProduct("remove_ads");
                Scenes.ScreenLock(false);
            }
            );
        }
    }

}

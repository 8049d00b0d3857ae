using UnityEngine;

/// <summary>
/// A knife. Thrown, it flies to the fruit and judges what it meets: the fruit, where it sticks and
/// turns with it; a knife already stuck, which fails the stage; a coin, which it pays. The knives
/// standing in the fruit carry it too, with the order they were thrown in.
/// </summary>
public class Knife : MonoBehaviour
{
    public bool isTopKnife;
    public int knifePokeOrder;

    /// <summary>
    /// Another stuck knife closer than this many degrees makes a near miss.
    /// </summary>
    private const float riskyAngle = 12f;

    private StageParameters nowParam
    {
        get { return GameStatus.nowMission == 0 ?
            OGTuner.stageParam[GameScene.model.nowStageOrder] :
            OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList[GameStatus.missionStageOrder]; }
    }

    /// <summary>
    /// Flies up to where the knives stand in the fruit, mirroring ShotTopKnife's flight down. The
    /// fruit is met on the way, and the flight ends there.
    /// </summary>
    public void StartShot()
    {
        LeanTween.moveLocalY(gameObject,
            GameScene.view.targetGroup.self.transform.localPosition.y - (175f + 170f * nowParam.targetSize),
            GameStatus.nowShotTime);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only a knife in flight judges; the knives in the fruit and the fruit itself are only met.
        if (!GetComponent<Rigidbody2D>().simulated || GameStatus.isFail)
        {
            return;
        }
        if (other.tag == "Coin")
        {
            PayCoin(other);
        }
        else if (other.gameObject == GameScene.view.targetGroup.target)
        {
            Stick();
        }
        else if (other.GetComponent<Knife>() != null && !other.GetComponent<Rigidbody2D>().simulated)
        {
            HitKnife(other.gameObject);
        }
    }

    /// <summary>
    /// The coin flies to the coin counter and is paid there through GetCoin, once.
    /// </summary>
    void PayCoin(Collider2D coinCollider)
    {
        GameObject coin = coinCollider.gameObject;
        Destroy(coinCollider);
        coin.transform.SetParent(GameScene.view.coinTempGroup);
        LeanTween.move(coin, GameScene.view.coinImgTrans.position, 0.4f).setEase(LeanTweenType.easeInSine)
            .setOnComplete(() => Destroy(coin));
        GameScene.model.getCoinWaitCount++;
        if (!GameScene.model.isGettingCoin)
        {
            GameScene.model.StartCoroutine("GetCoin");
        }
    }

    /// <summary>
    /// Stops the flight and takes the knife out of the tempGroup that ClearTmp empties.
    /// </summary>
    void Land()
    {
        LeanTween.cancel(gameObject);
        GetComponent<Rigidbody2D>().simulated = false;
        if (!isTopKnife)
        {
            GameStatus.nowKnifePoked++;
            GameStatus.missionTotalKnifePoked++;
            knifePokeOrder = GameStatus.nowKnifePoked;
        }
    }

    /// <summary>
    /// The knife stands where the static knives stand, its tip to the fruit's centre, and turns
    /// with the fruit from then on.
    /// </summary>
    void Stick()
    {
        GameView view = GameScene.view;
        Land();
        transform.SetParent(view.targetGroup.self.transform);
        transform.localPosition = -(transform.localRotation * Vector3.up) * (178f + 173f * nowParam.targetSize);
        transform.SetParent(view.targetGroup.rotateTransform);
        GameScene.model.SetKnifeShadow(gameObject);
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Poke);
        view.ShakeOnce(view.targetGroup.imgGroup, 2f, 0.02f);
        if (IsNearMiss())
        {
            GameScene.model.StartCoroutine("ShowRiskyText");
        }
        if (isTopKnife)
        {
            return;
        }

        FillGift();
        if (nowParam.shotSpeedChange != 0f)
        {
            // The spin switches between its full speed and shotSpeedChange of it.
            float speed = Mathf.Abs(GameStatus.nowRotateSpeed) == GameStatus.nowRotateMaxSpeed
                ? GameStatus.nowRotateMaxSpeed * nowParam.shotSpeedChange
                : GameStatus.nowRotateMaxSpeed;
            GameStatus.nowRotateSpeed = GameStatus.nowRotateSpeed < 0f ? -speed : speed;
        }
        if (nowParam.shotReverse)
        {
            GameStatus.nowRotateSpeed *= -1f;
        }
        if (nowParam.shotLight && GameStatus.canShotLight)
        {
            GameScene.main.StartCoroutine("ShotShow");
        }

        if (GameStatus.nowMission == 0)
        {
            if (GameStatus.nowKnifePoked == nowParam.knifeLeft)
            {
                GameScene.model.StartCoroutine("Success", true);
            }
        }
        else if (nowParam.knifeLeft > 0 && GameStatus.nowKnifeShoted == nowParam.knifeLeft)
        {
            GameScene.model.StartCoroutine("Success", true);
        }
        else if (GameStatus.totalLeftKnife == 0)
        {
            // Out of knives: that clears the mission's last stage and fails any earlier one.
            if (GameStatus.missionStageOrder == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count - 1)
            {
                GameScene.model.StartCoroutine("Success", true);
            }
            else
            {
                GameScene.model.StartCoroutine("Fail", view.targetGroup.self.transform.localPosition);
            }
        }
    }

    /// <summary>
    /// The two knives are held for the fail and a revive; the zoom keeps the fruit's x and goes to
    /// the fixed fail height while the fruit doubles in size.
    /// </summary>
    void HitKnife(GameObject stuckKnife)
    {
        GameView view = GameScene.view;
        Land();
        if (isTopKnife)
        {
            GameStatus.isTopFail = true;
        }
        GameScene.model.touchPlayer[0] = stuckKnife;
        GameScene.model.touchPlayer[1] = gameObject;
        transform.SetParent(view.targetGroup.rotateTransform);
        Transform self = view.targetGroup.self.transform;
        GameScene.model.StartCoroutine("Fail", new Vector3(self.localPosition.x, GameModel.fixFailY, self.localPosition.z));
    }

    void FillGift()
    {
        GameView.GiftGroup giftGroup = GameScene.view.giftGroup;
        if (!giftGroup.self.activeSelf || TechMgr.Datastore.GameDb.canGetGift)
        {
            return;
        }
        GameStatus.giftKnifePoke++;
        if (GameStatus.giftKnifePoke >= TechMgr.Datastore.GameDb.giftPokeGoal)
        {
            TechMgr.Datastore.GameDb.canGetGift = true;
            giftGroup.tapZone.SetActive(true);
            giftGroup.icon.SetActive(true);
            giftGroup.fillLineImg.fillAmount = 1;
            GameScene.model.ShowGiftBar();
        }
        else
        {
            giftGroup.fillLineImg.fillAmount = GameStatus.giftKnifePoke / TechMgr.Datastore.GameDb.giftPokeGoal;
        }
    }

    bool IsNearMiss()
    {
        Vector3 centre = GameScene.view.targetGroup.target.transform.position;
        foreach (Transform other in GameScene.view.targetGroup.rotateTransform)
        {
            if (other != transform && other.tag == "Player"
                && Vector3.Angle(transform.position - centre, other.position - centre) < riskyAngle)
            {
                return true;
            }
        }
        return false;
    }
}

using UnityEngine;

/// <summary>
/// The mission panel: its buttons start mission N, with locks and clear marks from the save.
/// </summary>
public class Mission : MonoBehaviour
{
    public void OnMissionBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        for (int i = 0; i < GameScene.view.missionBtnList.Count; i++)
        {
            GameScene.view.missionLockImgList[i].SetActive(!IsUnlocked(i + 1));
            GameScene.view.missionClearImgList[i].SetActive(TechMgr.Datastore.GameDb.missionDataList[i].isClear);
        }
        gameObject.SetActive(true);
    }

    public void OnExitBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// missionNum is 1-based. The store stays off for the mission; its stages start at once.
    /// </summary>
    public void StartMission(int missionNum)
    {
        if (!IsUnlocked(missionNum))
        {
            return;
        }
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameStatus.nowMission = missionNum;
        GameStatus.missionStageOrder = 0;
        GameScene.view.ActiveStoreUI(false);
        GameStatus.enableStore = false;
        TechMgr.Datastore.GameDb.isMissionPlayed = true;
        GameScene.model.StartMissionNewTagAnimation(false);
        gameObject.SetActive(false);
        GameScene.model.StartCoroutine("StageChangeIE", false);
    }

    /// <summary>
    /// The next-fruit button: on to the mission's next stage, without the clear animation.
    /// </summary>
    public void OnNextFruitBtnDown()
    {
        GameScene.model.StartCoroutine("Success", false);
    }

    bool IsUnlocked(int missionNum)
    {
        return TechMgr.Datastore.GameDb.highestStageOrderStay
            >= OGTuner.globalParam.missionParamList[missionNum].unlockStageOrder;
    }
}

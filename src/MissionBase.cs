using UnityEngine;

/// <summary>
/// A mission's own scene object: shown while its stages play, hidden between them, and on the
/// mission's end it gives the store back.
/// </summary>
public class MissionBase : MonoBehaviour
{
    public void InitAfterLoaded()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The plain mission has nothing to do on a throw.
    /// </summary>
    public void OnKnifeShot(GameObject knife)
    {
    }

    public void OnGameEnd()
    {
        gameObject.SetActive(false);
    }

    public void ResetWhenTargetSwitch()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called on every clear with the clear animation, on a fail's retry dialog and on the way
    /// home. The mission ends on a fail or on its last stage's clear: then its knife count and
    /// next-fruit button go and the store comes back. A clear mid-way only resets the object.
    /// </summary>
    public void ResetWhenMissionEnd()
    {
        gameObject.SetActive(false);
        if (GameStatus.isFail
            || GameStatus.missionStageOrder + 1 == OGTuner.globalParam.missionParamList[GameStatus.nowMission].stageParamList.Count)
        {
            GameScene.view.totalLeftKnifeImageGroup.SetActive(false);
            GameScene.view.nextFruitBtn.SetActive(false);
            GameStatus.enableStore = true;
            GameScene.view.ActiveStoreUI(true);
        }
    }
}

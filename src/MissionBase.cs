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

    public void ResetWhenMissionEnd()
    {
        gameObject.SetActive(false);
        GameStatus.enableStore = true;
        GameScene.view.ActiveStoreUI(true);
    }
}

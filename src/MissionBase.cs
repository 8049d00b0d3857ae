using UnityEngine;

public class MissionBase : MonoBehaviour
{
    public void ResetWhenMissionEnd()
    {
    }

    public void OnKnifeShot(GameObject knife)
    {
    }

    public void InitAfterLoaded()
    {
    }

    public void OnGameEnd()
    {
    }

    public void ResetWhenTargetSwitch()
    {
    }
}

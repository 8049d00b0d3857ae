using UnityEngine;

public class Mission : MonoBehaviour
{
    public void StartMission(int missionNum)
    {
    }
}

using UnityEngine;

public class Knife : MonoBehaviour
{
    public bool isTopKnife;
    public int knifePokeOrder;

    public void StartShot()
    {
    }
}

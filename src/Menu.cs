using UnityEngine;

public class Menu : MonoBehaviour
{
    public static Menu instance;

    public GameObject[] menuImg;
    public RectTransform menuRect;

    void Awake()
    {
        instance = this;
    }
}

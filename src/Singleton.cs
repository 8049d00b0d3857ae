using UnityEngine;

/// <summary>
/// Finds the scene's one T and keeps it until that object is destroyed.
/// </summary>
public static class Singleton<T> where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            return instance;
        }
    }
}

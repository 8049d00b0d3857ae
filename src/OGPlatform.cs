using UnityEngine;

/// <summary>
/// Where the game runs; this is a player build on neither the editor nor iOS.
/// </summary>
public static class OGPlatform
{
    public static bool IsEditor
    {
        get { return Application.isEditor; }
    }

    public static bool IsIOS
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer; }
    }
}

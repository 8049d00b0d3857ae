using UnityEngine;

/// <summary>
/// Build switches: dev mode is on only in a development build.
/// </summary>
public static class OGKey
{
    public static bool IsDevMode
    {
        get { return Debug.isDebugBuild; }
    }
}

using UnityEngine;

/// <summary>
/// Cached yield instructions, so coroutines make no new wait object on each use.
/// </summary>
public static class WaitFor
{
    public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
    public static readonly WaitForSeconds s0_05 = new WaitForSeconds(0.05f);
    public static readonly WaitForSeconds s0_1 = new WaitForSeconds(0.1f);
    public static readonly WaitForSeconds s0_15 = new WaitForSeconds(0.15f);
    public static readonly WaitForSeconds s0_2 = new WaitForSeconds(0.2f);
    public static readonly WaitForSeconds s0_3 = new WaitForSeconds(0.3f);
    public static readonly WaitForSeconds s1 = new WaitForSeconds(1f);
}

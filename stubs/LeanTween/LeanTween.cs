// Stand-in for the LeanTween tween library (Unity asset store package, not on NuGet): the calls the
// game's scripts make, with real interpolation (Penner easing) ticked every frame by a hidden
// behaviour's Update, as LeanTween itself does. Tweens run on Time.deltaTime; a tween whose
// GameObject is destroyed is dropped silently; every finite tween completes and calls its
// onComplete once (a delayedCall calls its action at the end of each loop).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeOutBack
}

public class LTDescr
{
    internal GameObject obj;          // null for a delayedCall not bound to an object
    internal bool hasObj;
    internal float time, passed;
    internal float direction = 1f;
    internal int legsLeft = 1;        // -1 forever
    internal bool pingPong, isCallback, paused, removed, started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Func<Action<float>> init; // reads the start values when the tween starts
    internal Action<float> apply;      // eased progress -> property
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    public LTDescr setEaseOutSine() => setEase(LeanTweenType.easeOutSine);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);

    /// <summary>Forever.</summary>
    public LTDescr setLoopPingPong() => setLoopPingPong(-1);

    /// <summary>n there-and-back trips; -1 forever.</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        legsLeft = loops < 0 ? -1 : Math.Max(1, loops * 2);
        return this;
    }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

public static class LeanTween
{
    sealed class LeanTweenRunner : MonoBehaviour
    {
        void Update() => LeanTween.Step();
    }

    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    static LTDescr Push(GameObject obj, bool hasObj, float time, Func<Action<float>> init)
    {
        if (runner == null)
        {
            // First tween, or the engine was reset: the old world's tweens go with it.
            tweens.Clear();
            runner = new GameObject("~LeanTween").AddComponent<LeanTweenRunner>();
        }
        var t = new LTDescr { obj = obj, hasObj = hasObj, time = time, init = init };
        tweens.Add(t);
        return t;
    }

    // Called once a frame by the runner. Iterates a snapshot: callbacks may add or cancel tweens.
    static void Step()
    {
        float dt = Time.deltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (t.removed || t.paused) continue;
            if (t.hasObj && t.obj == null) { Remove(t); continue; }
            // In this stub, an exception from a tween's setup, its update or its callback is
            // caught and logged for that tween alone, and the other tweens still step that frame.
            // LeanTween has no such guard, so there the exception would leave its update loop.
            try
            {
                if (!t.started)
                {
                    t.started = true;
                    t.apply = t.init?.Invoke();
                }
                t.passed = Mathf.Clamp(t.passed + dt * t.direction, 0f, t.time);
                // Snap float residue, so fixed steps end a leg on the frame its time is reached.
                if (t.passed > t.time - 1e-5f) t.passed = t.time; else if (t.passed < 1e-5f) t.passed = 0f;
                float ratio = t.time > 0f ? t.passed / t.time : (t.direction > 0f ? 1f : 0f);
                Apply(t, Ease(t.ease, ratio));
                bool legDone = t.direction > 0f ? t.passed >= t.time : t.passed <= 0f;
                if (!legDone) continue;
                if (t.legsLeft > 0) t.legsLeft--;
                if (t.legsLeft == 0)
                {
                    Remove(t);
                    t.onComplete?.Invoke();
                }
                else
                {
                    if (t.pingPong) t.direction = -t.direction; else t.passed = 0f;
                    if (t.isCallback) t.onComplete?.Invoke();
                }
            }
            catch (Exception e) { Report(e, "a tween callback"); }
        }
    }

    static void Apply(LTDescr t, float eased)
    {
        if (t.apply == null) return;
        // When a property write throws in this stub, only that tween's writes stop; its timing and
        // onComplete go on. LeanTween does not catch the exception.
        try { t.apply(eased); }
        catch (Exception e)
        {
            // Keep timing the tween so its completion still fires; stop writing the property.
            t.apply = null;
            Report(e, "a tween update");
        }
    }

    // Logged as the engine logs exceptions in messages; the other tweens go on.
    static void Report(Exception e, string where)
    {
        EngineLoop.Exceptions.Add(e);
        Console.Error.WriteLine("Exception in LeanTween " + where + ": " + e);
    }

    static void Remove(LTDescr t)
    {
        t.removed = true;
        tweens.Remove(t);
    }

    // ---- easing (Penner), on normalized progress ----
    static float Ease(LeanTweenType type, float t)
    {
        const float PI = (float)Math.PI;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return -t * (t - 2f);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic:
                if (t < 0.5f) return 4f * t * t * t;
                { float u = 2f * t - 2f; return 0.5f * u * u * u + 1f; }
            case LeanTweenType.easeInQuint: return t * t * t * t * t;
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine: return -0.5f * ((float)Math.Cos(PI * t) - 1f);
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * t);
            case LeanTweenType.easeOutBack:
                { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            default: return t;
        }
    }

    static float Lerp(float a, float b, float e) => a + (b - a) * e;
    static Vector3 Lerp(Vector3 a, Vector3 b, float e) =>
        new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e));
    static Color Lerp(Color a, Color b, float e) =>
        new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));

    // The equivalent of `to` (mod 360) nearest to `from`, as LeanTween's closestRot.
    static float ClosestRot(float from, float to)
    {
        float minusWhole = to - 360f, plusWhole = to + 360f;
        float toDiff = Math.Abs(to - from), minusDiff = Math.Abs(minusWhole - from), plusDiff = Math.Abs(plusWhole - from);
        if (toDiff < minusDiff && toDiff < plusDiff) return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }

    static Vector3 ClosestRot(Vector3 from, Vector3 to) =>
        new Vector3(ClosestRot(from.x, to.x), ClosestRot(from.y, to.y), ClosestRot(from.z, to.z));

    static LTDescr Tween(GameObject obj, float time, Func<Action<float>> init) =>
        Push(obj, true, time, () => obj == null ? null : init());

    // ---- value ----
    public static LTDescr value(GameObject obj, Action<float> callOnUpdate, float from, float to, float time) =>
        Tween(obj, time, () => e => callOnUpdate(Lerp(from, to, e)));

    // ---- position ----
    public static LTDescr move(GameObject obj, Vector3 to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; var from = tr.position;
        return e => tr.position = Lerp(from, to, e);
    });

    public static LTDescr moveX(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.position.x;
        return e => { var p = tr.position; p.x = Lerp(from, to, e); tr.position = p; };
    });

    // A RectTransform moves by its anchored position, as LeanTween does.
    public static LTDescr moveX(RectTransform rect, float to, float time)
    {
        var obj = rect == null ? null : rect.gameObject;
        return Tween(obj, time, () =>
        {
            float from = rect.anchoredPosition.x;
            return e => { var p = rect.anchoredPosition; p.x = Lerp(from, to, e); rect.anchoredPosition = p; };
        });
    }

    public static LTDescr moveY(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.position.y;
        return e => { var p = tr.position; p.y = Lerp(from, to, e); tr.position = p; };
    });

    public static LTDescr moveLocal(GameObject obj, Vector3 to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; var from = tr.localPosition;
        return e => tr.localPosition = Lerp(from, to, e);
    });

    public static LTDescr moveLocalX(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.localPosition.x;
        return e => { var p = tr.localPosition; p.x = Lerp(from, to, e); tr.localPosition = p; };
    });

    public static LTDescr moveLocalY(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.localPosition.y;
        return e => { var p = tr.localPosition; p.y = Lerp(from, to, e); tr.localPosition = p; };
    });

    // ---- rotation (euler angles, to the nearest equivalent angle) ----
    public static LTDescr rotate(GameObject obj, Vector3 to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; var from = tr.eulerAngles; var end = ClosestRot(from, to);
        return e => tr.eulerAngles = Lerp(from, end, e);
    });

    public static LTDescr rotateLocal(GameObject obj, Vector3 to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; var from = tr.localEulerAngles; var end = ClosestRot(from, to);
        return e => tr.localEulerAngles = Lerp(from, end, e);
    });

    public static LTDescr rotateZ(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.eulerAngles.z; float end = ClosestRot(from, to);
        return e => { var a = tr.eulerAngles; tr.eulerAngles = new Vector3(a.x, a.y, Lerp(from, end, e)); };
    });

    // ---- scale ----
    public static LTDescr scale(GameObject obj, Vector3 to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; var from = tr.localScale;
        return e => tr.localScale = Lerp(from, to, e);
    });

    public static LTDescr scale(RectTransform rect, Vector3 to, float time) =>
        scale(rect == null ? null : rect.gameObject, to, time);

    public static LTDescr scaleY(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var tr = obj.transform; float from = tr.localScale.y;
        return e => { var s = tr.localScale; s.y = Lerp(from, to, e); tr.localScale = s; };
    });

    // ---- colour ----
    // A GameObject's SpriteRenderer colour alpha (its UI Image when it has no SpriteRenderer).
    public static LTDescr alpha(GameObject obj, float to, float time) => Tween(obj, time, () =>
    {
        var sr = obj.GetComponent<SpriteRenderer>();
        if (sr != null) return AlphaOf(() => sr.color, c => sr.color = c, to);
        var img = obj.GetComponent<Image>();
        return img != null ? AlphaOf(() => img.color, c => img.color = c, to) : null;
    });

    // A RectTransform's UI Image colour alpha.
    public static LTDescr alpha(RectTransform rect, float to, float time)
    {
        var obj = rect == null ? null : rect.gameObject;
        return Tween(obj, time, () =>
        {
            var img = obj.GetComponent<Image>();
            return img != null ? AlphaOf(() => img.color, c => img.color = c, to) : null;
        });
    }

    // A RectTransform's UI Text colour alpha.
    public static LTDescr textAlpha(RectTransform rect, float to, float time)
    {
        var obj = rect == null ? null : rect.gameObject;
        return Tween(obj, time, () =>
        {
            var text = obj.GetComponent<Text>();
            return text != null ? AlphaOf(() => text.color, c => text.color = c, to) : null;
        });
    }

    // A RectTransform's UI Text colour.
    public static LTDescr textColor(RectTransform rect, Color to, float time)
    {
        var obj = rect == null ? null : rect.gameObject;
        return Tween(obj, time, () =>
        {
            var text = obj.GetComponent<Text>();
            if (text == null) return null;
            var from = text.color;
            return e => text.color = Lerp(from, to, e);
        });
    }

    // A RectTransform's UI Image colour.
    public static LTDescr color(RectTransform rect, Color to, float time)
    {
        var obj = rect == null ? null : rect.gameObject;
        return Tween(obj, time, () =>
        {
            var img = obj.GetComponent<Image>();
            if (img == null) return null;
            var from = img.color;
            return e => img.color = Lerp(from, to, e);
        });
    }

    static Action<float> AlphaOf(Func<Color> get, Action<Color> set, float to)
    {
        float from = get().a;
        return e => { var c = get(); c.a = Lerp(from, to, e); set(c); };
    }

    // ---- calls ----
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        var t = Push(null, false, delayTime, null);
        t.isCallback = true;
        t.onComplete = callback;
        return t;
    }

    public static LTDescr delayedCall(GameObject obj, float delayTime, Action callback)
    {
        var t = Tween(obj, delayTime, () => null);
        t.isCallback = true;
        t.onComplete = callback;
        return t;
    }

    // ---- control ----
    /// <summary>Stops every tween on that GameObject, without calling their onComplete.</summary>
    public static void cancel(GameObject obj)
    {
        if (ReferenceEquals(obj, null)) return;
        foreach (var t in tweens.ToArray())
            if (ReferenceEquals(t.obj, obj)) Remove(t);
    }

    public static void pauseAll()
    {
        foreach (var t in tweens) t.paused = true;
    }

    public static void resumeAll()
    {
        foreach (var t in tweens) t.paused = false;
    }
}

/*
 * Manages scene prefabs and full-screen effects through a single Scenes instance stored in Awake,
 * which its static helpers use. Scenes derive from BaseScene, whose SetViewActive calls an enable
 * or disable hook. ShowScene reuses a live scene of the requested type or loads a prefab named
 * after the type from Resources. ScreenLock toggles raycasts on a lock image, and ScreenFlash
 * fades a white overlay with LeanTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TechMgr.Datastore;
using TechMgr;

public abstract class BaseScene: MonoBehaviour
{
	public virtual void InitStage()
	{

	}

	/// <summary>
	/// Routes to OnViewEnable or OnViewDisable; the base hooks do nothing.
	/// </summary>
	public void SetViewActive(bool active)
	{
		if(active) OnViewEnable();
		else OnViewDisable();
	}

	protected virtual void OnViewDisable()
	{

	}

	protected virtual void OnViewEnable()
	{

	}
}

public class Scenes : MonoBehaviour
{
	public static Scenes instance;

	public Image screenLockImg;

	public GameObject screenFlashObj;

	public RectTransform screenFlashRectTransform;

	public Image screenFlashImg;

	public static class NewColor
	{
		public static Color white = new Color(1f, 1f, 1f);
		public static Color whiteAlpha = new Color(1f, 1f, 1f, 0f);
		/// <summary>
		/// black is a dark grey, 30 of 255 in each channel.
		/// </summary>
		public static Color black = new Color(30f/255f, 30f/255f, 30f/255f);
		public static Color yellow = new Color(1f, 239f/255f, 120f/255f);
		public static Color green = new Color(71f/255f, 196f/255f, 139f/255f);
        public static Color greenLight = new Color(230f / 255f, 1f, 242f / 255f);
		public static Color shadow = new Color(40f/255f, 41f/255f, 43f/255f, 63f/255f);
		public static Color red = new Color(202f / 255f, 50f / 255f, 50f / 255f, 255f / 255f);

		/// <summary>
		/// Bg holds the same eight hex values as the BgColor fields.
		/// </summary>
		public static List<Color> Bg = new List<Color>
		{
            OGGameUtil.HexToColor("47C48BFF"),
			OGGameUtil.HexToColor("F96E3EFF"),
			OGGameUtil.HexToColor("955FB7FF"),
			OGGameUtil.HexToColor("2399ADFF"),
			OGGameUtil.HexToColor("F4B400FF"),
			OGGameUtil.HexToColor("FF6B83FF"),
			OGGameUtil.HexToColor("B0C91CFF"),
			OGGameUtil.HexToColor("4273C1FF"),
		};
	}

	public static class BgColor
	{
		public static Color green = OGGameUtil.HexToColor("47C48BFF");
		public static Color orange = OGGameUtil.HexToColor("F96E3EFF");
		public static Color yellow = OGGameUtil.HexToColor("F4B400FF");
		public static Color pink = OGGameUtil.HexToColor("FF6B83FF");
		public static Color blue = OGGameUtil.HexToColor("2399ADFF");
		public static Color purple = OGGameUtil.HexToColor("955FB7FF");
		public static Color greenGrass = OGGameUtil.HexToColor("B0C91CFF");
		public static Color blueDeep = OGGameUtil.HexToColor("4273C1FF");
	}

	void Awake()
    {
		// Static helpers read this instance, so Awake must have run first; each Awake also counts
		// an app open.
		instance = this;

        GameDb.appOpenCount++;
    }

    public static void ScreenLock(bool isLock)
    {
		// Toggling raycastTarget lets the lock image catch or pass UI pointer events; its look is
		// unchanged.
		instance.screenLockImg.raycastTarget = isLock;
    }

	public static void ScreenFlash()
	{
		instance.screenFlashObj.SetActive(true);

		Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.PhotoShot);
		instance.screenFlashImg.color = Color.white;
		LeanTween.alpha(instance.screenFlashRectTransform, 0, .6f)
			.setEase(LeanTweenType.easeInQuad)
			.setOnComplete(() => { instance.screenFlashObj.SetActive(false); }
			);
    }

	/// <summary>
	/// Full mode fades from transparent to 0.75 alpha in time/2 and back to 0 in time/2, so time 1
	/// gives 0.5 s each way; otherwise it starts opaque white and fades over the whole time. The
	/// overlay is hidden when the fade ends.
	/// </summary>
	public static void ScreenFlash(float time, bool enableSfx, bool isFull)
    {
		instance.screenFlashObj.SetActive(true);

		if(enableSfx)
		{
			Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.PhotoShot);
		}

		if(isFull)
        {
			instance.screenFlashImg.color = NewColor.whiteAlpha;
			LeanTween.alpha(instance.screenFlashRectTransform, .75f, time / 2f)
				.setEase(LeanTweenType.easeOutQuad)
                .setOnComplete(()=>
                {
                    LeanTween.alpha(instance.screenFlashRectTransform, 0, time / 2f)
				    .setEase(LeanTweenType.easeInQuad)
				    .setOnComplete(() => { instance.screenFlashObj.SetActive(false); }
				                    );
                }
                              );
        }else
        {
			instance.screenFlashImg.color = Color.white;
			LeanTween.alpha(instance.screenFlashRectTransform, 0, time)
				.setEase(LeanTweenType.easeInQuad)
				.setOnComplete(() => { instance.screenFlashObj.SetActive(false); }
				);
		}
    }

    public void Init()
    {
        DisableAllScenesExceptGameScene();
    }


    public void GoToScene<T>() where T : BaseScene
    {
        StartCoroutine(DisableAndGoToScene<T>());
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so waiting one frame keeps ShowScene from
    /// finding a scene that is being removed.
    /// </summary>
    IEnumerator DisableAndGoToScene<T>() where T : BaseScene
    {
        DisableAllScenesExceptGameScene();
        yield return WaitFor.EndOfFrame;
        ShowScene<T>();
    }

    /// <summary>
    /// Shows a scene without closing the others.
    /// </summary>
    public void PopupScene<T>() where T : BaseScene
    {
        ShowScene<T>();
    }

    public void CloseScene<T>() where T : BaseScene
    {
        // Finds the first live object of type T; its disable hook runs before it is destroyed.
        BaseScene scene = GameObject.FindObjectOfType<T>();
        if (scene != null)
        {
            scene.SetViewActive(false);
            Destroy(scene.gameObject);
        }
    }

    void DisableAllScenes()
    {
        // Destroys every BaseScene without calling its disable hook.
        BaseScene[] scenes = GameObject.FindObjectsOfType<BaseScene>();
        foreach (BaseScene scene in scenes)
        {
            Destroy(scene.gameObject);
        }
    }

    void DisableAllScenesExceptGameScene()
    {
        // Every BaseScene found, of any type, gets its disable hook and is then destroyed.
        BaseScene[] scenes = GameObject.FindObjectsOfType<BaseScene>();
        foreach (BaseScene scene in scenes)
        {
            scene.SetViewActive(false);
            Destroy(scene.gameObject);
        }
    }

    void ShowScene<T>() where T : BaseScene
    {
        BaseScene scene = GameObject.FindObjectOfType<T>();
        if (scene == null)
        {
            // The prefab path is Prefabs/Scenes/ plus the class name, and the instance takes that
            // name. It is parented under this object keeping local values, and its canvas renders
            // with the main camera.
            GameObject go = Instantiate(Resources.Load("Prefabs/Scenes/" + typeof(T).Name), transform, false) as GameObject;
            go.name = typeof(T).Name;
            go.GetComponentInChildren<BaseScene>().SetViewActive(true);
            go.GetComponentInChildren<Canvas>().worldCamera = Camera.main;
        }
        else
        {
            scene.SetViewActive(true);
        }
    }

}

// The start: builds the scene that Unity would load from the game's scene file - one object per
// serialized reference field of the scripts, explicit structure only where the scripts walk the
// hierarchy or collide - registers the prefabs Resources.Load asks for, and wakes the scene.
// Art is blank placeholders. No game logic lives here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TechMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class SceneBuilder
{
    /// <summary>
    /// How many entries the scene gives each list or array field, by field name.
    /// </summary>
    static readonly Dictionary<string, int> listLengths = new Dictionary<string, int>
    {
        { "targetSetList", 14 }, { "wallSetList", 15 }, { "stageNumTextList", 9 }, { "stageNumObjList", 9 },
        { "stickerArray", 4 }, { "Item", 5 }, { "mask", 9 }, { "missionBtnList", 6 },
        { "missionClearImgList", 6 }, { "missionLockImgList", 6 }, { "videoItemList", 1 }, { "coinList", 5 },
        { "totalLeftKnifeImageList", 10 }, { "storeTab", 3 }, { "wormList", 6 }, { "itemBossViewList", 10 },
        { "menuImg", 2 },
    };

    const int knifeSetCount = 10, itemBtnCount = 5;

    public static void Build(string dataDir, bool dev)
    {
        EngineLoop.Reset();
        RestoreStatics();
        Application.persistentDataPath = dataDir;
        Debug.isDebugBuild = dev;
        Datastore.LoadGameDbFromDisk();
        OGTuner.Load();
        EngineLoop.BeginLoad();

        GameObject cameraObj = new GameObject("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = Screen.height / 200f;

        // Every canvas works in world space at 0.01 units a pixel.
        Transform root = new GameObject("Canvases").transform;
        root.localScale = new Vector3(0.01f, 0.01f, 1f);

        GameObject sceneObj = Child("GameScene", root);
        GameScene gameScene = sceneObj.AddComponent<GameScene>();
        GameView view = sceneObj.AddComponent<GameView>();
        sceneObj.AddComponent<GameModel>();
        sceneObj.AddComponent<GameController>();
        sceneObj.AddComponent<MainGame>();

        gameScene.RotateCanvas = Child("RotateCanvas", sceneObj.transform).AddComponent<Canvas>();
        gameScene.wallCanvas = Child("wallCanvas", sceneObj.transform).AddComponent<Canvas>();
        gameScene.StoreCanvas = Child("StoreCanvas", root).AddComponent<Canvas>();
        Transform rotateCanvas = gameScene.RotateCanvas.transform;

        BuildTarget(view, rotateCanvas);
        view.tempGroup = Child("tempGroup", rotateCanvas).transform;
        view.leftKnifeTempGroup = Child("leftKnifeTempGroup", rotateCanvas).transform;
        view.coinTempGroup = Child("coinTempGroup", rotateCanvas).transform;
        BuildKnives(view, rotateCanvas);

        view.wallCanvasTransform = gameScene.wallCanvas.transform;
        Child("Wall", view.wallCanvasTransform);
        Child("Wall Cover", view.wallCanvasTransform);
        view.bossBg = Child("bossBg", view.wallCanvasTransform);
        view.successEffectGroup = Child("successEffectGroup", sceneObj.transform);
        view.effectIn = Child("effectIn", Child("Effect In Group", view.successEffectGroup.transform).transform);
        view.handGroup = Child("handGroup", sceneObj.transform);
        for (int i = 0; i < 3; i++)
        {
            Child("Hand " + i, view.handGroup.transform);
        }
        // The tip panel and the boss reward each show and hide with their texts.
        view.tipGroupTrans = Child("tipGroup", sceneObj.transform).transform;
        view.tipGroupRT = view.tipGroupTrans.GetComponent<RectTransform>();
        view.tipText = Child("tipText", view.tipGroupTrans).GetComponent<Text>();
        view.tipShadowText = Child("tipShadowText", view.tipGroupTrans).GetComponent<Text>();
        view.tipTapContinueRT = Child("tipTapContinueRT", view.tipGroupTrans).GetComponent<RectTransform>();
        view.bossRewardGroup = Child("bossRewardGroup", sceneObj.transform);
        view.bossRewardText = Child("bossRewardText", view.bossRewardGroup.transform).GetComponent<Text>();
        view.bossRewardUseBtn = Child("bossRewardUseBtn", view.bossRewardGroup.transform);
        view.missionPanel = Child("missionPanel", sceneObj.transform);
        view.missionPanel.AddComponent<Mission>();
        view.missionPanel.SetActive(false);
        // Each mission has its own object; entry 0, the story, has none.
        for (int i = 1; i < OGTuner.globalParam.missionParamList.Count; i++)
        {
            OGTuner.globalParam.missionParamList[i].obj = Child("Mission " + i, sceneObj.transform);
            OGTuner.globalParam.missionParamList[i].obj.AddComponent<MissionBase>();
        }
        view.iapGroup = new GameView.IapGroup { itemBtnList = new List<GameObject>() };
        GameObject items = Child("iapItems", sceneObj.transform);
        for (int i = 0; i < itemBtnCount; i++)
        {
            view.iapGroup.itemBtnList.Add(Child("itemBtn " + i, items.transform));
            Child("Text", view.iapGroup.itemBtnList[i].transform);
        }

        BuildStore(gameScene.StoreCanvas.gameObject);

        Child("Scenes", root).AddComponent<Scenes>();
        Child("Menu", root).AddComponent<Menu>();
        Child("GameMgr", root).AddComponent<GameMgr>();
        DevCanvas devCanvas = Child("DevCanvas", root).AddComponent<DevCanvas>();

        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            Fill(behaviour, behaviour.transform);
        }
        // The dev console is closed until its button opens it.
        devCanvas.consoleText.gameObject.SetActive(false);
        // The missions' parts start hidden: the knife count (its icons and number stand in its
        // group), the next-fruit button and the dark missions' mask.
        foreach (GameObject icon in view.totalLeftKnifeImageList)
        {
            icon.transform.SetParent(view.totalLeftKnifeImageGroup.transform, false);
        }
        view.totalLeftKnifeText.transform.SetParent(view.totalLeftKnifeImageGroup.transform, false);
        view.totalLeftKnifeImageGroup.SetActive(false);
        view.nextFruitBtn.SetActive(false);
        view.darkModeMask.SetActive(false);
        // The menu button shows from the third stage on; its hint bubble holds its text.
        view.menuGroup.dialogText.transform.SetParent(view.menuGroup.dialog.transform, false);
        view.menuGroup.dialog.SetActive(false);
        view.menuGroup.self.SetActive(false);
        // The coin shop, the worm's dialog and the video coins start hidden until the game opens
        // them; the dialog's and the coins' parts are inside them.
        Nest(view.wormDialogPanel.self);
        Nest(view.videoCoinPanel.self);
        view.iapGroup.self.SetActive(false);
        view.wormDialogPanel.self.SetActive(false);
        view.videoCoinPanel.self.SetActive(false);
        // The stage flows' panels are hidden until their moment comes; the gift's backdrop holds
        // its text.
        view.giftGroup.bgText.transform.SetParent(view.giftGroup.bg.transform, false);
        foreach (GameObject panel in new[] { view.introGroup.self, view.tipGroupTrans.gameObject, view.revivePanel.self,
            view.secondChanceObj, view.shareGroup.panel, view.bossRibbon.group, view.bossRewardGroup, view.giftGroup.bg,
            view.giftGroup.self, view.giftGroup.tapZone, view.giftGroup.icon })
        {
            panel.SetActive(false);
        }

        // The stage number strip: each slot holds its number, and the strip holds the slots.
        for (int i = 0; i < view.stageNumObjList.Count; i++)
        {
            view.stageNumObjList[i].transform.SetParent(view.stageNumScrollPanel.transform, false);
            view.stageNumTextList[i].transform.SetParent(view.stageNumObjList[i].transform, false);
        }

        RegisterPrefabs(view);
        EngineLoop.EndLoad();
    }

    static Dictionary<FieldInfo, object> launchStatics;

    /// <summary>
    /// Each build is a new launch: the static state of the game and of the services goes back to
    /// what it was when the program started.
    /// </summary>
    static void RestoreStatics()
    {
        if (launchStatics == null)
        {
            launchStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(GameScene).Assembly.GetTypes().Concat(typeof(Ad).Assembly.GetTypes()))
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsLiteral)
                    {
                        launchStatics[field] = field.GetValue(null);
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> field in launchStatics)
        {
            field.Key.SetValue(null, field.Value);
        }
    }

    /// <summary>
    /// self holds the fruit shadows and the target; the target holds what turns with the fruit
    /// (knives, coins) and the fruit images. The target is the fruit the knives stick in.
    /// </summary>
    static void BuildTarget(GameView view, Transform parent)
    {
        GameView.TargetGroup targetGroup = new GameView.TargetGroup();
        targetGroup.self = Child("targetGroup", parent);
        targetGroup.shadowImgGroup = Child("shadowImgGroup", targetGroup.self.transform);
        targetGroup.target = Child("target", targetGroup.self.transform);
        targetGroup.rotate = Child("rotate", targetGroup.target.transform);
        targetGroup.imgGroup = Child("imgGroup", targetGroup.target.transform);
        Vector2[] circle = new Vector2[16];
        for (int i = 0; i < circle.Length; i++)
        {
            float angle = i * Mathf.PI * 2f / circle.Length;
            circle[i] = new Vector2(Mathf.Cos(angle) * 250f, Mathf.Sin(angle) * 250f);
        }
        targetGroup.target.AddComponent<PolygonCollider2D>().points = circle;
        view.targetGroup = targetGroup;
        view.targetDefaultObj = Child("targetDefaultObj", parent);
        view.shadowDefaultObj = Child("shadowDefaultObj", parent);
        view.wallDefaultObj = Child("wallDefaultObj", parent);
    }

    /// <summary>
    /// Each knife set holds its three colours and its shadow under one group, all hidden until the
    /// game picks one.
    /// </summary>
    static void BuildKnives(GameView view, Transform parent)
    {
        view.playerGroup = Child("playerGroup", parent);
        view.knifeSetList = new List<GameView.KnifeSet>();
        for (int i = 0; i < knifeSetCount; i++)
        {
            GameObject group = Child("Knife Set " + i, view.playerGroup.transform);
            GameView.KnifeSet set = new GameView.KnifeSet { color = new GameObject[3] };
            for (int c = 0; c < 3; c++)
            {
                set.color[c] = KnifeObj("Knife " + i + c, group.transform);
                set.color[c].SetActive(false);
            }
            set.shadow = Child("Knife Shadow", group.transform);
            set.shadow.SetActive(false);
            group.SetActive(false);
            view.knifeSetList.Add(set);
        }
    }

    /// <summary>
    /// A knife: its tip 200 above its pivot, its handle end 100 below, 40 wide.
    /// </summary>
    static GameObject KnifeObj(string name, Transform parent)
    {
        GameObject knife = new GameObject(name);
        knife.transform.SetParent(parent, false);
        knife.tag = "Player";
        knife.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        knife.AddComponent<Knife>();
        knife.AddComponent<Rigidbody2D>().simulated = false;
        knife.AddComponent<PolygonCollider2D>().points = new Vector2[]
        {
            new Vector2(-20f, -100f), new Vector2(20f, -100f), new Vector2(20f, 200f), new Vector2(-20f, 200f)
        };
        return knife;
    }

    /// <summary>
    /// The store canvas: its second child is the store panel ("Panel", the name closing the store
    /// leaves on), which slides in and holds the enter button with its badge, the new item show
    /// (both of which opening the store leaves as they are) and the scroll view with the three
    /// tabs' frames, hidden until the store opens. Each frame holds its item and price. The
    /// reminder banner ("Reminder Group") and the new item show start hidden.
    /// </summary>
    static void BuildStore(GameObject canvas)
    {
        StoreView store = canvas.AddComponent<StoreView>();
        canvas.AddComponent<StoreModel>();
        canvas.AddComponent<StoreController>();
        store.coinBase = Child("coinBase", Child("Coin Group", canvas.transform).transform);
        store.panel = Child("Panel", canvas.transform);
        store.enterBtn = Child("Enter Button", store.panel.transform);
        store.noticeObj = Child("noticeObj", store.enterBtn.transform);
        store.noticeShadowObj = Child("noticeShadowObj", store.enterBtn.transform);
        store.noticeText = Child("noticeText", store.noticeObj.transform).GetComponent<Text>();
        store.newItemAnime = new StoreView.NewItemAnime { groupObj = Child("New Item Anime", store.panel.transform) };
        store.newItemAnime.lightObj = Child("lightObj", store.newItemAnime.groupObj.transform);
        store.newItemAnime.bannerText = Child("bannerText", store.newItemAnime.groupObj.transform).GetComponent<Text>();
        store.newItemAnime.groupObj.SetActive(false);
        store.reminder = new StoreView.Reminder { groupObj = Child("Reminder Group", canvas.transform) };
        store.reminder.bannerObj = Child("bannerObj", store.reminder.groupObj.transform);
        store.reminder.itemBoxObj = Child("itemBoxObj", store.reminder.groupObj.transform);
        store.reminder.groupObj.SetActive(false);
        store.scrollView = Child("scrollView", store.panel.transform).AddComponent<ScrollRect>();
        store.fruitPanel = Child("fruitPanel", store.scrollView.transform);
        store.knifePanel = Child("knifePanel", store.scrollView.transform);
        store.wallPanel = Child("wallPanel", store.scrollView.transform);
        store.fruitPanelRT = store.fruitPanel.GetComponent<RectTransform>();
        store.knifePanelRT = store.knifePanel.GetComponent<RectTransform>();
        store.wallPanelRT = store.wallPanel.GetComponent<RectTransform>();
        store.fruitFrameList = Frames("Fruit", OGTuner.globalParam.fruitItemList.Count, store.fruitPanel.transform);
        store.knifeFrameList = Frames("Knife", OGTuner.globalParam.knifeItemList.Count, store.knifePanel.transform);
        store.wallFrameList = Frames("Wall", OGTuner.globalParam.wallItemList.Count, store.wallPanel.transform);
        store.knifePanel.SetActive(false);
        store.wallPanel.SetActive(false);
        store.scrollView.gameObject.SetActive(false);
    }

    static List<StoreView.FrameList> Frames(string kind, int count, Transform parent)
    {
        List<StoreView.FrameList> frames = new List<StoreView.FrameList>();
        for (int i = 0; i < count; i++)
        {
            GameObject self = Child(kind + " Frame " + i, parent);
            GameObject item = Child(kind + " Item " + i, self.transform);
            // A fruit or knife item draws its shadow, then its image (child 1, where buying clears
            // the locked look).
            Child("Shadow", item.transform);
            Child("Image", item.transform);
            frames.Add(new StoreView.FrameList
            {
                self = self,
                itemObj = item,
                priceText = Child("Price " + kind + " " + i, self.transform).GetComponent<Text>()
            });
        }
        return frames;
    }

    /// <summary>
    /// The prefabs: the title, one static knife per knife set and colour, the coin and the tip's
    /// coin button.
    /// </summary>
    static void RegisterPrefabs(GameView view)
    {
        GameObject home = new GameObject("HomeScene");
        home.AddComponent<RectTransform>();
        home.AddComponent<Canvas>();
        HomeScene homeScene = home.AddComponent<HomeScene>();
        homeScene.melon = Child("melon", home.transform);
        homeScene.melonChildTransform = Child("melonChild", homeScene.melon.transform).transform;
        Fill(homeScene, home.transform);
        homeScene.tapHint.GetComponent<Text>().text = "Tap to play";
        Resources.Register("Prefabs/Scenes/HomeScene", home);

        for (int i = 0; i < knifeSetCount; i++)
        {
            for (int c = 0; c < 3; c++)
            {
                // Where a knife stands on a fruit of size 1; the coins are placed from here.
                GameObject knife = KnifeObj("Knife Static " + i + c, null);
                knife.transform.localPosition = new Vector3(0f, -351f, 0f);
                Resources.Register("Prefabs/Knife Static/Knife Static " + i.ToString("00") + c, knife);
            }
        }

        GameObject coin = new GameObject("Coin");
        coin.tag = "Coin";
        coin.transform.localScale = new Vector3(30f, 30f, 1f);
        coin.AddComponent<SpriteRenderer>();
        coin.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
        Resources.Register("Prefabs/Coin", coin);

        GameObject coinBtn = Placeholder("Coin Btn");
        coinBtn.AddComponent<Button>();
        // The tip's coin button holds a coin for each coin the tip gives; each tap flies one out.
        for (int i = 0; i < OGTuner.globalParam.tipCoin; i++)
        {
            Child("Coin", coinBtn.transform).SetActive(false);
        }
        Resources.Register("Prefabs/Coin Btn", coinBtn);
    }

    /// <summary>
    /// Gives every empty serialized field of a script its object: a child named after the field
    /// with the component the field's type names; [Serializable] groups and lists are filled in
    /// turn.
    /// </summary>
    static void Fill(object owner, Transform parent)
    {
        for (Type type = owner.GetType(); type != null && type.Assembly == typeof(GameView).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(owner);
                if (field.IsDefined(typeof(HideInInspector)))
                {
                    // Hidden fields are still serialized: their lists exist, empty.
                    if (value == null && field.FieldType.IsGenericType)
                    {
                        field.SetValue(owner, Activator.CreateInstance(field.FieldType));
                    }
                    continue;
                }
                if (!IsEmpty(value))
                {
                    if (field.FieldType.IsDefined(typeof(SerializableAttribute)) && field.FieldType.IsClass)
                    {
                        Fill(value, GroupRoot(value, Child(field.Name, parent).transform));
                    }
                    continue;
                }
                object made = Make(field.FieldType, field.Name, parent);
                if (made != null)
                {
                    field.SetValue(owner, made);
                }
            }
        }
    }

    /// <summary>
    /// Puts a group's other parts inside its self object.
    /// </summary>
    static void Nest(GameObject self)
    {
        foreach (Transform part in self.transform.parent.Cast<Transform>().ToList())
        {
            if (part != self.transform)
            {
                part.SetParent(self.transform, false);
            }
        }
    }

    /// <summary>
    /// A panel's parts move and hide with it: a group's objects are made under its own object (its
    /// self, group or panel field) when it has one.
    /// </summary>
    static Transform GroupRoot(object group, Transform holder)
    {
        foreach (string name in new[] { "self", "group", "panel" })
        {
            FieldInfo field = group.GetType().GetField(name);
            if (field != null && field.FieldType == typeof(GameObject))
            {
                if (IsEmpty(field.GetValue(group)))
                {
                    field.SetValue(group, Child(name, holder));
                }
                return ((GameObject)field.GetValue(group)).transform;
            }
        }
        return holder;
    }

    static bool IsEmpty(object value)
    {
        return value == null || (value is Object obj && obj == null);
    }

    static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject))
        {
            return Child(name, parent);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject obj = Child(name, parent);
            Component component = obj.GetComponent(type) ?? obj.AddComponent(type);
            if (component is MonoBehaviour)
            {
                Fill(component, obj.transform);
            }
            return component;
        }
        if (type == typeof(Sprite) || type == typeof(Material) || type == typeof(AudioClip))
        {
            Object asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
        {
            Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            int count;
            listLengths.TryGetValue(name, out count);
            IList list = type.IsArray ? Array.CreateInstance(elementType, count) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < count; i++)
            {
                object element = Make(elementType, name + " " + i, parent);
                if (type.IsArray) { list[i] = element; } else { list.Add(element); }
            }
            return list;
        }
        if (type.IsClass && type.IsDefined(typeof(SerializableAttribute)))
        {
            object group = Activator.CreateInstance(type);
            Fill(group, GroupRoot(group, Child(name, parent).transform));
            return group;
        }
        return null;
    }

    static GameObject Child(string name, Transform parent)
    {
        GameObject obj = Placeholder(name);
        obj.transform.SetParent(parent, false);
        return obj;
    }

    /// <summary>
    /// A blank placeholder that can stand for an image, a text or a sprite.
    /// </summary>
    static GameObject Placeholder(string name)
    {
        GameObject obj = new GameObject(name);
        obj.AddComponent<RectTransform>();
        obj.AddComponent<Image>();
        obj.AddComponent<Text>();
        obj.AddComponent<SpriteRenderer>();
        return obj;
    }
}

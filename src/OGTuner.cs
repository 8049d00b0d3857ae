using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's tuning, read from Resources/Tuner.json: the stage templates and the global numbers,
/// lists and texts.
/// </summary>
public static class OGTuner
{
    public static List<StageParameters> stageParam;
    public static GlobalParameters globalParam;

    /// <summary>
    /// Reads the data afresh; GameScene appends its shuffled stages to what this loads.
    /// </summary>
    public static void Load()
    {
        TunerData data = JsonSerializer.Deserialize<TunerData>(
            ((TextAsset)Resources.Load("Tuner")).text,
            new JsonSerializerOptions { IncludeFields = true });
        stageParam = data.stageParam;
        globalParam = data.globalParam;
    }

    class TunerData
    {
        public List<StageParameters> stageParam;
        public GlobalParameters globalParam;
    }
}

public class StageParameters
{
    public float showingTime, hidingTime, extraKnifeTime, targetSize = 1f, reverseTime,
                 speedSwitchTime, rotateSpeedMin, rotateSpeedMax, shotSpeedChange;
    public int extraKnife, timer, space, staticKnifeCount, knifeLeft;
    public bool shotTop, shotLight, shotReverse;
    public List<float> angleList = new List<float>();
}

public class GlobalParameters
{
    public List<int> bossStageList, stageWarningHardList, stageWarningHellList;
    public List<List<int>> stageRandomList;
    public List<ItemParameters> fruitItemList, knifeItemList, wallItemList;
    public List<MissionParameters> missionParamList;
    public List<string> introStrList, tipStrList;
    public int coinHardStartStage, shareCoin, showGiftStageOrder, tipCoin, videoFreeCoin,
               videoRewardCoinObjCount, wormRewardCoin;
    public float shotTimeLength;
}

public class ItemParameters
{
    public string sku;
    public int price;
    public bool isLight;
}

/// <summary>
/// Entry 0 stands for the story; missions are 1-based and open from unlockStageOrder. obj is the
/// mission's own scene object, set by the scene when the mission has one.
/// </summary>
public class MissionParameters
{
    public string missionName;
    public int totalLeftKnife, unlockStageOrder;
    public List<StageParameters> stageParamList = new List<StageParameters>();
    [System.Text.Json.Serialization.JsonIgnore]
    public GameObject obj;
}

/*
 * Developer-only overlay that destroys itself on Start unless dev mode is on. Its buttons toggle a
 * readout, refreshed once a second, of the current stage's fail count and rotation speed, grant
 * coins, restart the stage or force a clear. The restart and clear coroutines run on
 * GameScene.model. The values come from GameDb and MainGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TechMgr.Datastore;


public class DevCanvas : MonoBehaviour
{
    public Text consoleText;

    /// <summary>
    /// Cached copies of the shown values; ConsoleUpdate reloads them from GameDb and MainGame
    /// before each redraw.
    /// </summary>
    private int stageFailCount;
    private int stageTime;
    private int StageTime
    {
        get { return stageTime; }
        set { stageTime = value; }
    }
    private int nowRotateSpeed;
    private bool isConsoleActive;

    /// <summary>
    /// One WaitForSeconds is reused by every loop pass instead of allocating a new one each second.
    /// </summary>
    WaitForSeconds waitSecond = new WaitForSeconds(1f);

    void Start()
    {
        if(!OGKey.IsDevMode)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator ConsoleUpdate()
    {
        while (true)
        {
            if (stageFailCount != GameDb.stageDataList[GameDb.nowStageOrder].failCount)
            {
                stageFailCount = GameDb.stageDataList[GameDb.nowStageOrder].failCount;
            }
            if (nowRotateSpeed != (int)MainGame.nowRotateSpeed)
            {
                nowRotateSpeed = (int)MainGame.nowRotateSpeed;
            }
            // Rotation speed is cast to int, so 3.7 shows as 3.
            consoleText.text = "Fail: " + stageFailCount + "\nSpeed: " + nowRotateSpeed;

            yield return waitSecond;
        }
    }

    public void OnTestBtnDown()
    {
        // The coroutine is started on GameScene.model, so it belongs to the model and not to this
        // canvas.
        GameScene.model.StartCoroutine("StageChangeIE", true);
        GameScene.model.coinHoldCount = 0;
    }

    public void OnBtnDown()
    {
        isConsoleActive = !isConsoleActive;
        if(isConsoleActive)
        {
            StartCoroutine("ConsoleUpdate");
        }else
        {
            StopCoroutine("ConsoleUpdate");
        }
        consoleText.gameObject.SetActive(!consoleText.gameObject.activeSelf);
        // Each toggle, on or off, also adds 150 coins to the held count.
        GameScene.model.coinHoldCount += 150;
    }

    public void OnClearBtnDown()
    {
        GameScene.model.StartCoroutine("Success");
    }

    public void OnTestBtn2Down()
    {
        GameScene.model.StartCoroutine("StageChangeIE", true);
        GameScene.model.coinHoldCount = 0;
    }

}

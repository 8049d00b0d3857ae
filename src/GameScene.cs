/*
 * Sets up the game scene. Awake publishes this object and its sibling game components through
 * static fields, points five canvases at the main camera, and takes the store components from the
 * store canvas. Start appends stage parameters and pads the saved per-stage data to 1000 entries.
 * Only then does it initialize the view and model, and lastly it raises a schema version of 0 to
 * 1.
 */
using System;
using UnityEngine;

/// <summary>
/// 게임씬
/// </summary>
public class GameScene : BaseScene
{	
    /// <summary>
    /// These static fields are reassigned on every Awake, so they refer to whichever GameScene woke
    /// most recently.
    /// </summary>
    public static GameScene instance;

	public static GameView			view;			// 뷰.
	public static GameModel			model;			// 모델.
	public static GameController		ctrl;			// 컨트롤.

	public static MainGame			main;			// 메인.

	public static StoreView			storeView;		// 스토어 뷰.
	public static StoreModel		storeModel;		// 스토어 모델.
	public static StoreController	storeCtrl;		// 스토어 컨트롤.

	public Canvas	BaseSecondCanvas;			// 에러팝업
	public Canvas	TopCanvas;					// 탑 팝업.
	public Canvas	wallCanvas;					// 벽 캔버스
	public Canvas	RotateCanvas;				// 돌아가는 타겟 캔버스.
	public Canvas	MainCanvas;					// 메인 캔버스.
	public Canvas	StoreCanvas;				// 스토어 캔버스.
	public Canvas	HomeCanvas;					// 홈 캔버스.
	void Awake()
	{
        instance = this;
		view 		= GetComponent<GameView>();
		ctrl 		= GetComponent<GameController>();
		model 		= gameObject.GetComponent<GameModel>();
		main 		= gameObject.GetComponent<MainGame>();

		wallCanvas.worldCamera		= Camera.main;
		RotateCanvas.worldCamera	= Camera.main;
		MainCanvas.worldCamera		= Camera.main;
		HomeCanvas.worldCamera		= Camera.main;
		StoreCanvas.worldCamera		= Camera.main;

		storeView	= StoreCanvas.GetComponent<StoreView>();	
		storeModel	= StoreCanvas.GetComponent<StoreModel>();
		storeCtrl	= StoreCanvas.GetComponent<StoreController>();

		// The store canvas stays active only if highestStageOrderStay is at least 1; when it is 0
		// or below, the store starts hidden.
		StoreCanvas.gameObject.SetActive(TechMgr.Datastore.GameDb.highestStageOrderStay >= 1);
	}

	void Start()
	{ 
		StageParameters stageParam = new StageParameters();
		// 0~99 , 100~199 등 옆 스테이지와 파라미터는 유지한 채로 랜덤.
		for(int i = 0; i < 8; ++i)
		{
			// Eight blocks of 100 append 800 entries to the end of OGTuner.stageParam, each copied
			// from the entry that stageRandomList[i][j] picks.
			for(int j = 0; j < 100; ++j)	// 100칸.
			{
				stageParam = OGTuner.stageParam[OGTuner.globalParam.stageRandomList[i][j]];
				// Copying field by field adds a new StageParameters object instead of adding the
				// same picked object again.
				OGTuner.stageParam.Add(new StageParameters()
					{ shotSpeedChange	= stageParam.shotSpeedChange, 
					  angleList			= stageParam.angleList, 
					  showingTime		= stageParam.showingTime, 
					  hidingTime		= stageParam.hidingTime,
					  shotLight			= stageParam.shotLight,
					  extraKnifeTime 	= stageParam.extraKnifeTime,
					  shotTop			= stageParam.shotTop,
					  extraKnife		= stageParam.extraKnife,
					  timer				= stageParam.timer,	  
					  targetSize		= stageParam.targetSize,	  
					  shotReverse		= stageParam.shotReverse,
					  reverseTime		= stageParam.reverseTime,
					  speedSwitchTime	= stageParam.speedSwitchTime,
					  rotateSpeedMin	= stageParam.rotateSpeedMin,
					  rotateSpeedMax	= stageParam.rotateSpeedMax,
					  space				= stageParam.space,
					  staticKnifeCount	= stageParam.staticKnifeCount,
					  knifeLeft			= stageParam.knifeLeft
					  }); 
			}
		}

		// A null list is created and filled with 1000 default StageData entries.
		if(TechMgr.Datastore.GameDb.stageDataList == null)
		{
			TechMgr.Datastore.GameDb.stageDataList = new System.Collections.Generic.List<StageData>();
			while(TechMgr.Datastore.GameDb.stageDataList.Count < 1000)
			{
				TechMgr.Datastore.GameDb.stageDataList.Add(
					new StageData()
					{ 
						stageTimer		= 0, 
					  	failCount		= 0,
					  	coinLeft		= -1,
					  	coinEarned		= 0,
						storeEnterCount = 0
					}); 
			}
		}
		else if(TechMgr.Datastore.GameDb.stageDataList.Count < 1000)
		{
			// A shorter saved list keeps its entries and gains defaults up to 1000; a list of 1000
			// or more is left untouched.
			while(TechMgr.Datastore.GameDb.stageDataList.Count < 1000)
			{
				TechMgr.Datastore.GameDb.stageDataList.Add(
					new StageData()
					{ 
						stageTimer		= 0, 
					  	failCount		= 0,
					  	coinLeft		= -1,
					  	coinEarned		= 0,
						storeEnterCount = 0
					}); 
			}
		}

		// The view and model are initialized only after the stage data list has been filled out.
		view.Init();
		model.Init();


		// Only version 0 is raised to 1; any other value is left as it is.
		if (TechMgr.Datastore.GameDb.gameDbSchemaVersion == 0)
		{
			TechMgr.Datastore.GameDb.gameDbSchemaVersion = 1;
		}
	}

}

/*
 * Builds and ends stages from StageConfigs and keeps the player's stage progress in StageSaveData,
 * which is written to disk with BinaryFormatter. Awake must run first: it loads or creates the
 * save and assigns StageSaveData.Instance, which StartStage, OnStageEnd and the ad methods all
 * read. StartStage turns a stage config into a fresh StageData, puts obstacles earned from ads at
 * the front of its obstacle list, and hands it to DataBinder and CommunitiesPanel.
 * HandleStartButton then spawns residents per community in stream mode. OnStageEnd drops ad
 * obstacles that were used, scores the run, records first clears and saves only when something
 * changed.
 */
using Fenlenia.EventCenter;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DG.Tweening;
using Unity.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the stage flow through it.
    /// </summary>
    public static StageManager Instance;    

    private void Awake()
    {
        Instance = this;
        StageSaveData stageSaveData = LoadStageSaveData();
        // A missing save file, or one that did not deserialize as StageSaveData, gives a fresh
        // save starting at speed 2; it reaches disk only on the first SaveStageSaveData call.
        if (null == stageSaveData)
        {
            stageSaveData = new StageSaveData();
            stageSaveData.speed = 2;
            stageSaveData.speedMaxStageId = Constant.MAX_STAGE_ID;
            stageSaveData.speedMaxSpeedId = Constant.SPEED_STAGE_MAX_SPEED;
        }
        else if (Constant.MAX_STAGE_ID != stageSaveData.speedMaxStageId || Constant.SPEED_STAGE_MAX_SPEED != stageSaveData.speedMaxSpeedId)
        {
            stageSaveData.speed = stageSaveData.GetMaxSpeed(Constant.MAX_STAGE_ID);
            stageSaveData.speedMaxStageId = Constant.MAX_STAGE_ID;
            stageSaveData.speedMaxSpeedId = Constant.SPEED_STAGE_MAX_SPEED;
        }
        
        // The next stage to play is one past the last cleared, capped at the last stage; for
        // example stageId 5 gives 6, while a cleared last stage stays at MAX_STAGE_ID.
        int currentStageId = stageSaveData.stageId + 1;
        currentStageId = Mathf.Min(currentStageId, Constant.MAX_STAGE_ID);

        StageConfigs.Instance.GetStageConfigData(currentStageId);
        StageSaveData.Instance = stageSaveData;


    }

    public void HandleStartButton()
    {
        var stageData = StageData.Instance;
        // streamNum restarts at 0 for each run; OnStageEnd compares it with the target.
        stageData.streamNum = 0;

        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_STREAM;

        StreamModeUI.Instance.Reset();

        foreach (var communityData in stageData.communityDatas)
        {
            // A community's resident total is the three counts added together; for example 3
            // normal, 1 rampage and 0 micro spawn 4, of which 1 rampages. Communities with no
            // residents are skipped.
            int num = communityData.stageNormalNum + communityData.stageRampageNum + communityData.stageMicroNum;
            if (num <= 0)
            {
                continue;
            }
            ResidentsPanel.Instance.GenerateResidents(communityData.id, num, communityData.stageRampageNum, communityData.stageMicroNum, 0, 0);
        }

        // Started only after every community has its residents.
        StreamModeUI.Instance.Start();
    }

    public void RestartStage()
    {
        ResidentsPanel.Instance.Clear();
        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_NORMAL;
    }

    /// <summary>
    /// Maps one obstacle config to runtime data; an unknown type returns null, and StartStage
    /// leaves it out.
    /// </summary>
    private ObstacleData GenerateFromConfigData(ObstacleConfigData obstacleConfigData)
    {
        switch(obstacleConfigData.type)
        {
            case Constant.OBSTACLE_TYPE_LINE:
                LineObstacleData lineObstacleData = new LineObstacleData();
                lineObstacleData.type = obstacleConfigData.type;
                lineObstacleData.height = obstacleConfigData.height;
                // The points are copied into a new list, so later changes to this list do not
                // alter the config's list.
                lineObstacleData.rawPoints = new List<SaveableVector2>(obstacleConfigData.points);
                return lineObstacleData;
            case Constant.OBSTACLE_TYPE_BOX:
                BoxObstacleData boxObstacleData = new BoxObstacleData();
                boxObstacleData.type = obstacleConfigData.type;
                boxObstacleData.width = obstacleConfigData.width;
                boxObstacleData.height = obstacleConfigData.height;
                return boxObstacleData;
            default:
                return null;
        }
    }

    public void StartStage(int stageId)
    {
        StageConfigData stageConfigData = StageConfigs.Instance.GetStageConfigData(stageId);
        if (null == stageConfigData)
        {
            // When the id has no config, the player is sent back to the stage chooser after
            // closing the alert.
            DialogPanel.Instance.Alert("关卡不存在", (DialogPanel.ButtonType buttonType) =>
            {
                ChooseStagePanel.Instance.Show();
            });
            return;
        }

        
        // A new StageData replaces the previous one, so nothing from an earlier run carries over.
        StageData stageData = new StageData();
        StageData.Instance = stageData;


        stageData.id = stageId;
        stageData.tips = stageConfigData.tips;
        stageData.targetNum = stageConfigData.targetNum;
        
        int rows = stageConfigData.rows;
        int columns = stageConfigData.columns;
        List<CommunityConfigData> communityConfigDatas = stageConfigData.communityDatas;
        var communityDatas = new List<CommunityData>(communityConfigDatas.Count);
        foreach (CommunityConfigData communityConfigData in communityConfigDatas)
        {
            CommunityData communityData = new CommunityData();
            var id = communityConfigData.id;
            communityData.id = id;
            // The display name is the id followed by a fixed suffix, so id 3 gives "3号".
            communityData.cname = id.ToString() + "号";
            communityData.gates = communityConfigData.gates;
            communityData.pos = communityConfigData.pos;
            communityData.row = communityConfigData.row;
            communityData.column = communityConfigData.column;
            communityData.totalNum = communityConfigData.totalNum;
            communityData.stageNormalNum = communityConfigData.normalNum;
            communityData.stageRampageNum = communityConfigData.rampageNum;
            communityData.stageMicroNum = communityConfigData.microNum;
            communityData.diffX = communityConfigData.diffX;
            communityData.diffY = communityConfigData.diffY;

            communityDatas.Add(communityData); 
        }
        stageData.rows = rows;
        stageData.columns = columns;
        stageData.communityDatas = communityDatas;

        
        var obstacleConfigDatas = stageConfigData.obstacleDatas;
        var obstacleDatas = new LinkedList<ObstacleData>();
        if(null != obstacleConfigDatas && obstacleConfigDatas.Count > 0)
        {
            foreach(var obstacleConfigData in obstacleConfigDatas)
            {
                ObstacleData obstacleData = GenerateFromConfigData(obstacleConfigData);
                if(null != obstacleData)
                {
                    obstacleDatas.AddLast(obstacleData);
                }
            }
        }
        
        var stageSaveData = StageSaveData.Instance;
        stageData.speed = stageSaveData.speed;
        LinkedList<ObstacleData> adObstacleDatas = stageSaveData.adObstacleDatas;
        if(null != adObstacleDatas && adObstacleDatas.Count > 0)
        {
            // first 的要放到最后加入
            foreach(ObstacleData obstacleData in adObstacleDatas)
            {
                // AddFirst in loop order reverses the ad list at the front: ad obstacles [A, B]
                // followed by config obstacles [C] give [B, A, C].
                obstacleDatas.AddFirst(obstacleData);
            }
        }
        stageData.obstacleDatas = obstacleDatas;

        stageData.bigWhiteNum = stageConfigData.bigWhiteNum;
        stageData.leftBigWhiteNum = stageData.bigWhiteNum;

        // Old residents, communities and obstacles are cleared before DataBinder receives the new
        // stage and CommunitiesPanel builds it.
        ResidentsPanel.Instance.Clear();
        CommunitiesPanel.Instance.Clear();
        ObstaclesContainer.Instance.Clear();

        DataBinder.Instance.StageData = stageData;
        DataBinder.Instance.GameMode = Constant.GAME_MODE_STAGE;
        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_NORMAL;

        CommunitiesPanel.Instance.Init(rows, columns, communityDatas);
        
    }

    public void OnStageEnd()
    {
        var stageSaveData = StageSaveData.Instance;
        var stageData = StageData.Instance;
        int result;

        var needSave = false;
        var adObstacleDatas = stageSaveData.adObstacleDatas;
        if(null != adObstacleDatas && adObstacleDatas.Count > 0)
        {
            var used = false;
            // The next node is taken before Remove, because a removed node no longer links into
            // the list.
            var iterator = adObstacleDatas.First;
            while(null != iterator)
            {
                if(iterator.Value.used)
                {
                    var adObstacleData = iterator;
                    iterator = iterator.Next;
                    adObstacleDatas.Remove(adObstacleData);
                    stageData.RemoveObstacleData(adObstacleData.Value);
                    needSave = true;
                    used = true;
                    continue;
                }
                iterator = iterator.Next;
            }
            if(used)
            {
                // The ad obstacle views are cleared once if any ad obstacle was used.
                ObstaclesContainer.Instance.ClearAdObstacles();
            }
        }
        
        var stageMode = DataBinder.Instance.stageMode;
        if(Constant.STAGE_MODE_REVERSE == stageMode)
        {
            // Reverse mode passes when streamNum reaches targetNum, such as 12 against 10; other
            // modes pass only when streamNum is 0 or less.
            result = stageData.streamNum >= stageData.targetNum ? Constant.STAGE_RESULT_SUCCESS : Constant.STAGE_RESULT_FAIL;
        }
        else
        {
            result = stageData.streamNum <= 0 ? Constant.STAGE_RESULT_SUCCESS : Constant.STAGE_RESULT_FAIL;
        }

        var first = false;
        if(result == Constant.STAGE_RESULT_SUCCESS)
        {
            int currentStageId = stageSaveData.GetCurrentStageId(stageMode);
            // Only a stage beyond the recorded one counts as a first clear; replaying the same or
            // an older stage records no new progress.
            if(stageData.id > currentStageId)
            {
                first = true;

                stageSaveData.SetCurrentStageId(stageMode, stageData.id);
                needSave = true;
                // In speed mode, the first clear of the last stage raises speed by one, up to
                // SPEED_STAGE_MAX_SPEED.
                if(Constant.STAGE_MODE_SPEED == stageMode && stageData.id >= Constant.MAX_STAGE_ID && stageSaveData.GetSpeed() < Constant.SPEED_STAGE_MAX_SPEED)
                {
                    stageSaveData.speed++;
                }
            }
        }

        if (needSave)
        {
            SaveStageSaveData();
        }
        
        // The result panel opens after half a second.
        DOVirtual.DelayedCall(0.5f, ()=> {
            StageResultPanel.Instance.Show(result, first);
        });
        
    }

    public void HandleWatchAd(System.Action successCallback)
    {
        string dialogContent;
        // At the limit, the dialog warns that a new obstacle replaces an earlier one;
        // AddAdObstacleData does this by dropping the oldest.
        if(StageSaveData.Instance.GetAdObstacleCount() >= Constant.AD_OBSTACLE_LIMIT)
        {
            dialogContent = "当前关卡可使用的额外障碍物数量达到上限，继续观看广告将替换之前获得的障碍物，是否确定要播放广告？";
        }
        else
        {
            dialogContent = "完整观看一次广告可随机获得<color=#008B45>一个障碍物</color>，是否确定要播放广告？";
        }

        System.Action<bool> callback = (bool success) => 
        {
            if(success)
            {
                successCallback?.Invoke();
            }
            else
            {
                DialogPanel.Instance.Alert("未完成广告的播放（请勿提前关闭），无法获得道具，请重新尝试", null);
            }
        };
        DialogPanel.Instance.Confirm(dialogContent, (DialogPanel.ButtonType buttonType) => 
        {
            if(DialogPanel.ButtonType.CONFIRM == buttonType)
            {
                // ShowRewardVideo returning false means no ad could start; when one plays,
                // callback receives whether it was completed, and only then does successCallback
                // run.
                if(!AdManager.Instance.ShowRewardVideo(callback))
                {
                    DialogPanel.Instance.Alert("广告加载失败，请稍后再试", null);
                }
            }
        });
        
    }

    public void AddAdObstacleData()
    {
        var obstacleData = GameManager.Instance.GenerateObstacleData();
        // The first and ad flags mark this as an ad obstacle; OnStageEnd removes it from the save
        // once it has been used.
        obstacleData.first = true;
        obstacleData.ad = true;

        var stageSaveData = StageSaveData.Instance;
        stageSaveData.AddAdObstacleData(obstacleData);

        var stageData = StageData.Instance;
        stageData.AddObstacleData(obstacleData, true);
        // 只最多保存1个，多余的删除
        var adObstacleDatas = stageSaveData.adObstacleDatas;
        // Trims from the front, where the oldest entry sits, until the count is within
        // AD_OBSTACLE_LIMIT, removing each dropped obstacle from the stage and its view as well.
        while(adObstacleDatas.Count > Constant.AD_OBSTACLE_LIMIT)
        {
            var unusedAdObstacleData = adObstacleDatas.First.Value;
            adObstacleDatas.RemoveFirst();
            stageData.RemoveObstacleData(unusedAdObstacleData);
            ObstaclesContainer.Instance.RemoveObstacle(unusedAdObstacleData);
        }

        SaveStageSaveData();
        DialogPanel.Instance.Alert("获得新的障碍物", (DialogPanel.ButtonType buttonType) => 
        {
            if(ObstacleStorePanel.Instance.IsShown())
            {
                // The store panel is refreshed if it is already open and opened otherwise, so the
                // new obstacle is visible either way.
                ObstacleStorePanel.Instance.UpdateData(stageData.obstacleDatas);
            }
            else
            {
                ObstacleStorePanel.Instance.Show(stageData.obstacleDatas);
            }
        });
    }

    public void SaveStageSaveData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites any earlier save at the path.
        FileStream file = File.Create(Constant.GetStageSavePath());
        bf.Serialize(file, StageSaveData.Instance);
        file.Close();
    }

    public StageSaveData LoadStageSaveData()
    {
        string path = Constant.GetStageSavePath();
        if (File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(path, FileMode.Open);
            // The as cast gives null for content of another type, which Awake treats the same as a
            // missing file.
            StageSaveData stageSaveData = bf.Deserialize(file) as StageSaveData;
            file.Close();
            return stageSaveData;
        }
        Debug.Log("stage save file not exist");
        return null;
        
    }
}

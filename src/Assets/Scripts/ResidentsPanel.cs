/*
 * Spawns resident icons that move out from community icons as children of this panel, then stops
 * them and folds their infection-rate increases into community data. GenerateResidents either
 * spawns at once or, in delay mode, queues a DelayGenerateResidentData request. Update then drains
 * the queue from its newest entry, at most 25 residents per frame. Stop walks the children,
 * picking the icon component by game mode and by the prefab choice made at the last generate call,
 * and scales every community's stream ratio down when the summed increase exceeds a cap. Leaving
 * stream operation mode destroys the children and empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenlenia.Base;

/// <summary>
/// 居民管理面板
/// </summary>
public class ResidentsPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last panel to wake is the one other code reaches.
    /// </summary>
    public static ResidentsPanel Instance;

    /// <summary>
    /// (原版)居民預制體
    /// </summary>
    public GameObject residentPrefab;

    public GameObject resident2Prefab;

    /// <summary>
    /// 關卡模式居民預制體
    /// </summary>
    public GameObject stageResidentPrefab;
    /// <summary>
    /// 關卡模式微症狀居民預制體
    /// </summary>
    public GameObject stageMicroResidentPrefab;

    // 下一个叠加生成的居民的序号
    private int nextResidentId = 0;

    /// <summary>
    /// Copied from PhysicsConfig on each GenerateResidents call; Stop reads it to know which
    /// component non-stage children carry, so the config and the spawned children must agree.
    /// </summary>
    private bool useResident2;

    /// <summary>
    /// Nothing in this class sets this to false, so GenerateResidents queues requests and Update
    /// spawns them gradually.
    /// </summary>
    private bool delayMode = true; // 串流预览
    /// <summary>
    /// Requests are appended at the end and Update consumes from the end, so the latest request is
    /// served before older ones.
    /// </summary>
    private LinkedList<DelayGenerateResidentData> delayDatas = new LinkedList<DelayGenerateResidentData>();

    private void Awake()
    {
        Instance = this;

        // When the native-collision flag is true, residents pass through obstacle and
        // weak-obstacle layers in the physics engine; when false, those layer pairs collide.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(Constant.LAYER_RESIDENT), LayerMask.NameToLayer(Constant.LAYER_OBSTACLE), PhysicsConfig.useNativeCollision);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(Constant.LAYER_RESIDENT), LayerMask.NameToLayer(Constant.LAYER_WEAKOBSTACLE), PhysicsConfig.useNativeCollision);

        // Unsubscribed in OnDestroy so DataBinder does not keep calling a destroyed panel.
        DataBinder.Instance.OnOperationModeChanged2 += OnOperationModeChanged;
    }

    private void OnDestroy()
    {
        DataBinder.Instance.OnOperationModeChanged2 -= OnOperationModeChanged;
    }

    private void Update()
    {
        if (delayDatas.Count == 0 || !delayMode) return;

        // Budget of residents spawned per frame across all queued requests.
        int leftMovableCnt = 25;
        while (delayDatas.Count > 0)
        {
            DelayGenerateResidentData data = delayDatas.Last.Value;

            // Each count is clamped to this frame's batch. Example: a request of 40 with 10
            // rampage and 20 micro spawns 25 (10 rampage, 15 micro) this frame, leaving 15 with 5
            // micro for the next.
            int tempLeftMovableCnt = data.leftNum;
            if (tempLeftMovableCnt > leftMovableCnt) tempLeftMovableCnt = leftMovableCnt;

            float tempAsyNum = data.leftAsymptomaticNum;
            if (tempAsyNum > tempLeftMovableCnt) tempAsyNum = tempLeftMovableCnt;

            int tempRmpNum = data.leftRampageNum;
            if (tempRmpNum > tempLeftMovableCnt) tempRmpNum = tempLeftMovableCnt;

            float tempAsyRmpNum = data.leftAsymptomaticRampageNum;
            if (tempAsyRmpNum > tempRmpNum) tempAsyRmpNum = tempRmpNum;

            int tempMcrNum = data.leftMicroNum;
            // Micro only gets the slots left after rampage, because DelayGenerateResidents hands
            // out rampage first for each resident.
            if (tempMcrNum > (tempLeftMovableCnt - tempRmpNum)) tempMcrNum = tempLeftMovableCnt - tempRmpNum;

            DelayGenerateResidents(
                data.communityId,
                tempLeftMovableCnt,
                tempRmpNum,
                tempMcrNum,
                tempAsyNum,
                tempAsyRmpNum
            );

            leftMovableCnt -= tempLeftMovableCnt;

            // The remaining counts shrink by what was spawned; an unfinished request stays at the
            // end so the next frame continues it.
            data.leftNum -= tempLeftMovableCnt;
            data.leftRampageNum -= tempRmpNum;
            data.leftMicroNum -= tempMcrNum;
            data.leftAsymptomaticNum -= tempAsyNum;
            data.leftAsymptomaticRampageNum -= tempAsyRmpNum;
            if (data.leftNum <= 0)
            {
                delayDatas.RemoveLast();
            }

            // With budget left, the loop moves on to the next older request in the same frame.
            if (leftMovableCnt <= 0) break;
        }
    }

    /// <summary>
    /// 清除所有居民
    /// </summary>
    private void ClearResidents()
    {
        // 遍歷清除孩子節點
        for (int i = 0; i < transform.childCount; i++)
        {
            // Destroy takes effect after the current frame, so childCount does not shrink during
            // this forward loop.
            Destroy(transform.GetChild(i).gameObject);
        }

        // Emptying the queue keeps Update from spawning leftovers after a clear.
        delayDatas.Clear();
    }

    /// <summary>
    /// 生成居民
    /// </summary>
    /// <param name="communityId">从该社区生成</param>
    /// <param name="num">要生成的居民数量</param>
    public void GenerateResidents(int communityId, int num, int rampageNum, int microNum, float asymptomaticNum, float asymptomaticRampageNum)
    {
        useResident2 = PhysicsConfig.useNativeCollision;
        if (delayMode)
        {
            delayDatas.AddLast(new DelayGenerateResidentData(communityId, num, rampageNum, microNum, asymptomaticNum, asymptomaticRampageNum));
        }
        else
        {
            DelayGenerateResidents(communityId, num, rampageNum, microNum, asymptomaticNum, asymptomaticRampageNum);
        }
    }

    /// <summary>
    /// Spawns num residents at once. Each resident takes rampage first while any remains, also
    /// claiming up to one unit of asymptomatic-rampage, which is removed from the asymptomatic
    /// total too; otherwise it takes micro if any remains and up to one unit of asymptomatic.
    /// Fractions pass through as-is: asymptomaticNum 2.5 over three normal residents gives 1, 1,
    /// then 0.5.
    /// </summary>
    private void DelayGenerateResidents(int communityId, int num, int rampageNum, int microNum, float asymptomaticNum, float asymptomaticRampageNum)
    {
        var communityTransform = CommunitiesPanel.Instance.GetCommunityIcon(communityId);
        Vector2 communityLocalPos = communityTransform.localPosition;
        Vector2 communityStateLocalPos = communityTransform.GetComponent<CommunityIcon>().GetStateCenterLocalPos();
        // Spawn point is the community icon's local position plus the offset of its state center.
        Vector2 startLocalPos = communityLocalPos + communityStateLocalPos;

        bool isStageMode = DataBinder.Instance.GameMode == Constant.GAME_MODE_STAGE;
        // Only stage speed mode uses the stage speed as movement rate; every other case uses 1.
        float streamRate = isStageMode && DataBinder.Instance.stageMode == Constant.STAGE_MODE_SPEED ? StageData.Instance.speed : 1;

        for (int i = 0; i < num; i++)
        {
            int rType = Constant.R_TYPE_NORMAL; // {0:nml,1:rmp,2:mcr}
            float tempAsyNum = 0;

            if (rampageNum > 0)
            {
                rType = Constant.R_TYPE_FLASH;
                rampageNum--;

                if (asymptomaticRampageNum > 1)
                {
                    tempAsyNum = 1;
                    asymptomaticNum--;
                    asymptomaticRampageNum--;
                }
                else if (asymptomaticRampageNum > 0)
                {
                    tempAsyNum = asymptomaticRampageNum;
                    asymptomaticNum -= tempAsyNum;
                    asymptomaticRampageNum = 0;
                }
            }
            else
            {
                if (microNum > 0)
                {
                    rType = Constant.R_TYPE_MICRO;
                    microNum--;
                }

                if (asymptomaticNum > 1)
                {
                    tempAsyNum = 1;
                    asymptomaticNum--;
                }
                else if (asymptomaticNum > 0)
                {
                    tempAsyNum = asymptomaticNum;
                    asymptomaticNum = 0;
                }
            }

            GameObject resident;
            if (isStageMode)
            {
                // Stage prefabs get no asymptomatic share.
                resident = Instantiate(rType == Constant.R_TYPE_MICRO ? stageMicroResidentPrefab : stageResidentPrefab, transform);
                StageResidentIcon residentIcon = resident.GetComponent<StageResidentIcon>();
                // Ids keep increasing across calls and are reset only by Clear.
                residentIcon.Init(communityId, this.nextResidentId++, rType, streamRate);
                residentIcon.StartMove();
            }
            else if (useResident2)
            {
                resident = Instantiate(resident2Prefab, transform);
                ResidentIcon2 residentIcon = resident.GetComponent<ResidentIcon2>();
                residentIcon.Init(communityId, this.nextResidentId++, rType, tempAsyNum, streamRate);
                residentIcon.StartMove();
            }
            else
            {
                resident = Instantiate(residentPrefab, transform);
                ResidentIcon residentIcon = resident.GetComponent<ResidentIcon>();
                residentIcon.Init(communityId, this.nextResidentId++, rType, tempAsyNum, false, streamRate);
                residentIcon.StartMove();
            }

            // Position is set after Init and StartMove have run.
            resident.transform.localPosition = new Vector2(startLocalPos.x, startLocalPos.y);
        }
    }

    public void Clear()
    {
        ClearResidents();
        // Unlike the mode-change path, a full Clear also restarts resident numbering at 0.
        this.nextResidentId = 0;
    }

    /// <summary>
    /// 停止所有居民移动
    /// </summary>
    public void Stop()
    {
        // 遍歷停止孩子節點
        bool isStageMode = DataBinder.Instance.GameMode == Constant.GAME_MODE_STAGE;
        CommonGameData gameData = DataBinder.Instance.gameData;
        float totalStreamInfectionRateIncrease = 0;
        float totalStreamInfectionRate = 0;

        // Each child must carry the component matching the current mode and useResident2.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform resident = transform.GetChild(i);
            ResidentIcon residentIcon;
            if (isStageMode)
            {
                residentIcon = resident.GetComponent<StageResidentIcon>().residentIcon;
            }
            else if (useResident2)
            {
                residentIcon = resident.GetComponent<ResidentIcon2>().residentIcon;
            }
            else
            {
                residentIcon = resident.GetComponent<ResidentIcon>();
            }
            residentIcon.StopMove();

            // Initial rates of all residents are summed as the base for the cap below.
            totalStreamInfectionRate += residentIcon.GetInitInfectionRate();

            var rateIncrease = residentIcon.GetInfectionRateIncrease();
            if (rateIncrease > 0)
            {
                // Only positive increases are added to the resident's community and to the running
                // total.
                gameData.GetCommunityData(residentIcon.GetCommunityId()).streamModeInfectionRatio += rateIncrease;
                totalStreamInfectionRateIncrease += rateIncrease;
            }
        }

        // If the summed increase exceeds total initial rate times STREAM_MODE_MAX_RELATIVE_RATIO,
        // every community's ratio is scaled by cap / increase. Example: initial total 10 with a
        // constant of 0.5 gives cap 5; an increase of 8 scales by 0.625.
        var rateMax = totalStreamInfectionRate * Constant.STREAM_MODE_MAX_RELATIVE_RATIO;
        var rate = 1f;
        if (totalStreamInfectionRateIncrease > rateMax)
        {
            rate = rateMax / totalStreamInfectionRateIncrease;
            foreach (var communityData in gameData.communityDatas)
            {
                communityData.streamModeInfectionRatio *= rate;
            }
        }
    }

    private void OnOperationModeChanged(int oldValue, int value)
    {
        // Only a change out of stream mode clears; pending queued requests go too, but numbering
        // is kept.
        if (oldValue == Constant.OPERATION_MODE_STREAM && value != Constant.OPERATION_MODE_STREAM)
        {
            this.ClearResidents();
        }
    }
}

/// <summary>
/// 延迟生成居民信息
/// </summary>
class DelayGenerateResidentData
{
    public int communityId; // 社区编号
    public int leftNum = 0; // 剩余数量
    public int leftRampageNum = 0; // 暴走数量
    public int leftMicroNum = 0; // 微症状数量
    /// <summary>
    /// Float so a fractional asymptomatic share left after one frame carries into the next.
    /// </summary>
    public float leftAsymptomaticNum = 0; // 无症状数量
    public float leftAsymptomaticRampageNum = 0; // 无症状暴走数量

    /// <param name="microNum">微症状数量</param>
    public DelayGenerateResidentData(int communityId, int num, int rampageNum, int microNum, float leftAsymptomaticNum, float leftAsymptomaticRampageNum)
    {
        this.communityId = communityId;
        this.leftNum = num;
        this.leftRampageNum = rampageNum;
        this.leftMicroNum = microNum;
        this.leftAsymptomaticNum = leftAsymptomaticNum;
        this.leftAsymptomaticRampageNum = leftAsymptomaticRampageNum;
    }
}

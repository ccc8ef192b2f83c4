using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class StageConfigs
{
    public static StageConfigs Instance = new StageConfigs();
    private HashSet<int> loadedPages = new HashSet<int>();
    private Dictionary<int, StageConfigData> itemDict = new Dictionary<int, StageConfigData>();

    private void LoadStageConfigData(int stageId)
    {
        int page = (stageId - 1) / 50 + 1;
        if (loadedPages.Contains(page))
        {
            return;
        }
        TextAsset ta = Resources.Load<TextAsset>("Configs/stages" + page);
        StageConfigData[] array = JToken.Parse(ta.text).ToObject<StageConfigData[]>();
        foreach (StageConfigData stageData in array)
        {
            itemDict.Add(stageData.id, stageData);
        }
        loadedPages.Add(page);
    }

    public StageConfigData GetStageConfigData(int stageId) 
    {
        itemDict.TryGetValue(stageId, out StageConfigData stageData);
        if (stageData != null)
        {
            return stageData;
        }
        LoadStageConfigData(stageId);
        itemDict.TryGetValue(stageId, out stageData);
        return stageData;
    }
}

/*
 * Loads stage configuration lazily from JSON text resources, 50 stages per page, and caches the
 * entries by id. GetStageConfigData checks the cache first, loads the page that holds the id only
 * once, and then retries. An id not present in its page returns null.
 */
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
        // Stages 1–50 map to page 1 and stage 51 maps to page 2, read from the resource
        // "Configs/stages2".
        int page = (stageId - 1) / 50 + 1;
        if (loadedPages.Contains(page))
        {
            return;
        }
        TextAsset textAsset = Resources.Load<TextAsset>("Configs/stages" + page);
        StageConfigData[] stageConfigDatas = JToken.Parse(textAsset.text).ToObject<StageConfigData[]>();
        foreach (StageConfigData stageConfigData in stageConfigDatas)
        {
            // Dictionary.Add throws if an id is already cached, so ids must be unique across all
            // pages.
            itemDict.Add(stageConfigData.id, stageConfigData);
        }
        loadedPages.Add(page);
    }

    public StageConfigData GetStageConfigData(int stageId) 
    {
        // Cache hit path: the page load below runs only for ids not yet in itemDict.
        itemDict.TryGetValue(stageId, out StageConfigData stageConfigData);
        if (stageConfigData != null)
        {
            return stageConfigData;
        }
        LoadStageConfigData(stageId);
        itemDict.TryGetValue(stageId, out stageConfigData);
        return stageConfigData;
    }
}

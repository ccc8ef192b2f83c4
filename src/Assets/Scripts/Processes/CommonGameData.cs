/*
 * Holds the serialized city layout and per-game counters: grid size, the community list, placed
 * obstacles and the obstacle lines assigned to big whites. The add helpers create their
 * collections on first use. The remove helpers do nothing when a collection is null, so callers
 * never have to set them up. CancelUsedObstacleDatas drops every big-white assignment and marks
 * each placed obstacle as unused again.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 通用游戏数据
/// </summary>
[Serializable]
public class CommonGameData{
    /// <summary>
    /// 行数
    /// </summary>
    public int rows;
    /// <summary>
    /// 列数
    /// </summary>
    public int columns;
    /// <summary>
    /// 小区数据
    /// </summary>
    public List<CommunityData> communityDatas;
    /// <summary>
    /// 障碍物数据
    /// </summary>
    public LinkedList<ObstacleData> obstacleDatas;
    /// <summary>
    /// 大白数量
    /// </summary>
    public int bigWhiteNum;
    public int leftBigWhiteNum;
    /// <summary>
    /// 设置的大白障碍物数据
    /// </summary>
    public HashSet<LineObstacleData> bigWhiteObstacleDatas;
    public int streamNum;
    /// <summary>
    /// 获取第id份的小区数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public CommunityData GetCommunityData(int id){
        // Ids are one-based: id 1 reads index 0, and id 0 or Count + 1 throws
        // ArgumentOutOfRangeException.
        return communityDatas[id - 1];
    }
    public void RemoveBigWhiteObstacleData(LineObstacleData lineObstacleData){
        if(bigWhiteObstacleDatas == null || bigWhiteObstacleDatas.Count == 0){
            return;
        }
        bigWhiteObstacleDatas.Remove(lineObstacleData);
    }
    public void AddBigWhiteObstacleData(LineObstacleData lineObstacleData){
        if(bigWhiteObstacleDatas == null){
            bigWhiteObstacleDatas = new HashSet<LineObstacleData>();
        }
        // An entry the set already holds as equal is not added twice.
        bigWhiteObstacleDatas.Add(lineObstacleData);
    }
    public void AddObstacleData(ObstacleData obstacleData, bool addFirst){
        if(obstacleDatas == null){
            obstacleDatas = new LinkedList<ObstacleData>();
        }
        if(addFirst){
            obstacleDatas.AddFirst(obstacleData);
        }else{
            obstacleDatas.AddLast(obstacleData);
        }
    }
    public void RemoveObstacleData(ObstacleData obstacleData){
        if(obstacleDatas == null){
            return;
        }
        obstacleDatas.Remove(obstacleData);
    }
    public void CancelUsedObstacleDatas(){
        // The set is nulled rather than cleared, so the next AddBigWhiteObstacleData call creates
        // a new one.
        bigWhiteObstacleDatas = null;
        if(obstacleDatas == null || obstacleDatas.Count <= 0){
            return;
        }
        foreach(ObstacleData stageObstacleData in obstacleDatas){
            stageObstacleData.used = false;
        }
    }
}

/*
 * Extends a line obstacle with a list of costs that callers push, overwrite, read and pop at
 * either end, picking the end with the first flag. Each accessor does nothing on a null or empty
 * list, and GetCost then returns 0. totalCost is never updated by these methods, so keeping it in
 * step with costs is up to the callers.
 */
using System.Collections.Generic;

public class BigWhiteObstacleData : LineObstacleData{
    public int totalCost;
    public LinkedList<int> costs;
    /// <summary>
    /// 消耗累加
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="first">消耗插到头部还是尾部</param>
    public void AddCost(int cost, bool first){
        if(costs == null){
            costs = new LinkedList<int>();
        }
        if(first){
            costs.AddFirst(cost);
        }else{
            costs.AddLast(cost);
        }
    }
    /// <summary>
    /// 设置消耗值
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="first"></param>
    public void SetCost(int cost, bool first){
        if(costs == null || costs.Count == 0){
            return;
        }
        if(first){
            // Overwrites the existing head in place; no node is added, so an empty list stays
            // empty.
            costs.First.Value = cost;
        }else{
            costs.Last.Value = cost;
        }
    }
    /// <summary>
    /// 获取消耗值
    /// </summary>
    /// <param name="first">获取head还是tail的值</param>
    /// <returns></returns>
    public int GetCost(bool first){
        if(costs == null || costs.Count == 0){
            return 0;
        }
        if(first){
            return costs.First.Value;
        }else{
            return costs.Last.Value;
        }
    }
    /// <summary>
    /// 消耗清零
    /// </summary>
    /// <param name="first"></param>
    public void RemoveCost(bool first){
        if(costs == null || costs.Count == 0){
            return;
        }
        if(first){
            costs.RemoveFirst();
        }else{
            costs.RemoveLast();
        }
    }
}

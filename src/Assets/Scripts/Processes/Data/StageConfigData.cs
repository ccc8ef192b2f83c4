/*
 * Per-stage layout config: grid rows and columns, community and obstacle configs, and the counts
 * bigWhiteNum and targetNum.
 */
using System.Collections.Generic;

public class StageConfigData {
    
    public int id;
    public string tips;
    public int rows;
    public int columns;
    public List<CommunityConfigData> communityDatas;
    public LinkedList<ObstacleConfigData> obstacleDatas;
    public int bigWhiteNum;
    public int targetNum;
}

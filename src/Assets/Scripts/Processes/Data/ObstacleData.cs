/*
 * Serializable base obstacle with a type, a position and flags. Its ToObstacleConfigStr emits only
 * a "type" pair without surrounding braces, unlike the LineObstacleData override.
 */
using System.Text;

[System.Serializable]
public class ObstacleData {

    public int type;
    /// <summary>
    /// GameData.ClearUsedObstacleDatas removes obstacles with this flag set, and
    /// HasUnusedObstacleData looks for ones without it.
    /// </summary>
    public bool used;
    public SaveableVector3 pos;

    public bool first;
    // 是否广告道具
    public bool ad;

    public virtual string ToObstacleConfigStr()
    {
        StringBuilder result = new StringBuilder();
        result.Append($"\"type\":{type}");
        return result.ToString();
    }
}

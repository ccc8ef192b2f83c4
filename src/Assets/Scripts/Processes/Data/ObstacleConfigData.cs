/*
 * A plain obstacle config with the type, height and points keys that
 * LineObstacleData.ToObstacleConfigStr writes, plus a width.
 */
using System.Collections.Generic;

public class ObstacleConfigData {
    public int type;
    public float width;
    public float height;
    public List<SaveableVector2> points;
}

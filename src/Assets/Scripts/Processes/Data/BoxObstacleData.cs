/*
 * A rectangular obstacle that writes its type, width and height as a one-line JSON-style object,
 * for example {"type":1,"width":2.5,"height":3}.
 */
using System;
using System.Text;

[Serializable]
public class BoxObstacleData : ObstacleData{
    /// <summary>
    /// 横向长度
    /// </summary>
    public float width;
    /// <summary>
    /// 纵向长度
    /// </summary>
    public float height;
    public override string ToObstacleConfigStr(){
        StringBuilder builder = new StringBuilder();
        builder.Append("{\"type\":").Append(type).Append(",");
        builder.Append("\"width\":").Append(width).Append(",");
        builder.Append("\"height\":").Append(height).Append("}");
        return builder.ToString();
    }
}

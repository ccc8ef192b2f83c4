/*
 * A serializable float pair that stands in for Vector2 in saved data and converts back through
 * ToVector2.
 */
using UnityEngine;

[System.Serializable]
public class SaveableVector2 {
    
    /// <summary>
    /// ZERO is a single shared, mutable instance; writing its x or y changes it for every holder.
    /// </summary>
    public static SaveableVector2 ZERO = new SaveableVector2(0, 0);

    public float x;
    public float y;

    public SaveableVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
    
    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }
}

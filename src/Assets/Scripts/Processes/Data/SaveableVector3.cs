/*
 * A serializable float triple used for saved positions, such as ObstacleData.pos.
 */
using UnityEngine;

[System.Serializable]
public class SaveableVector3 {

    public float x;
    public float y;
    public float z;
    
    public SaveableVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

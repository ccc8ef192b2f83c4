/*
 * Picks the sprite for both halves of a big white obstacle from Resources/Obstacles: bw2 in stage
 * mode and bw1 otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;

public class BigWhiteObstacle : MonoBehaviour
{
    public Image leftBigWhite;
    public Image rightBigWhite;

    public void UpdateData(bool stageMode)
    {
        if (stageMode)
        {
            leftBigWhite.sprite = Resources.Load<Sprite>("Obstacles/bw2");
            rightBigWhite.sprite = Resources.Load<Sprite>("Obstacles/bw2");
        }
        else
        {
            leftBigWhite.sprite = Resources.Load<Sprite>("Obstacles/bw1");
            rightBigWhite.sprite = Resources.Load<Sprite>("Obstacles/bw1");
        }
    }
}

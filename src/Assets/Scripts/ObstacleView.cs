/*
 * Opens a placed obstacle for editing when it is clicked, but only while no other obstacle is
 * selected.
 */
using UnityEngine;

public class ObstacleView : MonoBehaviour
{
	public Collider2D obstacleCollider;

    public ObstacleData obstacleData;

    public void HandleClick()
    {
        if (SetObstaclePanel.Instance.GetSelectedObstacle() == null)
        {
            // 只有当前没有选中障碍物对象时才可点击
            SetObstaclePanel.Instance.ShowObstacle(this);
        }
    }
}

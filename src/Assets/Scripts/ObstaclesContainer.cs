/*
 * Singleton parent for placed obstacle objects, set in Awake. Obstacles are reparented under it,
 * and its removal methods walk children last to first, destroying all of them, only ad ones, or
 * the first whose ObstacleView data matches with ==.
 */
using UnityEngine;

public class ObstaclesContainer : MonoBehaviour
{
    public static ObstaclesContainer Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void AddObstacle(GameObject obstacle)
    {
        // True keeps the obstacle's world position while reparenting.
        obstacle.transform.SetParent(transform, true);
    }

    public void Clear()
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Transform child = transform.GetChild(i);

            Destroy(child.gameObject);
        }
    }

	public void ClearAdObstacles()
	{
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			Transform child = transform.GetChild(i);

			// Expects every child to carry an ObstacleView.
			if(child.GetComponent<ObstacleView>().obstacleData.ad)
			{
				Destroy(child.gameObject);
			}
		}
	}

	public void RemoveObstacle(ObstacleData obstacleData)
	{
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			Transform child = transform.GetChild(i);
			var obstacleView = child.GetComponent<ObstacleView>();

			if (obstacleData == obstacleView.obstacleData)
			{
				Destroy(child.gameObject);
				// Only the first match is destroyed.
				return;
			}
		}
	}
}

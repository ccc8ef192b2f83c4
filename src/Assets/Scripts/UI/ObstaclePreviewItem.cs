/*
 * Builds one entry of the obstacle store: a scaled-down preview of a box, line or big-white
 * obstacle, a scale or count label, and used/new/ad markers. UpdateData shows a stored obstacle;
 * UpdateBigWhiteObstacle shows the template entry with no data, whose click first generates an
 * obstacle sized from the remaining big-white count. A click then hides the store and hands the
 * data to SetObstaclePanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObstaclePreviewItem : MonoBehaviour
{
    public Text tipsText;

    public RectTransform iconContainer;

    public GameObject setPanel;

    public GameObject markIcon;

    public GameObject newText;

	public GameObject adText;

    private int obstacleType;

    private ObstacleData obstacleData;

    public void UpdateData(ObstacleData obstacleData)
    {
        obstacleType = obstacleData.type;
		this.obstacleData = obstacleData;
        // Any type other than box or big white is treated as a line obstacle.
        switch (obstacleType)
        {
            case Constant.OBSTACLE_TYPE_BOX:
                UpdateBoxObstacle(obstacleData as BoxObstacleData);
                break;
            case Constant.OBSTACLE_TYPE_BIGWHITE:
				UpdateBigWhiteObstacleImpl(false);
                break;
            default:
                UpdateLineObstacle(obstacleData as LineObstacleData);
                break;
        }

        setPanel.SetActive(obstacleData.used);
        bool first = obstacleData.first;

		// The ad mark wins over the new mark, and the first flag is cleared after showing, so
		// "new" appears only once.
		if(obstacleData.ad)
		{
			markIcon.SetActive(true);
			newText.SetActive(false);
			adText.SetActive(true);
		}
        else if (first)
        {
            markIcon.SetActive(true);
            newText.SetActive(true);
			adText.SetActive(false);
        }
        else
        {
            markIcon.SetActive(false);
        }

        if (first)
        {
            obstacleData.first = false;
        }
    }

    private void UpdateBoxObstacle(BoxObstacleData boxObstacleData)
    {
		GameObject boxObstacle = Instantiate(Resources.Load<GameObject>("Obstacles/BoxObstacle"), iconContainer);
		RectTransform rt = boxObstacle.GetComponent<RectTransform>();

		float targetWidth = boxObstacleData.width;
		float targetHeight = boxObstacleData.height;

		Vector2 containerSize = iconContainer.sizeDelta;

		// Shrinks by the whole factor that fits both sides: 500×200 in a 100×100 container gives
		// max(5, 2) = 5, label "1:5", size 100×40.
		int ratio = Mathf.CeilToInt(Mathf.Max(targetWidth / containerSize.x, targetHeight / containerSize.y));

		tipsText.text = "1:" + ratio;

		rt.sizeDelta = new Vector2(targetWidth / ratio, targetHeight / ratio);
    }

    private void UpdateLineObstacle(LineObstacleData lineObstacleData)
    {
		GameObject lineObstaclePrefab = Resources.Load<GameObject>("Obstacles/LineObstacle");
		List<SaveableVector2> points = lineObstacleData.rawPoints;

		Transform container = new GameObject().transform;
		container.SetParent(iconContainer, false);

		float minX = 0;
		float minY = 0;
		float maxX = 0;
		float maxY = 0;
		float height = lineObstacleData.height;

		Vector2 pos = new Vector2(0, 0);
		// Each raw point is a segment length in x and an angle in degrees in y; segments are
		// chained end to end from the origin.
		foreach (SaveableVector2 point in points)
		{
			float length = point.x;

			RectTransform rt = Instantiate(lineObstaclePrefab, container).GetComponent<RectTransform>();
			// Pivot at the left middle, so each segment starts at pos and rotates about its own
			// start.
			rt.pivot = Vector2.up * 0.5f;
			rt.localPosition = pos;
			rt.sizeDelta = new Vector2(length, height);
			rt.localEulerAngles = new Vector3(0, 0, point.y);

			pos += (Vector2)(Quaternion.AngleAxis(point.y, Vector3.forward) * new Vector2(length, 0));

			// Bounds start at 0 and include every segment end: points (100, 0), (50, 90) end at
			// (100, 0) and (100, 50), giving x 0–100 and y 0–50.
			minX = Mathf.Min(pos.x, minX);
			minY = Mathf.Min(pos.y, minY);

			maxX = Mathf.Max(pos.x, maxX);
			maxY = Mathf.Max(pos.y, maxY);
		}

		float centerX = (minX + maxX) / 2;
		float centerY = (minY + maxY) / 2;

		Vector2 containerSize = iconContainer.sizeDelta;

		// For that example in a 100×100 container, ratio is ceil(max(1, 0.5)) = 1 and the
		// container moves by (−50, −25) to centre the shape.
		int ratio = Mathf.CeilToInt(Mathf.Max((maxX - minX) / containerSize.x, (maxY - minY) / containerSize.y));
		tipsText.text = "1:" + ratio;

		container.localScale = Vector2.one / ratio;
		container.localPosition = new Vector2(-centerX / ratio, -centerY / ratio);
	}

    private void UpdateBigWhiteObstacleImpl(bool template)
    {
		Instantiate(Resources.Load<GameObject>("Obstacles/BigWhiteObstacle"), iconContainer).GetComponent<BigWhiteObstacle>().UpdateData(DataBinder.Instance.gameMode == Constant.GAME_MODE_STAGE);

		// The template entry shows remaining over total big-white count, in red when below the
		// minimum needed to build.
		if (template)
		{
			CommonGameData gameData = DataBinder.Instance.gameData;
			int leftBigWhiteNum = gameData.leftBigWhiteNum;

			if (leftBigWhiteNum < Constant.GetMinBigWhiteNum())
			{
				tipsText.text = string.Format("<color=red>{0}</color>/{1}", leftBigWhiteNum, gameData.bigWhiteNum);
			}
			else
			{
				tipsText.text = string.Format("{0}/{1}", leftBigWhiteNum, gameData.bigWhiteNum);
			}

			return;
		}

		// A stored big-white obstacle shows its total cost instead.
		BigWhiteObstacleData bigWhiteObstacleData = (obstacleData as BigWhiteObstacleData);
		tipsText.text = bigWhiteObstacleData.totalCost.ToString();
	}

    public void UpdateBigWhiteObstacle()
    {
        obstacleType = Constant.OBSTACLE_TYPE_BIGWHITE;

        UpdateBigWhiteObstacleImpl(true);

        // The template entry is never marked as used, new or ad.
        setPanel.SetActive(false);
        markIcon.SetActive(false);
    }

	public void HandleClickIcon()
	{
		// Used obstacles are already placed and can't be picked again.
		if (null != obstacleData && obstacleData.used)
		{
			return;
		}

		if(obstacleType == Constant.OBSTACLE_TYPE_BIGWHITE && null == obstacleData)
		{
			// 从数据的剩余大白牛数值计算可生成长度米数，更新
			int leftBigWhiteNum = DataBinder.Instance.gameData.leftBigWhiteNum;
			if(leftBigWhiteNum < Constant.GetMinBigWhiteNum())
			{
				string tips = (DataBinder.Instance.gameMode == Constant.GAME_MODE_STAGE) ? Constant.TEXT_BIG_WHITE_NOT_ENOUGH2 : Constant.TEXT_BIG_WHITE_NOT_ENOUGH;
				LightPromptPanel.Instance.Show(tips);

				return;
			}
			// Length grows with the remaining count, at PER_BIG_WHITE_OBSTACLE_LENGTH per unit.
			float length = leftBigWhiteNum * Constant.PER_BIG_WHITE_OBSTACLE_LENGTH;

			obstacleData = GameManager.Instance.GenerateBigWhiteObstacleData(length);
		}

		ObstacleStorePanel.Instance.Hide();

		SetObstaclePanel.Instance.CreateObstacle(obstacleData);
	}
}

/*
 * Store panel listing obstacles available for placement. AfterShow expects a LinkedList of
 * ObstacleData in args[0] and rebuilds the list: a big-white template entry first when any exist,
 * then the obstacles sorted by ObstacleComparer. The count label excludes ad obstacles. Buttons
 * add an ad obstacle after an ad is watched, or, after confirmation, remove every placed obstacle
 * and refresh.
 */
using Fenlenia.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ObstacleStorePanel : PopUpPanel
{
    public static ObstacleStorePanel Instance;

    public Transform obstacleList;

    public GameObject obstaclePrefab;

    public ScrollRect obstacleScrollRect;

    public Text numText;

    protected override void Init()
    {
        base.Init();

        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();

        ClearObstacles();
    }

    private void ClearObstacles()
    {
        for (int i = obstacleList.childCount - 1; i >= 0; --i)
        {
            Transform child = obstacleList.GetChild(i);

            Destroy(child.gameObject);
        }
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

		var obstacleDatas = args[0] as LinkedList<ObstacleData>;
		UpdateData(obstacleDatas);
    }

	private ObstacleComparer obstacleComparer = new ObstacleComparer();

	public void UpdateData(LinkedList<ObstacleData> obstacleDatas)
	{
		ClearObstacles();

		// 0 is the left end of a horizontal ScrollRect.
		obstacleScrollRect.horizontalNormalizedPosition = 0;

		if (DataBinder.Instance.gameData.bigWhiteNum > 0)
		{
			Instantiate(obstaclePrefab, obstacleList).GetComponent<ObstaclePreviewItem>().UpdateBigWhiteObstacle();
		}

		int obstacleCount = 0;
		int setCount = 0;
		// OrderBy is stable, so entries the comparer ranks equal keep their list order.
		if (null != obstacleDatas && obstacleDatas.Count > 0)
		{
			// 排列顺序，首先根据是否已使用进行排序，然后根据是否为广告障碍物进行排序
			foreach (ObstacleData obstacleData in obstacleDatas.OrderBy(obstacleData => obstacleData, obstacleComparer))
			{
				if (false == obstacleData.ad)
				{
					++obstacleCount;
					if (obstacleData.used)
					{
						++setCount;
					}
				}

				Instantiate(obstaclePrefab, obstacleList)
					.GetComponent<ObstaclePreviewItem>()
					.UpdateData(obstacleData);
			}
		}

		// Stage mode shows placed over owned; other modes show owned over OBSTACLE_LIMIT.
		if(DataBinder.Instance.GameMode == Constant.GAME_MODE_STAGE)
		{
			numText.text = $"{setCount}/{obstacleCount}";
		}
		else
		{
			numText.text = $"{obstacleCount}/{Constant.OBSTACLE_LIMIT}";
		}
	}

	public void HandleClickHide()
    {
        Hide();
    }

	public void HandleAddButton()
	{
		StageManager.Instance.HandleWatchAd(() =>
		{
			StageManager.Instance.AddAdObstacleData();
		});
	}

	public void HandleRemoveAllButton()
	{
		DialogPanel.Instance.Confirm("是否确认清除所有已设置的障碍物？", buttonType =>
		{
			if (buttonType == DialogPanel.ButtonType.CONFIRM)
			{
				// Destroys the placed views, clears the used flags, then restores the full
				// big-white count before redrawing.
				ObstaclesContainer.Instance.Clear();
				CommonGameData gameData = DataBinder.Instance.gameData;
				gameData.CancelUsedObstacleDatas();
				gameData.leftBigWhiteNum = gameData.bigWhiteNum;
				UpdateData(gameData.obstacleDatas);
			}
		});
	}
}

// 排序器，优先排序已使用，其次广告
internal class ObstacleComparer : IComparer<ObstacleData>
{
	/// <summary>
	/// Unused obstacles sort before used ones; within the same used state, ad obstacles sort before
	/// the rest.
	/// </summary>
	public int Compare(ObstacleData data1, ObstacleData data2)
	{
		if (data1.used == data2.used)
		{
			if (data1.ad == data2.ad)
			{
				return 0;
			}
			else if (false == data1.ad)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}
		else
		{
			if (false == data1.used)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
	}
}

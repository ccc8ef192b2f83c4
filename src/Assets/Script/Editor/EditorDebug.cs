/*
 * Editor debug hooks that run in edit mode. Three button handlers fast-finish the current stage,
 * generate and add ten obstacles while logging each config string, or log the grid size, every
 * community's config string and five random samples.
 */
using UnityEngine;
using Fenlenia.Tools.UI;
using Fenlenia.UI;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class EditorDebug : MonoBehaviour
{
    public Transform testGameObject;

    private void Start()
    {
        
    }

    private void OnEnable()
    {
        
    }

    private void Update()
    {
        
    }

    public void HandleDebugButton()
    {
        StreamModeUI.Instance.FastFinishStage(true);
    }

    public void HandleDebug2Button()
    {
        for (int i = 0; i < 10; i++)
        {
            ObstacleData obstacleData = GameManager.Instance.GenerateObstacleData();
            DataBinder.Instance.gameData.AddObstacleData(obstacleData, true);

            Debug.Log(obstacleData.ToObstacleConfigStr());
        }
    }

    public void HandleDebug3Button()
    {
        CommonGameData gameData = DataBinder.Instance.gameData;
        Debug.Log("rows: " + gameData.rows + ", columns: " + gameData.columns);
        foreach (CommunityData communityData in gameData.communityDatas)
        {
            Debug.Log(communityData.ToCommunityConfigStr());
        }
        for (int i = 0; i < 5; i++)
        {
            // With int arguments, Random.Range excludes the maximum, so this logs values from 5 to
            // 19.
            Debug.Log(Random.Range(5, 20));
        }
    }
}

/*
 * Panel that lists every hospital config from GameData as a BuildHospitalItem each time it is
 * shown; Clear destroys those items, and HandleClickHide closes the panel.
 */
using UnityEngine;

public class BuildHospitalPanel : Fenlenia.UI.Panel
{
    public static BuildHospitalPanel Instance;

    public GameObject buildHospitalItemPrefab;
    public Transform buildHospitalItemList;

    protected override void Init()
    {
        base.Init();
        Instance = this;
    }

    protected override void Clear()
    {
        base.Clear();
        // Walks from the last child down to index 0, destroying every item added by AfterShow.
        for(int i = buildHospitalItemList.childCount - 1; i >= 0; i--)
        {
            Destroy(buildHospitalItemList.GetChild(i).gameObject);
        }
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);
        var hospitalConfigDatas = GameData.Instance.hospitalConfigDatas;
        // A null or empty config list leaves the panel with no items.
        if (null != hospitalConfigDatas && hospitalConfigDatas.Count > 0)
        {
            foreach(var hospitalConfigData in hospitalConfigDatas)
            {
                Instantiate(buildHospitalItemPrefab, buildHospitalItemList).GetComponent<BuildHospitalItem>().UpdateData(hospitalConfigData);
            }
        }
        
    }

    public void HandleClickHide()
    {
        Hide(null);
    }
}

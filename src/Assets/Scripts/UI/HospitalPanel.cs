/*
 * Lists built hospitals and the build in progress. AfterShow fills the list from GameData; Clear
 * destroys the items and scrolls back to the top. A build-start event rebuilds the view only while
 * shown. In guide mode, clicking away leads to the epidemic info panel instead of just hiding.
 */
using Fenlenia.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HospitalPanel : Panel
{
	public static HospitalPanel Instance;

	public GameObject hospitalItemPrefab;

	public Transform hospitalItemList;

	public ScrollRect hospitalScrollRect;

	public Text tipsText;

	public Image buildCdImage;

	public Text buildLeftDayText;

	protected override void Init()
	{
		base.Init();

		// Subscribed here and removed in OnDestroy, so the handler lives as long as the panel
		// object.
		DataBinder.Instance.OnBuildHospitalStart += OnBuildHospitalStart;

		Instance = this;
	}

	private void OnDestroy()
	{
		DataBinder.Instance.OnBuildHospitalStart -= OnBuildHospitalStart;
	}

	protected override void Clear()
	{
		base.Clear();

		for (int i = hospitalItemList.childCount - 1; i >= 0; --i)
		{
			Transform childTransform = hospitalItemList.GetChild(i);

			Destroy(childTransform.gameObject);
		}

		// 1 is the top of a vertical ScrollRect.
		hospitalScrollRect.verticalNormalizedPosition = 1f;
	}

	protected override void AfterShow(params object[] args)
	{
		base.AfterShow(args);

		UpdateView();
	}

	private void UpdateView()
	{
		GameData gameData = GameData.Instance;
		List<HospitalData> hospitalDatas = gameData.hospitalDatas;
		if (null != hospitalDatas && hospitalDatas.Count > 0)
		{
			foreach (HospitalData hospitalData in hospitalDatas)
			{
				HospitalInfoItem hospitalInfoItem = Instantiate(hospitalItemPrefab, hospitalItemList).GetComponent<HospitalInfoItem>();

				hospitalInfoItem.UpdateData(hospitalData);
			}
		}

		HospitalData buildingHospitalData = gameData.buildingHospitalData;
		if (null != buildingHospitalData)
		{
			int buildLeftDays = buildingHospitalData.buildLeftDays;
			buildLeftDayText.text = buildLeftDays.ToString();
			// Remaining share of build time: 3 of 5 days left gives 0.6.
			buildCdImage.fillAmount = buildLeftDays * 1f / buildingHospitalData.buildTotalDays;

			buildCdImage.gameObject.SetActive(true);
		}
		else
		{
			buildCdImage.gameObject.SetActive(false);
		}

		if (DataBinder.Instance.guideMode)
		{
			tipsText.text = Constant.TEXT_CLICK_BLANK_CONTINUE;
		}
		else
		{
			tipsText.text = Constant.TEXT_CLICK_BLANK_HIDE;
		}
	}

	public void HandleClickHide()
	{
		if (DataBinder.Instance.guideMode)
		{
			HandleInfoButton();

			return;
		}

		Hide();
	}

	public void HandleInfoButton()
	{
		Hide();

		EpidemicInfoPanel.Instance.Show(GameData.Instance.epidemicData);
	}

	public void HandleBuildButton()
	{
		GameData gameData = GameData.Instance;

		HospitalData buildingHospitalData = gameData.buildingHospitalData;
		// Only one hospital may be under construction at a time, and the count is capped by
		// HOSPITAL_LIMIT.
		if (null != buildingHospitalData)
		{
			LightPromptPanel.Instance.Show("当前有方舱正在建造中");

			return;
		}

		if (gameData.GetHospitalCount() >= Constant.HOSPITAL_LIMIT)
		{
			LightPromptPanel.Instance.Show("方舱数量达到上限");

			return;
		}

		BuildHospitalPanel.Instance.Show();
	}

	private void OnBuildHospitalStart(HospitalData hospitalData)
	{
		if (false == IsShown())
		{
			return;
		}

		// Clear first, otherwise UpdateView would append a second copy of every item.
		Clear();
		UpdateView();
	}
}

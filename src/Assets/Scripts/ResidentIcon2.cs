/*
 * Sets up a resident on its own layer, with rampage residents on a separate one, and forwards Init
 * and StartMove to the wrapped ResidentIcon, always outside stage mode so infection updates apply.
 */
using UnityEngine;

public class ResidentIcon2: MonoBehaviour
{
	public ResidentIcon residentIcon;

	public void Init(int communityId, int residentId, int rType, float infectionRate, float speedRatio)
    {
		string layerName = rType == Constant.R_TYPE_FLASH ? Constant.LAYER_RESIDENT2R : Constant.LAYER_RESIDENT2;
		gameObject.layer = LayerMask.NameToLayer(layerName);

		residentIcon.Init(communityId, residentId, rType , infectionRate, false, speedRatio);
    }

    public void StartMove()
    {
		residentIcon.StartMove();
	}
}

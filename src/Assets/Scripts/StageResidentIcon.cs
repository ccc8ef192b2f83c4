/*
 * Wraps a ResidentIcon for stages, forwarding Init with a fixed 0 and true and passing StartMove
 * through unchanged.
 */
using UnityEngine;

public class StageResidentIcon : MonoBehaviour
{
	public ResidentIcon residentIcon;

	public void Init(int communityId, int residentId, int rType, float speedRatio)
	{
		residentIcon.Init(communityId, residentId, rType, 0, true, speedRatio);
	}

	public void StartMove()
	{
		residentIcon.StartMove();
	}
}

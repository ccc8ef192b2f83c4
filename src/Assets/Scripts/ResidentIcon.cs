/*
 * Moves one resident icon around with a Rigidbody2D and records its contacts. Init must run before
 * StartMove; after that, Update picks a new random velocity every updateCd seconds unless the
 * resident is steering clear of obstacles. On a trigger with a resident from another community,
 * the lower id records the contact and, outside stage mode, both infection rates are updated. On
 * an obstacle, the velocity is either reflected by the tag-based rule or, when
 * PhysicsConfig.useAlgorithm1 is set, turned away from every obstacle touched until the last one
 * is left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResidentIcon : MonoBehaviour
{
	public Image iconImage;

	public Rigidbody2D rb;

	public Collider2D cl;

	/// <summary>
	/// Obstacles currently overlapped; used only by algorithm 1.
	/// </summary>
	private HashSet<Collider2D> collisionColliders = new HashSet<Collider2D>();

	private int communityId;

	private int residentId;

	/// <summary>
	/// Ids of other residents this one met, counted once each by the HashSet.
	/// </summary>
	private HashSet<int> collidedResidentIds = new HashSet<int>();

	private bool rampage;

	private float initInfectionRate;

	private float infectionRate;

	private float updateCd;

	private float nextUpdateTimer;

	private bool avoidCollisionMode;

	private bool started;

	private bool stageMode;

	private float speedRatio;

	private void Update()
	{
		if (false == started)
		{
			return;
		}

		// While steering clear of obstacles the random re-steer is suspended.
		if (avoidCollisionMode)
		{
			return;
		}

		if (nextUpdateTimer > 0)
		{
			nextUpdateTimer -= Time.deltaTime;
			return;
		}
		nextUpdateTimer = updateCd;

		RandomVelocity();
	}

	public void Init(int communityId, int residentId, int rType, float infectionRate, bool stageMode, float speedRatio)
	{
		this.communityId = communityId;
		this.residentId = residentId;
		// Rampage residents move faster, re-steer more often and ignore weak obstacles.
		this.rampage = rType == Constant.R_TYPE_FLASH;
		this.initInfectionRate = this.infectionRate = infectionRate;
		this.stageMode = stageMode;
		this.speedRatio = speedRatio;

		if (stageMode)
		{
			// Wraps the one-based community id over the colour count: with 4 colours, community 5
			// gives (4 % 4) + 1 = 1.
			int colorIndex = (communityId - 1) % Constant.COMMUNITY_COLORS.Length + 1;
			if(rType == Constant.R_TYPE_MICRO)
            {
				iconImage.sprite = Resources.Load<Sprite>("Icon/rs" + colorIndex);
			}
            else
            {
				iconImage.sprite = Resources.Load<Sprite>("Icon/r" + colorIndex);
			}
		}
		else if (rampage)
		{
			iconImage.sprite = Resources.Load<Sprite>("Icon/r2");
		}
		else
		{
			iconImage.sprite = Resources.Load<Sprite>("Icon/r1");
		}

		// Integer Random.Range excludes its maximum, so rampage gets 1–3 s and others 1–5 s.
		if (rampage)
		{
			// 暴走族更新时间1-3x
			updateCd = Random.Range(1, 4);
		}
		else
		{
			// 居民更新时间1-5x
			updateCd = Random.Range(1, 6);
		}
		nextUpdateTimer = updateCd;

		collidedResidentIds.Clear();

		avoidCollisionMode = false;
		collisionColliders.Clear();
	}

	private void RandomVelocity()
	{
		// Uniform components in a square, then normalized, give a direction; speed is an integer
		// pick scaled by speedRatio.
		Vector2 newDir = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		newDir.Normalize();

		if (rampage)
		{
			// 速度40-160
			rb.velocity = newDir * Random.Range(40, 161) * speedRatio;
		}
		else
		{
			// 速度10-80
			rb.velocity = newDir * Random.Range(10, 81) * speedRatio;
		}
	}

	public void StartMove()
	{
		RandomVelocity();

		// StopMove freezes rotation again, so rotation is only free while moving.
		rb.freezeRotation = false;

		started = true;
	}

	public void StopMove()
	{
		rb.velocity = Vector2.zero;
		rb.freezeRotation = true;

		started = false;
	}

	public int GetCollisionTimes()
	{
		return collidedResidentIds.Count;
	}

	public float GetInfectionRateIncrease()
	{
		return infectionRate - initInfectionRate;
	}

	public float GetInitInfectionRate()
	{
		return initInfectionRate;
	}

	public int GetCommunityId()
	{
		return communityId;
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		if (false == PhysicsConfig.useAlgorithm1)
		{
			return;
		}

		switch (collider.gameObject.tag)
		{
			case Constant.TAG_HORIZONTAL_OBSTACLE:
			case Constant.TAG_VERTICAL_OBSTACLE:
			case Constant.TAG_OBSTACLE:
				collisionColliders.Remove(collider);

				// Only once every touched obstacle is left does the random re-steer resume.
				if (collisionColliders.Count == 0)
				{
					avoidCollisionMode = false;
				}
				break;
		}
	}

	private void HandleCollisionWithAlgorithm1(string tag, Collider2D collider)
	{
		switch (tag)
		{
			case Constant.TAG_HORIZONTAL_OBSTACLE:
			case Constant.TAG_VERTICAL_OBSTACLE:
			case Constant.TAG_OBSTACLE:
				// The new direction is the negated sum of the distance normals to all overlapped
				// obstacles, rescaled to the current speed, so several walls push together.
				collisionColliders.Add(collider);

				Vector2 newDir = Vector2.zero;
				foreach (Collider2D collisionCollider in collisionColliders)
				{
					ColliderDistance2D cd = cl.Distance(collisionCollider);
					newDir -= cd.normal;
				}
				newDir.Normalize();
				newDir *= rb.velocity.magnitude;

				rb.velocity = newDir;
				avoidCollisionMode = true;
				break;
		}
	}

	private void AddInfectionRate(float value)
	{
		// Capped at 1.
		infectionRate += value;
		if (infectionRate > 1)
		{
			infectionRate = 1;
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		GameObject go = collider.gameObject;

		// Residents of the same community, or hits while this one is stopped, are ignored.
		if (go.tag == Constant.TAG_RESIDENT)
		{
			if (false == started)
			{
				return;
			}

			ResidentIcon other = go.GetComponent<ResidentIcon>();
			if (this.communityId == other.communityId)
			{
				return;
			}

			int otherResidentId = other.residentId;
			// Both residents receive this callback, so only the lower id records the pair and
			// increments streamNum; when this id is higher, it writes into the other's set, and
			// the HashSet absorbs the repeat.
			if (this.residentId <= otherResidentId)
			{
				this.collidedResidentIds.Add(otherResidentId);
				++DataBinder.Instance.gameData.streamNum;
			}
			else
			{
				other.collidedResidentIds.Add(this.residentId);
			}

			// 计算感染率
			if (false == stageMode && this.residentId <= otherResidentId)
			{
				// Only the lower-id side runs this, using both rates read before either changes,
				// so the exchange is symmetric: rates 0.5 and 0 with reproNum 0.8 leave this at
				// 0.5 and raise the other to 0.4.
				float reproNum = GameData.Instance.virusData.GetReproNumInStreamMode();

				float thisInfectionRate = this.infectionRate;
				float otherInfectionRate = other.infectionRate;
				if (thisInfectionRate < 1 && otherInfectionRate > 0)
				{
					AddInfectionRate(otherInfectionRate * reproNum);
				}

				if(otherInfectionRate < 1 && thisInfectionRate > 0)
				{
					other.AddInfectionRate(thisInfectionRate * reproNum);
				}
			}

			return;
		}

		// 碰到障碍物，反弹
		Vector2 velocity = this.rb.velocity;

		MyBoxCollider2D myBoxCollider2D = go.GetComponent<MyBoxCollider2D>();
		// Assumes every non-resident trigger carries a MyBoxCollider2D.
		if (myBoxCollider2D.weak && rampage)
		{
			return;
		}

		if (PhysicsConfig.useAlgorithm1)
		{
			HandleCollisionWithAlgorithm1(go.tag, collider);

			return;
		}

		bool useVerticalAxis;

		// Horizontal walls reflect across their up axis, vertical walls across their right axis;
		// plain obstacles either push straight away from their centre or choose by
		// MyBoxCollider2D.UseVerticalNormal.
		switch (go.tag)
		{
			case Constant.TAG_HORIZONTAL_OBSTACLE:
				useVerticalAxis = true;
				break;
			case Constant.TAG_VERTICAL_OBSTACLE:
				useVerticalAxis = false;
				break;
			case Constant.TAG_OBSTACLE:
				if (PhysicsConfig.fastCollision)
				{
					Vector2 newDir = this.transform.position - go.transform.position;
					newDir.Normalize();

					float mag = velocity.magnitude;
					newDir *= mag;

					this.rb.velocity = newDir;
					// Resetting the timer keeps the random re-steer from overriding the bounce at
					// once.
					nextUpdateTimer = updateCd;

					return;
				}

				useVerticalAxis = myBoxCollider2D.UseVerticalNormal(this.transform.position);
				break;
			default:
				return;
		}

		Vector2 normalAxis;
		if (useVerticalAxis)
		{
			normalAxis = go.transform.up;
		}
		else
		{
			normalAxis = go.transform.right;
		}

		Vector2 normal;
		bool handleBounce = true;
		// Reflects only if the velocity along the axis points toward the obstacle; if it already
		// points away, velocity stays as is.
		Vector2 objDelta = Vector3.Project(go.transform.position - this.transform.position, normalAxis);
		Vector2 velocityProjection = Vector3.Project(velocity, normalAxis);
		if (useVerticalAxis)
		{
			if (objDelta.y > 0 != velocityProjection.y > 0)
			{
				handleBounce = false;
			}
		}
		else
		{
			if (objDelta.x > 0 != velocityProjection.x > 0)
			{
				handleBounce = false;
			}
		}

		if (handleBounce)
		{
			float speedInNormalAxis = Vector2.Dot(velocity, normalAxis);
			// v − 2(v·n)n mirrors the velocity across the face.
			normal = -2 * speedInNormalAxis * normalAxis + velocity;
		}
		else
		{
			normal = velocity;
		}

		float normalMag = normal.magnitude;
		// Slow results are raised to speed 20: speed 10 is doubled. Zero stays zero.
		if (normalMag > 0 && normalMag < 20)
		{
			normal *= 20 / normalMag;
		}

		this.rb.velocity = normal;
		nextUpdateTimer = updateCd;
	}
}

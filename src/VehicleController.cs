using UnityEngine;

/// <summary>
/// Moves a target along its waypoints (VehicleWaypointController), from firstWayPoint on. When
/// spooked it heads for the nearest escape point instead, faster; arriving at an escape point
/// sends EscapePointReached to the target.
/// </summary>
public class VehicleController : MonoBehaviour
{
	public enum Direction
	{
		Left,
		Right
	}

	public bool movementEnabled = false;
	public float speed = 2f;
	public float arriveDistance = 0.1f;

	public VehicleWaypointController firstWayPoint;
	public VehicleWaypointController[] escapeWayPointList = new VehicleWaypointController[0];

	/// <summary>
	/// Which way along X the target last moved; Target uses it to tell what it can see.
	/// </summary>
	public Direction currFacingDirection = Direction.Right;

	private VehicleWaypointController currWayPoint;

	public void StartMovement()
	{
		currWayPoint = firstWayPoint;
	}

	/// <summary>
	/// newSpeed is the speed from now on. With stayOnPath (an injured target crawling) the target
	/// keeps its route; otherwise it runs for the nearest escape point, if it has any.
	/// </summary>
	public void GotSpooked(float newSpeed, bool stayOnPath)
	{
		speed = newSpeed;
		if (!stayOnPath)
		{
			VehicleWaypointController escape = NearestEscapePoint();
			if (escape != null)
			{
				currWayPoint = escape;
			}
		}
	}

	void Update()
	{
		if (!movementEnabled || currWayPoint == null)
		{
			return;
		}

		Vector3 target = currWayPoint.transform.position;
		Vector3 pos = transform.position;

		if (target.x < pos.x)
		{
			currFacingDirection = Direction.Left;
		}
		else if (target.x > pos.x)
		{
			currFacingDirection = Direction.Right;
		}

		transform.position = Vector3.MoveTowards(pos, target, speed * Time.deltaTime);

		if (Vector3.Distance(transform.position, target) <= arriveDistance)
		{
			WayPointReached();
		}
	}

	private void WayPointReached()
	{
		VehicleWaypointController reached = currWayPoint;
		if (reached.isEscapePoint || System.Array.IndexOf(escapeWayPointList, reached) >= 0)
		{
			currWayPoint = null;
			SendMessage("EscapePointReached", SendMessageOptions.DontRequireReceiver);
			return;
		}
		currWayPoint = reached.GetNextWayPoint();
	}

	private VehicleWaypointController NearestEscapePoint()
	{
		VehicleWaypointController nearest = null;
		float best = float.MaxValue;
		if (escapeWayPointList == null)
		{
			return null;
		}
		foreach (VehicleWaypointController point in escapeWayPointList)
		{
			if (point == null)
			{
				continue;
			}
			float dist = Vector3.Distance(transform.position, point.transform.position);
			if (dist < best)
			{
				best = dist;
				nearest = point;
			}
		}
		return nearest;
	}
}

using UnityEngine;

/// <summary>
/// A point on a mover's path (VehicleController). A mover arriving here goes on to one of
/// nextWayPoints, picked at random; with none the path ends here. An escape point is where a
/// target leaves the level.
/// </summary>
public class VehicleWaypointController : MonoBehaviour
{
	public VehicleWaypointController[] nextWayPoints = new VehicleWaypointController[0];
	public bool isEscapePoint = false;

	/// <summary>
	/// Null at the end of the path.
	/// </summary>
	public VehicleWaypointController GetNextWayPoint()
	{
		if (nextWayPoints == null || nextWayPoints.Length == 0)
		{
			return null;
		}
		return nextWayPoints[Random.Range(0, nextWayPoints.Length)];
	}
}

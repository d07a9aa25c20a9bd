using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's respawn points for the player, the grabber and the crawlers of each floor, set in
/// the scene.
/// </summary>
public class RespawnPoints : MonoBehaviour {

	/// <summary>
	/// A respawned crawler appears at least this far from the player when any point allows it.
	/// </summary>
	private const float MIN_CRAWLER_RESPAWN_DISTANCE = 8.0f;

	public static RespawnPoints Instance { get; private set; }

	public Transform[] playerRespawnPoints;
	public Transform[] grabberRespawnPoints;
	public Transform[] gndFloorCrawlerRespawnPoints;
	public Transform[] upperFloorCrawlerRespawnPoints;

	// index of the grabber point where the grabber is first built
	public int GrabberStartPointIndex = 0;

	void Awake() {
		Instance = this;
	}

	public Vector3 RandomPlayerRespawnPoint() {
		return playerRespawnPoints[Random.Range(0, playerRespawnPoints.Length)].position;
	}

	public Transform GrabberRespawnPoint(int index) {
		return grabberRespawnPoints[index];
	}

	public Transform GetGrabberRandomizedRespawnPoint() {
		return grabberRespawnPoints[Random.Range(0, grabberRespawnPoints.Length)];
	}

	public Vector3 FindRandomCrawlerRespawnPoint(bool groundFloor) {
		Transform[] points = groundFloor ? gndFloorCrawlerRespawnPoints : upperFloorCrawlerRespawnPoints;

		return points[Random.Range(0, points.Length)].position;
	}

	/// <summary>
	/// A random point of that floor farther than MIN_CRAWLER_RESPAWN_DISTANCE from `from`, or the
	/// farthest one when none is.
	/// </summary>
	public Vector3 FindDistantCrawlerRespawnPoint(Vector3 from, bool groundFloor) {
		Transform[] points = groundFloor ? gndFloorCrawlerRespawnPoints : upperFloorCrawlerRespawnPoints;
		List<Transform> distantPoints = new List<Transform>();
		Transform farthestPoint = points[0];
		float farthestDistanceSquared = -1.0f;

		foreach (Transform point in points) {
			float distanceSquared = (point.position - from).sqrMagnitude;
			if (distanceSquared > MIN_CRAWLER_RESPAWN_DISTANCE * MIN_CRAWLER_RESPAWN_DISTANCE) {
				distantPoints.Add(point);
			}
			if (distanceSquared > farthestDistanceSquared) {
				farthestDistanceSquared = distanceSquared;
				farthestPoint = point;
			}
		}

		if (distantPoints.Count > 0) {
			return distantPoints[Random.Range(0, distantPoints.Count)].position;
		} else {
			Debug.Log("RespawnPoints: FindDistantCrawlerRespawnPoint() - no point far enough, using the farthest");
			return farthestPoint.position;
		}
	}
}

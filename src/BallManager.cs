using System.Collections.Generic;
using UnityEngine;

// The balls on the court: spawned from the ball prefabs at the spawn points, replaced as they land except in a bonus round
public class BallManager : MonoBehaviour
{
	public Ball regularBall, timeBall;
	public Transform[] spawnPoints;
	public BonusManager bonusManager;
	public int bonusBallCount = 3;
	public int remainToSpawn;

	public List<Ball> balls = new List<Ball>();

	public bool IsEmpty
	{
		get { return balls.Count == 0; }
	}

	public bool CanSpawnOnDestroy
	{
		get { return !bonusManager.IsActivated; }
	}

	// The balls a bonus round has before they are all gone
	public int CountBeforeDestroyed
	{
		get { return bonusBallCount; }
	}

	public bool IsBall(Collision col)
	{
		return col.gameObject.GetComponent<Ball>() != null;
	}

	public void DestroyBall(Ball ball)
	{
		balls.Remove(ball);
		Destroy(ball.gameObject);
	}

	public void SpawnBall(Transform point, BallType type)
	{
		balls.Add(Instantiate(type == BallType.Time ? timeBall : regularBall, point.position, Quaternion.identity));
	}

	public void InstantiateBalls(int count)
	{
		foreach (Ball ball in balls)
		{
			Destroy(ball.gameObject);
		}

		balls.Clear();

		for (int i = 0; i < count; i++)
		{
			SpawnBall(spawnPoints[i % spawnPoints.Length], BallType.Regular);
		}
	}

	public void SpawnTimeBall(int count)
	{
		remainToSpawn += count;
	}
}

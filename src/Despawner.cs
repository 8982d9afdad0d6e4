/*
 * Destroys any ball that collides with this object and, when the manager allows, spawns a
 * replacement at point: a Time ball while remainToSpawn is positive, otherwise a Regular one.
 */
using UnityEngine;

public class Despawner : MonoBehaviour
{
    public BallManager ballManager;
    public BallDetector detector;
    public Transform point;

    public void OnCollisionEnter(Collision col)
    {
        if (ballManager.IsBall(col))
        {
            Ball ball = col.gameObject.GetComponent<Ball>();
            // A ball destroyed here without having been shot breaks the streak.
            if (!col.gameObject.GetComponent<Ball>().DidShoot)
            {
                detector.BreakStreak();
            }
            ballManager.DestroyBall(ball);
            if (!ballManager.CanSpawnOnDestroy)
                return;

            if (ballManager.remainToSpawn > 0)
            {
                ballManager.SpawnBall(point, BallType.Time);
                ballManager.remainToSpawn -= 1;
                return;
            }
            ballManager.SpawnBall(point, BallType.Regular);
        }
    }
}

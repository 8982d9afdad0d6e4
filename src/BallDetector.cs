using UnityEngine;

// The hoop's trigger: scores each thrown ball once and counts the streak of balls scored
public class BallDetector : MonoBehaviour
{
	public HoopGameManager gameManager;
	public BonusManager bonusManager;
	public int comboCount = 3;

	int _streak;

	public bool IsComboStreak
	{
		get { return _streak >= comboCount; }
	}

	public void BreakStreak()
	{
		_streak = 0;
	}

	void OnTriggerEnter(Collider other)
	{
		Ball ball = other.GetComponent<Ball>();

		if (ball == null || !ball.IsThrown || ball.DidShoot)
			return;

		ball.DidShoot = true;
		_streak++;

		if (bonusManager.IsActivated)
		{
			bonusManager.AwardPrize();
			return;
		}

		gameManager.AddScore(ball.Score);

		if (ball.type == BallType.Time)
			gameManager.AddTime();
	}
}

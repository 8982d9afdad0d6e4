/*
 * InitRound advances the round unless WillRepeatRound was set, decides whether it is a bonus
 * round, resets the clock and fires OnInitRound. StartRound and PauseRound run and halt the clock,
 * and Update calls EndRound when the time runs out. Adding a handler that is already subscribed
 * leaves just one copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoundData
{
	public int minHoles;
	public int maxHoles;
	public int minAlienCount;
	public int maxAlienCount;
	public float duration;			// seconds the aliens stay up
}

// Counts Alien Whack's rounds, gives each its data (the last entry serves every later round) and times it
public class RoundManager : MonoBehaviour
{
	public int bonusRoundInterval = 5;
	public List<RoundData> roundDataList;

	private int _round;
	private bool _isBonusRound;
	private bool _isRunning;
	private float _timeLeft;
	private Action _onInitRound;
	private Action _onEndRound;

	public event Action OnInitRound
	{
		add
		{
			_onInitRound -= value;
			_onInitRound += value;
		}
		remove
		{
			_onInitRound -= value;
		}
	}

	public event Action OnEndRound
	{
		add
		{
			_onEndRound -= value;
			_onEndRound += value;
		}
		remove
		{
			_onEndRound -= value;
		}
	}

	public int Round { get { return _round; } }
	public bool IsBonusRound { get { return _isBonusRound; } }
	public bool WillRepeatRound { get; set; }
	/// <summary>
	/// Clamped: round 0 and round 1 both read entry 0, and with 3 entries round 7 reads entry 2.
	/// </summary>
	public RoundData RoundData { get { return roundDataList[Mathf.Clamp(_round - 1, 0, roundDataList.Count - 1)]; } }

	public void InitRound()
	{
		if (!WillRepeatRound)
		{
			_round++;
		}
		WillRepeatRound = false;
		// With an interval of 5, rounds 5, 10 and 15 are bonus rounds. A repeated round keeps its
		// number, and so its bonus state.
		_isBonusRound = _round % bonusRoundInterval == 0;
		_isRunning = false;
		// Even a repeated round gets its full duration again.
		_timeLeft = RoundData.duration;
		if (_onInitRound != null)
		{
			_onInitRound();
		}
	}

	// Starts the round's clock, or resumes it where a pause left it
	public void StartRound()
	{
		_isRunning = true;
	}

	public void PauseRound()
	{
		_isRunning = false;
	}

	public void StopRound()
	{
		_isRunning = false;
	}

	public void EndRound()
	{
		_isRunning = false;
		if (_onEndRound != null)
		{
			_onEndRound();
		}
	}

	public void ResetRounds()
	{
		_round = 0;
		_isBonusRound = false;
		_isRunning = false;
		WillRepeatRound = false;
	}

	void Update()
	{
		if (!_isRunning)
			return;
		_timeLeft -= Time.deltaTime;
		if (_timeLeft <= 0f)
		{
			// EndRound clears _isRunning, so the clock fires it only once per run.
			EndRound();
		}
	}
}

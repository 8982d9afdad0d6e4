/*
 * Moves the hoop sideways through a pattern of left, center and right stops for each round. On
 * every machine start, OnStartRound reads the current level, picks a pattern key (always "Static"
 * in a bonus round), and turns that pattern's positions into x targets. Update then steps the hoop
 * toward the current target at the level's hoopSpeed. When the hoop reaches the target,
 * DelayCounter waits and advances to the next stop. Pause and stop recentre the hoop and halt
 * movement until the next start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HoopManager:MonoBehaviour
{
	public HoopMachine machine;
	public HoopGameManager gameManager;
	public BonusManager bonusManager;
	public MovementList moveList;
	public Transform hoop;
	string _moveType;
	bool _start, _goMove;
	LevelData _currentLevel;
	List<HoopMovement> patterns;
	HoopMovement _currentPattern;
	List<float> xValues = new List<float>();
	List<string> _availablePatterns;
	/// <summary>
	/// Local x offsets for the three positions; left is positive and right negative.
	/// </summary>
	const float _left = 3.2f;
	const float _center = 0;
	const float _right = -3.2f;
	int iter = 0;
	public Animator ringAnim;

	public string HoopType
	{
		get{return _moveType;}
	}

	void ResetHoop()
	{
		_start = false;
		_goMove = true;
		hoop.localPosition = new Vector3(_center, hoop.localPosition.y, hoop.localPosition.z);
	}

	void Start()
	{
		_start = false;
		_goMove = true;
		patterns = moveList.GetPatterns();

		_availablePatterns = new List<string>();
		machine.OnStartGame += OnStartRound;
		machine.OnPauseGame += ResetHoop;
		machine.OnStopGame += ResetHoop;
	}

	void Update()
	{
		if (machine.IsStarted == false)
			return;

		if(_start == false)
			return;

		if(_currentLevel.hoopType == "Static")
			return;
		
		// The pattern loops after its last stop; randomized levels instead pick a new pattern each
		// time around.
		if(iter == xValues.Count)
		{
			iter = 0;

			if(_currentLevel.hoopType == "Randomized")
				OnStartRound();
		}

		hoop.localPosition = Vector3.MoveTowards(hoop.localPosition, new Vector3(xValues[iter], hoop.localPosition.y, hoop.localPosition.z), _currentLevel.hoopSpeed * Time.deltaTime);

		// MoveTowards lands exactly on the target once within one step, so the exact comparison
		// matches. _goMove is cleared at once inside DelayCounter, so only one wait runs per stop.
		if(hoop.localPosition.x == xValues[iter] && _goMove)
		{
			StartCoroutine(DelayCounter());
		}
	}

	/// <summary>
	/// A pattern key starting with a digit means a pause of that many seconds at each stop, for
	/// example a key starting with "2" waits 2 seconds; other keys move on at once.
	/// </summary>
	bool IsDelayRound()
	{
		return char.IsNumber(_moveType.ToCharArray()[0]);
	}

	IEnumerator DelayCounter()
	{
		_goMove = false;
		yield return new WaitForSeconds(IsDelayRound() ? float.Parse(_moveType.ToCharArray()[0].ToString()) : 0);
		_goMove = true;
		iter++;
	}

	HoopMovement GetCurrentPattern(string type)
	{
		foreach(HoopMovement hm in patterns)
		{
			if(hm.key == type)
			{
				return hm;
			}
		}

		return null;
	}

	void SetXValues(HoopMovement pattern)
	{
		xValues.Clear();

		foreach (Position p in pattern.GetPattern()) 
		{
			switch(p)
			{
				case Position.Left:
					xValues.Add(_left);
					break;
				
				case Position.Center:
					xValues.Add(_center);
					break;
				
				case Position.Right:
					xValues.Add(_right);
					break;
			}
		}
	}

	void OnStartRound()
	{
		_currentLevel = gameManager.GetCurrentLevelData;

		if(bonusManager.IsActivated)
			_moveType = "Static";
		
		else
			_moveType = CheckType(_currentLevel.hoopType);
		
		_currentPattern = GetCurrentPattern(_moveType);

		// An unknown key leaves _start false, so the hoop does not move.
		if(_currentPattern == null)
			return;

		SetXValues(_currentPattern);

		iter = 0;
		_start = true;
	}

	/// <summary>
	/// Fixed types are remembered as they are played. "Randomized" picks among the patterns
	/// remembered in this run, or from every pattern if none has been played since ResetMoveList.
	/// </summary>
	string CheckType(string type)
	{
		if(type == "Randomized")
		{
			if(_availablePatterns.Count == 0)
				return patterns[Random.Range(0, patterns.Count)].key;
			return _availablePatterns[Random.Range(0, _availablePatterns.Count)];
		}
		else
		{
			if(!_availablePatterns.Contains(type))
				_availablePatterns.Add(type);
			return type;
		}
	}

	public void ResetMoveList()
	{
		_availablePatterns.Clear();
	}

	public void AnimateRing(bool activate)
	{
		ringAnim.SetBool("bighoop", activate);
	}
}

/*
 * Holds the game state and lets other components subscribe to start, pause, game-over, stop,
 * hoop-animation and delay events. StartGame, PauseGame, GameOver and StopGame each raise their
 * event and then record the new state, which IsStarted, IsPaused and MachineState report.
 * AlterGravity switches global physics gravity between a configured value and standard Earth
 * gravity.
 */
using UnityEngine;

public class HoopMachine : MonoBehaviour 
{
	private static float _originalGravity = -9.81f;
	public float gravityCoeff;
	public Transform sfxParent;

	System.Action _onStartGame, _onPauseGame, _onStopGame, _onGameOver, _onChangeHoopAnim, _onDelayMovement;

	HoopState _machineState = HoopState.Stopped;

	public event System.Action OnStartGame
	{
		add
		{
			// Removing before adding keeps one copy of each handler, so subscribing the same
			// method twice still runs it once per raise.
			_onStartGame -= value;
			_onStartGame += value;
		}
		remove
		{
			_onStartGame -= value;
		}
	}

	public event System.Action OnPauseGame
	{
		add
		{
			_onPauseGame -= value;
			_onPauseGame += value;
		}
		remove
		{
			_onPauseGame -= value;
		}
	}

    public event System.Action OnGameOver
    {
        add
        {
            _onGameOver -= value;
            _onGameOver += value;
        }
        remove
        {
            _onGameOver -= value;
        }
    }

	public event System.Action OnStopGame
	{
		add
		{
			_onStopGame -= value;
			_onStopGame += value;
		}
		remove
		{
			_onStopGame -= value;
		}
	}

	public event System.Action OnChangeHoopAnim
	{
		add
		{
			_onChangeHoopAnim -= value;
			_onChangeHoopAnim += value;
		}
		remove
		{
			_onChangeHoopAnim -= value;
		}
	}

	public event System.Action OnDelayMovement
	{
		add
		{
			_onDelayMovement -= value;
			_onDelayMovement += value;
		}
		remove
		{
			_onDelayMovement -= value;
		}
	}

	void Start()
	{
		_machineState = HoopState.Stopped;
	}

	public void StartGame()
	{
		// The state changes only when a handler is subscribed; with none, _machineState stays as
		// it was. The pause, game-over and stop methods behave the same way.
		if (_onStartGame != null) 
		{
			_onStartGame();
			// Handlers run before this assignment, so during them IsStarted still reports the
			// previous state.
			_machineState = HoopState.Started;
		}
	}

	public void PauseGame()
	{
		if (_onPauseGame != null) 
		{
			_onPauseGame();
			_machineState = HoopState.Paused;
		}
	}

    public void GameOver ()
    {
        if (_onGameOver != null)
        {
            _onGameOver();
            _machineState = HoopState.Stopped;
        }
    }

	public void StopGame()
	{
        if (_onStopGame != null) 
		{
			_onStopGame();
			_machineState = HoopState.Stopped;
		}
	}
    
    public void ChangeHoopAnimation()
    {
		if (_onChangeHoopAnim !=null)
		{
			_onChangeHoopAnim();
		}
	}

    public void DelayHoop()
    {
		if (_onDelayMovement !=null)
		{
			_onDelayMovement();
		}
	}

	/// <summary>
	/// Physics.gravity is global, so the change affects every rigidbody using gravity until
	/// AlterGravity(false) restores -9.81 on Y.
	/// </summary>
	public void AlterGravity(bool alter)
	{
		if (alter)
			Physics.gravity = new Vector3(0,gravityCoeff,0) ;
		
        else
			Physics.gravity = new Vector3(0,_originalGravity,0);
	}

	public bool IsStarted
	{
		get { return _machineState == HoopState.Started; }
	}

	public bool IsPaused
	{
		get { return _machineState == HoopState.Paused; }
	}

	public HoopState MachineState
	{
		get { return _machineState; }
	}
}

/*
 * Runs the hoop shooting game as a series of timed rounds on top of the HoopMachine's start,
 * pause, stop and game-over events. StartGame charges the entry cost, resets the run and starts a
 * countdown that calls machine.StartGame. Update then counts the round timer down. When it runs
 * out, RoundEnd saves best-score and best-level stats, and the round either goes to a bonus round,
 * levels up and continues, or ends the game. Game over hands off to the continue handler, whose
 * callbacks either pay and resume or stop the machine. The flags _isRunning, _wasRunning,
 * _didContinue and _didLevelup decide when modals, shop unloads and app resumes restart play, and
 * whether the timer is refilled.
 */
using Lanretor.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

public class HoopGameManager : PAGameScene, IContinue
{
	public HoopMachine machine;
	public HoopLevelData hoopLevelData;
    public ContinueHandler continueHandler;
	public HoopManager hoopManager;
	public BallManager ballManager;
	public BonusManager bonusManager;
    public PowerUpManager powerUpManager;
    public BallDetector detector;

    public int level = 1;
    public int startingCost = 5;

    [Header("UI")]
	public Text scoreText, timerText, announcer;
	public GameObject countDownHolder;
	public Text levelText, targetNextText, roundScoreText;

	[SerializeField]
	private AudioSource oneOffSFXSource;
    public GameObject startBtn;
    public PowerupMenu powerupBtn;
    public HoopPowerUp[] powerups;
    public GameObject[] countdownImages = new GameObject[3];

	/// <summary>
	/// Total for the whole run, cleared only by ResetLevel; roundScore is zeroed for each round by
	/// InitializeValue.
	/// </summary>
	int accumulatedScore;
	public int roundScore;
	public float timer;

	public Text roundScoreLabel;

    LevelData levelData;
    /// <summary>
    /// Factor applied by AddScore to every point added; ScoreMultiplier sets it.
    /// </summary>
    private int _multiplier = 1;
    /// <summary>
    /// Set by LevelUp and cleared in OnStartGame outside bonus rounds, so only the first
    /// ContinueGame after a level-up reloads the timer.
    /// </summary>
    bool _didLevelup = false;
    bool _isRunning;
    /// <summary>
    /// Snapshot of _isRunning taken when a warning modal pauses play, so NextAction resumes only a
    /// round that was in progress.
    /// </summary>
    bool _wasRunning;

    public StartPanel startPanel;
    public CoinPanel coinPanel;
    /// <summary>
    /// Set when a paid continue succeeds so that ContinueGame gives a fresh round time and zero
    /// round score.
    /// </summary>
    bool _didContinue;

    public Text highScoreText;
    int coinsSpent = 0, coinsEarned = 0, prizesCollected = 0;

    protected override void CollectData ()
    {
        
    }

    /// <summary>
    /// Runs each time the machine starts play. Outside a bonus round it refreshes the score labels
    /// and opens the powerup menu. Double-point and big-hoop powerups still active from before are
    /// switched off here either way.
    /// </summary>
    void OnStartGame ()
	{
		if (!bonusManager.IsActivated)
		{
			if (scoreText != null)
			{
                scoreText.text = accumulatedScore.ToString();
			}

			if (levelText != null && roundScoreLabel != null) 
			{
				levelText.text = roundScoreLabel.text + " " + level.ToString("00");
			}

			if (roundScoreText != null) 
			{
				roundScoreText.text = roundScore.ToString ();
			}

			if (targetNextText != null && levelData != null)
			{
				targetNextText.text = levelData.scoreToAdvance.ToString ();
			}

            // Cleared after a round has begun, so later resumes from a pause keep the remaining
            // timer instead of refilling it.
            _didLevelup = false;

            ActivatePowerupMenu();
		}
		else
		{
			bonusManager.CheckBonus();
		}

        if (powerUpManager.IsPowerupActivated(PowerupType.HH_DoublePoint))
        {
            DeactivateDoubleScore();
        }

        if (powerUpManager.IsPowerupActivated(PowerupType.HH_BigHoop))
        {
            DeactivateBigHoop();
        }
	}

    /// <summary>
    /// While a round is running, subscribes ContinueGame to the shop's unload event so closing the
    /// shop resumes play; ContinueGame removes it again.
    /// </summary>
    void OnPauseGame ()
	{
        if (_isRunning)
        {
            Grid.gameManager.OnUnloadShop += ContinueGame;
        }
	}

	/// <summary>
	/// Records the leaderboard score before offering a continue; the continue handler then calls
	/// OnContinueSuccess, OnContinueFailed or OnContinueFailedNoCoins.
	/// </summary>
	void OnGameOver()
	{
        _isRunning = false;
        Grid.leaderboardReporter.RecordScore(LeaderboardReporter.HH_Leaderboard);
        continueHandler.Show();
	}

	void OnStopGame ()
	{
		_isRunning = false;
		machine.AlterGravity(false);
	
        UpdateInfo();
        startBtn.SetActive(true);
        DeactivatePowerupMenu();
    }

    protected override void OnDisable ()
    {
        base.OnDisable();
        Grid.gameManager.OnUnloadShop -= ContinueGame;
    }

    /// <summary>
    /// Going to the background pauses the machine unless the shop already owns the pause. On
    /// return, play resumes only for a running round with no shop open, since the shop's unload
    /// handler resumes it otherwise.
    /// </summary>
    void OnApplicationPause (bool pause)
    {
        if (pause)
        {
            if (!Grid.gameManager.IsShopLoaded)
            {
                machine.PauseGame();
            }
        }
        else
        {
            if (Grid.gameManager.IsShopLoaded || !_isRunning)
            {
                return;
            }

            ContinueGame();
        }
    }

    protected override void PauseGame ()
    {
        base.PauseGame();
        machine.PauseGame();
    }

    /// <summary>
    /// Clears the round UI and records lifetime bests. Each stat keeps the larger value, for
    /// example a stored max score of 120 and a run score of 90 leaves 120.
    /// </summary>
    void RoundEnd()
    {
        timerText.text = "00";
        levelText.text = string.Empty;

        targetNextText.text = "00";
        roundScoreText.text = "00";

        DeactivatePowerupMenu();
        detector.BreakStreak();

        Grid.soundManager.PlaySFX("hh_whistle");

        int maxScore = SingletonBehaviour<AccountManager>.Instance.SaveData.GetStat("HH_Max_Score");
        maxScore = Mathf.Max(maxScore, accumulatedScore);
        SingletonBehaviour<AccountManager>.Instance.SaveData.SetStat("HH_Max_Score", maxScore);
        Grid.achievementReporter.CheckStat("HH_Max_Score");

        int maxLevel = SingletonBehaviour<AccountManager>.Instance.SaveData.GetStat("HH_Max_Level");
        maxLevel = Mathf.Max(maxLevel, level);
        SingletonBehaviour<AccountManager>.Instance.SaveData.SetStat("HH_Max_Level", maxLevel);
        Grid.achievementReporter.CheckStat("HH_Max_Level");
    }

	void Start()
	{
		ResetLevel();
		UpdateInfo();

        continueHandler.Delegate = this;

        machine.OnStartGame += OnStartGame;
        machine.OnPauseGame += OnPauseGame;
        machine.OnStopGame += OnStopGame;
        machine.OnGameOver += OnGameOver;

        powerUpManager.OnNoPowerup += ShowNoPowerupsWarning;
    }

	/// <summary>
	/// Nothing ticks before the machine starts or while a bonus round runs, so the timer stays
	/// frozen during a bonus.
	/// </summary>
	void Update ()
	{
		if (machine.IsStarted == false)
			return;

		if (bonusManager.IsActivated)
			return;

		if (timer > 0)
		{
			timer-=Time.deltaTime;
			// N0 rounds to whole seconds, so 2.6 seconds left shows as 3.
			timerText.text = timer.ToString("N0");
            scoreText.text = accumulatedScore.ToString();
            roundScoreText.text = roundScore.ToString();
		}
		else
		{
			RoundEnd();

			// The round passes on an equal score too, for example 30 points against scoreToAdvance
			// 30.
			if (roundScore >= levelData.scoreToAdvance)
			{
				// The bonus round runs before the level-up and returns early. Because Update skips
				// while the bonus is active and the timer stays at or below zero, the level-up
				// happens on a later expiry once bonusManager.HasFinished is true.
				if (levelData.hasBonusRound && !bonusManager.HasFinished)
				{
                    DeactivatePowerupMenu();
                    bonusManager.ActivateBonusRound();
					Grid.soundManager.PlaySFX("hh_crowd_cheer", Grid.soundManager.AudioClip("hh_crowd_cheer").length);
					ContinueGame();
					return;
				}
	
				LevelUp();
                DeactivatePowerupMenu();
                ContinueGame();
			}
			else
			{
				// A failed round ends the game and reports the level, round score and required
				// score to Unity Analytics.
				machine.GameOver();

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "level", level },
                    { "level_score", roundScore },
                    { "required_score", levelData.scoreToAdvance }
                };

                Analytics.CustomEvent("event_hoop_hero_game_over", parameters);
			}
		}
	}

    /// <summary>
    /// Checks the cost before changing anything. For example, a cost of 5 with 4 coins only shows
    /// the warning and leaves the run untouched.
    /// </summary>
    public void StartGame ()
    {
        if (startingCost > Grid.coinManager.Coins)
        {
            ShowInsufficientCoinsWarning();
            return;
        }

        startBtn.SetActive(false);
        machine.AlterGravity(true);
        ResetLevel();
        // Clears the hoop patterns recorded in the last run, so randomized levels draw only from
        // patterns seen in this run.
        hoopManager.ResetMoveList();
		InitializeValue();

        _isRunning = true;

        Grid.soundManager.PlaySFX("hh_crowd_cheer");
		Grid.soundManager.PlaySFX("aw_dropcoins");

        coinPanel.SpendCoin(startingCost);
        Grid.coinManager.UseCoin(startingCost);
        coinsSpent += startingCost;
        SingletonBehaviour<AccountManager>.Instance.SaveData.SetStat("HH_Play", 1);
        Grid.achievementReporter.CheckStat("HH_Play");
        StartCoroutine(Countdown(3, machine.StartGame));
    }

    /// <summary>
    /// Shared resume path for level-ups, bonus rounds, paid continues, app resume and closing a
    /// modal or the shop. It pauses the machine first, so the countdown always starts from a paused
    /// state.
    /// </summary>
    void ContinueGame ()
    {
        if (!machine.IsPaused)
        {
            machine.PauseGame();
        }

        // Removes the shop-unload subscription so one shop close cannot resume twice.
        Grid.gameManager.OnUnloadShop -= ContinueGame;

        // A plain resume keeps the remaining time and round score. A level-up or paid continue
        // reloads the level data and starts the round over.
        if (DidLevelUp() || _didContinue)
        {
            InitializeValue();

            powerUpManager.ResetPowerups();

            _didContinue = false;
        }

        _isRunning = true;
        StartCoroutine(Countdown(3, machine.StartGame));
    }

    /// <summary>
    /// Shows one countdown image per second-ish step and then invokes the action. With time 3 it
    /// shows countdownImages[2], [1] and [0], 0.9 seconds apart, so the array needs at least time
    /// entries.
    /// </summary>
    IEnumerator Countdown(int time, System.Action action = null)
    {
        if (announcer.gameObject.activeSelf)
            announcer.gameObject.SetActive (false);

        if (countDownHolder.activeSelf)
		{
            countDownHolder.SetActive(false);
            foreach (GameObject countdownImage in countdownImages)
            {
                countdownImage.SetActive(false);
            }
		}

		// A bonus round respawns the balls left before they were destroyed; normal rounds always
		// get five.
		if (bonusManager.IsActivated)
        {
            ballManager.InstantiateBalls (ballManager.CountBeforeDestroyed);
        }
        else
        {
            ballManager.InstantiateBalls (5);
        }

		countDownHolder.SetActive (true);

        Grid.soundManager.PlaySFX("aw_countdown");

        while (time > 0)
        {
            // Opening the shop mid-count stops the countdown, and the action below is then
            // skipped.
            if (Grid.gameManager.IsShopLoaded)
            {
                break;
            }

            foreach (GameObject countdownImage in countdownImages)
            {
                countdownImage.SetActive(false);
            }
            
            time--;
            countdownImages [time].SetActive (true);

            yield return new WaitForSeconds(0.9f);
        }

        countDownHolder.SetActive (false);
        foreach (GameObject countdownImage in countdownImages)
        {
            countdownImage.SetActive(false);
        }

        if (bonusManager.IsActivated)
            bonusManager.IsStarted = true;

        if (action != null && !Grid.gameManager.IsShopLoaded)
            action.Invoke ();
    }

	/// <summary>
	/// Loads the data for the current level, fills the timer with its round time and zeroes the
	/// round score; the run total is left alone.
	/// </summary>
	void InitializeValue()
	{
		levelData = GetCurrentLevelData;
		timer = levelData.roundTime;

        roundScore = 0;
	}

	public void ResetLevel()
	{
        scoreText.text = string.Empty;
        timerText.text = "00";
        levelText.text = string.Empty;

        targetNextText.text = "00";
        roundScoreText.text = "00";

        level = 1;
        accumulatedScore = 0;
	}

	/// <summary>
	/// Both totals get the multiplied amount, so 3 points under a multiplier of 2 adds 6 to each.
	/// </summary>
	public void AddScore (int amount)
	{
		roundScore += _multiplier * amount;
        accumulatedScore += _multiplier * amount;

		Grid.soundManager.PlaySFX("hh_score2");
	}

	public void AddTime ()
	{
        timer += powerUpManager.timeValue;

		Grid.soundManager.PlaySingle(oneOffSFXSource, "hh_score1");
	}

	public bool DidLevelUp()
	{
		return _didLevelup;
	}

	/// <summary>
	/// Wraps past the last configured level. With 5 entries, level 5 becomes 6, which is greater
	/// than 5, so it goes back to 1. Clearing HasFinished lets the next level offer its bonus
	/// round.
	/// </summary>
	public void LevelUp()
	{
        level++;

        if (level > hoopLevelData.levelData.Count)
            level = 1;
		
        _didLevelup = true;
		bonusManager.HasFinished = false;
	}

	public int RoundScore
	{
		get { return roundScore; }
	}

	public int GameScore
	{
		get { return accumulatedScore; }
	}

	public int Level
	{
		get { return level; }
	}

	/// <summary>
	/// Levels count from 1 but the list from 0, so level 1 reads entry 0.
	/// </summary>
	public LevelData GetCurrentLevelData
	{
		get { return hoopLevelData.GetLevelData(level-1); }
	}

    void UpdateInfo()
    {
        if (startPanel != null)
        {
            startPanel.UpdateInfo();
        }
    }

	public void TimeBall()
	{
		ballManager.SpawnTimeBall(3);
	}

	public void ScoreMultiplier(int multiply)
    {
        _multiplier = multiply;
    }

    public void BigHoop(bool activate)
    {
		hoopManager.AnimateRing (activate);
    }

    void DeactivateDoubleScore()
    {
        foreach (HoopPowerUp powerUp in powerups)
        {
            if (powerUp.powerupType == PowerupType.HH_DoublePoint)
            {
                powerUpManager.Deactivate(powerUp);
            }
        }
    }

    void DeactivateBigHoop()
    {
        foreach (HoopPowerUp powerUp in powerups)
        {
            if (powerUp.powerupType == PowerupType.HH_BigHoop)
            {
                powerUpManager.Deactivate(powerUp);
            }
        }
    }

    void ActivatePowerupMenu()
    {
        powerupBtn.EnableButton(true);
    }

    void DeactivatePowerupMenu()
    {
        powerUpManager.ResetPowerups();

        if (powerupBtn.IsOpen())
        {
            powerupBtn.ClosePowerup();
        }

        powerupBtn.EnableButton(false);
    }

    /// <summary>
    /// Charges the continue cost and resumes. The _didContinue flag makes ContinueGame restart the
    /// same level with a full timer.
    /// </summary>
    public void OnContinueSuccess (int continueCost)
    {
        Grid.coinManager.UseCoin(continueCost);
        coinsSpent += continueCost;
        _didContinue = true;

        ContinueGame();
    }

    public void OnContinueFailed ()
    {
        machine.StopGame();
    }

    public void OnContinueFailedNoCoins ()
    {
        ShowInsufficientCoinsWarning();
    }

    /// <summary>
    /// Runs once per modal close because it unsubscribes itself. If the shop is open at that point,
    /// resuming is deferred to the shop's unload event.
    /// </summary>
    void NextAction (ModalGroup modalGroup)
    {
        modalGroup.OnCloseModalGroup -= NextAction;

        if (_wasRunning && !Grid.gameManager.IsShopLoaded)
        {
            ContinueGame();
        }
        else if (_wasRunning)
        {
            Grid.gameManager.OnUnloadShop += ContinueGame;
        }
    }
    
    /// <summary>
    /// Pauses play and records whether a round was running before showing the no-powerup modal for
    /// the requested type; NextAction decides on resuming when it closes.
    /// </summary>
    public void ShowNoPowerupsWarning (HoopPowerUp hoopPowerUp)
    {
        _wasRunning = _isRunning;
        _isRunning = false;
        machine.PauseGame();

        NoPowerUpWarningModalGroup noPowerupPanel = (NoPowerUpWarningModalGroup)Grid.modalManager.modalGroupList.Find(modal => modal.groupType == ModalGroupType.NoPowerupsWarning);
        noPowerupPanel.OnCloseModalGroup += NextAction;
        noPowerupPanel.SetPowerupType(hoopPowerUp.powerupType);
        Grid.modalManager.ShowModal(ModalGroupType.NoPowerupsWarning);
    }

    /// <summary>
    /// Same pause-and-remember flow as the no-powerup warning, used both by StartGame and by a
    /// continue without enough coins.
    /// </summary>
    public void ShowInsufficientCoinsWarning ()
    {
        _wasRunning = _isRunning;
        _isRunning = false;
        machine.PauseGame();

        NoCoinsWarningModalGroup noCoinsPanel = (NoCoinsWarningModalGroup)Grid.modalManager.modalGroupList.Find(modal => modal.groupType == ModalGroupType.NoCoinsWarning);
        noCoinsPanel.OnCloseModalGroup += NextAction;
        Grid.modalManager.ShowModal(ModalGroupType.NoCoinsWarning);
    }

    public void EarnCoin (int amount)
    {
        coinsEarned += amount;
    }

    public void CollectPrize ()
    {
        prizesCollected += 1;
    }

    protected override int GetCoinsEarned ()
    {
        return coinsEarned;
    }

    protected override int GetCoinsSpent ()
    {
        return coinsSpent;
    }

    protected override int GetPrizesCollected ()
    {
        return prizesCollected;
    }
}

/*
 * Runs a whack-a-mole session inside a game scene: it charges coins to start or continue, switches
 * between the start panel and play, adds up the score from the machine's events, and counts coins
 * spent, coins earned and prizes for the base scene. Start hooks up the machine, powerup, round
 * and continue-handler events, then shows the start panel. At game over the continue handler
 * opens, and its success, failure or no-coins callback either reruns the machine at the continue
 * cost or returns to the start panel. Pausing takes back the points scored in the current round,
 * and unpausing is a free continue that is blocked while a modal or the shop is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


using Lanretor.Coin;
using Lanretor.Util;

public class WhackamoleManager : PAGameScene, IContinue
{
    public int _gameCost = 5;
    public Text scoreLabel;
	public GameObject gamePanel;
    public StartPanel startPanel;
    public StartTimer startTimer;
    
    public ContinueHandler continueHandler;
    
    public Whackamole machine;
    private int _score = 0;
    /// <summary>
    /// Points scored since the current round began; PauseGame subtracts them from _score, so a
    /// score of 40 with 15 scored this round becomes 25 on pause.
    /// </summary>
    private int scoreHolder = 0;
    
    public WhackamolePowerupHandler powerupHandler;
    
    public CoinPanel coinPanel;
    public Whackamole whackamole;
    
    private bool isModalShowing;

    private int coinsSpent;
    private int coinsEarned;
    private int prizesCollected;

	protected override void InitGameScene()
	{
		base.InitGameScene();
		// Sets gravity for the whole physics scene to Earth gravity pointing down the Y axis.
		Physics.gravity = new Vector3(0, -9.81f, 0f);
	}
    
	void Start()
	{

		continueHandler.Delegate = this;
		machine.OnAddScore += OnAddScore;
		machine.OnGameOver += OnGameOver;
		powerupHandler.OnNoPowerup += ShowNoPowerupsWarning;

        // Clearing the holder at each round start means a pause only takes back points from the
        // round in progress.
        whackamole.roundManager.OnInitRound += ResetScoreHolder;
        InitGame();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Closing the shop tries to resume play; the matching removal in OnDisable stops a
		// disabled manager from receiving the event.
		Grid.gameManager.OnUnloadShop += UnpauseGame;
    }

    protected override void OnDisable()
	{
		base.OnDisable();
		Grid.gameManager.OnUnloadShop -= UnpauseGame;
	}

    protected override void PauseGame()
    {
        base.PauseGame();

        // Undo points that was scored before user paused
        _score -= scoreHolder;
        scoreHolder = 0;

		machine.PauseMachine();
        startTimer.StopTimer();
    }
    
    // for mobile
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) {
			PauseGame();
		} else {
			UnpauseGame();
		}
    }

    /// <summary>
    /// Returns false and shows the no-coins modal when the cost exceeds the balance. A cost of zero
    /// passes with no sound or spending, which is how an unpause resumes for free.
    /// </summary>
    public bool InsertCoins(int gameCost)
    {
        // Check coins
        int currentCoins = Grid.coinManager.Coins;
        if (gameCost > currentCoins)
        {
            ShowInsufficientCoinsWarning();
            return false;
        }
        
        if (gameCost > 0)
        {
            // Drop Coins Sound
            Grid.soundManager.PlaySingleClip("aw_dropcoins");

            coinPanel.SpendCoin(gameCost);
            Grid.coinManager.UseCoin(gameCost);
            coinsSpent += gameCost;
        }
     
        return true;  
    }
    

    
    
    public void InitGame()
    {
        TogglePanels(GameMode.GameOver);
        machine.ResetMachine();
        ResetScore();
    }
    
    public void StartGame()
    {
        RunGame(_gameCost, GameMode.NewGame);
    }

    public void ContinueGame(int continueCost)
    {
        RunGame(continueCost, GameMode.Continue);
    }

    /// <summary>
    /// The panels and the machine only change after coins are taken; if the insert fails, nothing
    /// else happens here.
    /// </summary>
    public void RunGame(int gameCost, GameMode gameMode)
    {
        // Take part of cost (includes part of continue cost)
        bool successfulInsert = InsertCoins(gameCost);
        
        // Initialize game and start machine with respective game mode
        if (successfulInsert)
        {
            TogglePanels(gameMode);
            machine.StartMachine(gameMode);
                // Record AW_Play
            AccountManager.Instance.SaveData.SetStat("AW_Play", 1);

            
            // Check AW_Play
            Grid.achievementReporter.CheckStat("AW_Play");
        }
    }
    
    /// <summary>
    /// Resumes only when no powerup modal is open, no shop is loaded and the machine reports it is
    /// paused. It calls ContinueGame(0), so a resume takes the same path as a paid continue,
    /// including the panel switch and the play stat.
    /// </summary>
    private void UnpauseGame()
    {
		if (isModalShowing) {
			return;
		}

		if (Grid.gameManager.IsShopLoaded) {
			return;
		}

        if(machine.IsPaused)
		{
		    ContinueGame(0);
		}
    }
    
    private void TogglePanels(GameMode gameMode)
    {
        // Both panels are shown only in GameOver mode; NewGame and Continue hide them.
        bool enableGamePanel = gameMode == GameMode.GameOver;
        gamePanel.SetActive(enableGamePanel);
        startPanel.gameObject.SetActive(enableGamePanel);
		startPanel.UpdateInfo();
    }
    
    private void OnGameOver()
    {
        // Only the game panel comes back here, and the start panel stays hidden while the continue
        // handler waits for a choice.
        gamePanel.SetActive(true);
        
         // Record leaderboard score
        Grid.leaderboardReporter.RecordScore(LeaderboardReporter.AW_Leaderboard);
        
        continueHandler.Show();
    }

    public void OnContinueSuccess(int continueCost)
    {
        ContinueGame(continueCost);
    }

    /// <summary>
    /// A declined continue resets the machine and the score and shows the start panel again.
    /// </summary>
    public void OnContinueFailed()
    {
        InitGame();
    }

    public void OnContinueFailedNoCoins()
    {
        ShowInsufficientCoinsWarning();
    }
    

    private void ResetScore()
    {
        _score = 0;
        ResetScoreHolder();
        UpdateScore();
    }
    
    void OnAddScore(int score)
    {
        _score += score;
        scoreHolder += score;
        UpdateScore();
    }
    
    private void UpdateScore()
    {
        scoreLabel.text = _score.ToString();
    }

	public int GetScore() {
		return _score;
	}
    
    private void ResetScoreHolder()
    {
        scoreHolder = 0;
    }
    
    public void ShowNoPowerupsWarning(WhackamolePowerup whackamolePowerup)
    {
        // The flag is set before pausing so that UnpauseGame, including one triggered by the app
        // resuming, refuses to resume until the modal closes.
        isModalShowing = true;
        PauseGame();
        
		NoPowerUpWarningModalGroup modalGroup = (NoPowerUpWarningModalGroup)Grid.modalManager.modalGroupList.Find(modal => modal.groupType == ModalGroupType.NoPowerupsWarning);
        // OnCloseNoPowerupModal removes this handler, so each warning adds one subscription and
        // its close removes it.
        modalGroup.OnCloseModalGroup += OnCloseNoPowerupModal;
        modalGroup.SetPowerupType(whackamolePowerup.powerupType);
		Grid.modalManager.ShowModal(ModalGroupType.NoPowerupsWarning);
    }
    
    private void OnCloseNoPowerupModal(ModalGroup modalGroup)
    {
        isModalShowing = false;
        modalGroup.OnCloseModalGroup -= OnCloseNoPowerupModal;
        UnpauseGame();
    }
    

    public void ShowInsufficientCoinsWarning()
    {
		Grid.modalManager.ShowModal(ModalGroupType.NoCoinsWarning);
    }


    /// <summary>
    /// These counters feed the overrides below, and InitGame does not reset them, so they add up
    /// across games in the scene.
    /// </summary>
    public void EarnCoin(int amount)
    {
        coinsEarned += amount;
    }
    
    public void CollectPrize()
    {
        prizesCollected++;
    }

    protected override int GetCoinsEarned()
    {
        return coinsEarned;
    }

    protected override int GetCoinsSpent()
    {
        return coinsSpent;
    }

    protected override int GetPrizesCollected()
    {
        return prizesCollected;
    }
}

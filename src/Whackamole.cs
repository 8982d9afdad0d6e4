/// <summary>
/// Whackamole controls the way each round behaves
/// </summary>
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Lanretor.Util;
using Lanretor.Coin;
using Lanretor.Recycler;

/*
    Notes: Poppers have Moles, Moles can be enemies or items
*/

public class Whackamole : MonoBehaviour, ILife, IWhackamolePowerupHandler
{
    /// <summary>
    /// Drives each round: it chooses and fills holes, judges hits and escapes, takes lives, applies
    /// power-up effects and records achievement stats.
    /// </summary>
    public PopController popController;
    public MoleSpawner moleSpawner;
    public RoundManager roundManager;
    public PrizeHandler prizeHandler;
    public WhackamolePowerupHandler powerupHandler;
    public GameCamera gameCamera;
    public GameObject coinBannerPrefab;
    public RectTransform bannerParent;
    public Transform coinTransfer;
    
    public StartTimer startTimer;
    
    public Life life;
    
    public GameObject xMark;

    /// <summary>
    /// Remove-then-add keeps one registration per handler even if it is subscribed repeatedly.
    /// </summary>
    public event Action OnGameOver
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
    public event Action<int> OnAddScore
    {
        add
        {
            _onAddScore -= value;
            _onAddScore += value;
        }
        remove
        {
            _onAddScore -= value;
        }
    }

    public Text level;
    public Text readyToWhackText;
    public Text score;
    public Text bonusLabel;
    public Text startText;
    public Text highScoreText;

    private bool isPrizeCollected;
    /// <summary>
    /// True from StartMachine until StopMachine, which covers the countdown while _machineState is
    /// still Stopped.
    /// </summary>
    private bool machineStarted;
    private Action _onGameOver;
    private Action<int> _onAddScore;
    private MachineState _machineState = MachineState.Stopped;
    private WhackamoleManager whackamoleManager;

    public LuckyWhackerChance[] luckyWhackerProb;

    public bool IsStopped { get { return _machineState == MachineState.Stopped; } }
    public bool IsPaused { get { return _machineState == MachineState.Paused; } }
    public bool IsStarted { get { return _machineState == MachineState.Started; } }

    /// <summary>
    /// Set by any power-up use and cleared only by ResetMachine; it feeds the clean round-50
    /// achievement.
    /// </summary>
    private bool _hasUsedPowerup = false;

    void Start()
    {
		// Round end, power-up queries and life loss all call back into this object, so the
		// delegates are wired here before play begins.
		startTimer.OnFinishTimer += StartNextRound;
        roundManager.OnInitRound += OnInitRound;
		roundManager.OnEndRound += OnRoundEnd;
        powerupHandler.Delegate = this;
        life.Delegate = this;
		machineStarted = false;
        
        whackamoleManager = (WhackamoleManager)FindObjectOfType(typeof(WhackamoleManager));
    }
    
    private void OnInitRound(){
        isPrizeCollected = false;
        
        if ( roundManager.IsBonusRound ) {
            popController.SelectBonusPoppers();
            moleSpawner.SpawnBonus(popController.SelectedPoppers);
        } else {
            // Random.Range with ints excludes its upper bound, so +1 makes maxHoles reachable; for
            // example, min 2 and max 4 yields 2, 3 or 4 holes.
            int count = UnityEngine.Random.Range(roundManager.RoundData.minHoles, roundManager.RoundData.maxHoles + 1);
            popController.SelectRandomPoppers(count);
            
            int alienCount = UnityEngine.Random.Range(roundManager.RoundData.minAlienCount, roundManager.RoundData.maxAlienCount + 1);
            // Capping aliens at the hole count keeps the spawner from being asked for more aliens
            // than selected poppers.
            alienCount = Mathf.Min(alienCount, count);
            moleSpawner.SpawnMoles(popController.SelectedPoppers, alienCount);
        }
        
        // Rounds set up while paused or stopped spawn moles without popping them.
        if (IsStarted) {
            popController.Pop();
        }

    }
    
    public void OnRoundEnd()
    {
        // Power-up effects from the round are cleared first, then stats are saved using the
        // finished round number.
        popController.Return();
        EndLuckyWhacker();


        CheckCleanLv50();
        RecordScore();
    }

    void CheckCleanLv50() {
        // Requires round 50, no power-up used since the last ResetMachine, and no continues taken.
        if ( roundManager.Round == 50 && !_hasUsedPowerup && whackamoleManager.continueHandler.ContinueCount < 1 ) {   // Beat whackamole (round 50) without using any power-ups
            AccountManager.Instance.SaveData.SetStat("AW_Level_50_Clean", 1);
            Grid.achievementReporter.CheckStat("AW_Level_50_Clean");
        }
    }

    void RecordScore() {
        

        // Save AW_Max_Score
        int maxScore = AccountManager.Instance.SaveData.GetStat("AW_Max_Score");
        // Keeps the larger of the saved best and the current score, so a worse game never lowers
        // the stat.
        maxScore = Mathf.Max(maxScore, whackamoleManager.GetScore());
        AccountManager.Instance.SaveData.SetStat("AW_Max_Score", maxScore);
            
        // Check AW_Max_Score
        Grid.achievementReporter.CheckStat("AW_Max_Score");



        // Save Whackamole max round
        int maxLevel = AccountManager.Instance.SaveData.GetStat("AW_Max_Level");
        maxLevel = Mathf.Max(maxLevel, roundManager.Round);
        AccountManager.Instance.SaveData.SetStat("AW_Max_Level", maxLevel);
    
        // Check Whackamole max round
        Grid.achievementReporter.CheckStat("AW_Max_Level");
        
    }

    public void OnPopControllerReturn()
    {
        StartNextRound();
    }
    
    public void OnPopControllerPop()
    {
		// Bonus rounds never start the round timer here.
		if (roundManager.IsBonusRound == false)
		{
			roundManager.StartRound();
		}
    }
    
    public void OnHitPopper(Popper popper)
    {
        if (popper == null)
            return;
            
        // Hits on poppers without a mole are ignored.
        Mole mole = popper.GetComponentInChildren<Mole>();
        if (mole == null)
            return;
            
        mole.Hit();
        
        // CanHit is read after Hit; a mole that reports false counts as a wrong hit, marking an X
        // and costing a strike.
        if (mole.CanHit == false)
        {
            SpawnXMarkAtPosition(mole.transform.position);
            Strike();
        }
        else if (mole.Score > 0)
        {
            AddScore(mole.Score);
            // Save AW_Alien_Hits
            AccountManager.Instance.SaveData.IncrementStat("AW_Alien_Hits", 1);
            
            // Check AW_Alien_Hits
            Grid.achievementReporter.CheckStat("AW_Alien_Hits");
        }
        
		// Any hit during a bonus round goes through prize handling, whatever the mole is.
		if (roundManager.IsBonusRound)
		{
			CheckBonusRound(mole);
		}

        SpawnHitParticles(mole);
        
        CheckPowerups(mole);
    }

    public void OnReturnPopper(Popper popper)
    {
        if (IsStarted)
        {
            Mole mole = popper.GetComponentInChildren<Mole>();
            // A popper that goes back down while still holding an enemy mole costs a life, but
            // only while the game is running.
            if(mole.IsEnemy)
            {
                SpawnXMarkAtPosition(mole.transform.position);
                Strike();
            }
        }
    }

    private void Strike()
    {
        // Lives are only taken in the Started state, so returns during pause or stop cost nothing.
        if ( _machineState == MachineState.Started ) {
            gameCamera.ShakeCamera(0.2f, 0.015f);
            Grid.soundManager.PlaySingleClip("aw_lost_life");
            life.Use();
        }
    }
    
    private void SpawnXMarkAtPosition(Vector3 position)
    {
        // The mark sits at a fixed height of 2.35 and a quarter unit forward in z from the mole.
        GameObject xMark = Instantiate(this.xMark, new Vector3(position.x, 2.35f, position.z+0.25f), Quaternion.identity);
    }
    
    public void OnBeforeReturnPopper(Popper popper)
    {
        Mole mole = popper.GetComponentInChildren<Mole>();
        if ( mole ) {
            mole.Return();
        }
    }

    public void OnLifeEmpty()
    {
        GameOver();
    }

	void GameOver()
    {
        Grid.soundManager.PlaySingleClip("aw_game_over");
        // The machine stops before listeners run, so they already see IsStopped as true.
        StopMachine();
        if (_onGameOver != null)
        {
            _onGameOver();
        }
    }

    private void SpawnHitParticles(Mole mole)
    {
        if (roundManager.IsBonusRound)
            return;
            
        if (powerupHandler.IsPowerupActivated(PowerupType.AW_LuckyWhacker))
        {
            mole.SpawnParticles(Mole.ParticleType.Lucky);
        }
        else
        {
            mole.SpawnParticles(Mole.ParticleType.Whack);
        }
    }

    private void CheckBonusRound(Mole mole)
    {
        // Save Bonus Round
        AccountManager.Instance.SaveData.IncrementStat("Bonus_Round_Played", 1);
        
        // Check Bonus Round
        Grid.achievementReporter.CheckStat("Bonus_Round_Played");
        
        // Marking the prize as collected stops SetupNextRound from repeating this bonus round.
        isPrizeCollected = true;
        
        if (mole.IsLifeUp)
        {
            Grid.soundManager.PlaySingleClip("aw_bonus_heart");
            life.AddLife(1);
            // A life-up prize ends the round at once instead of going to the prize handler.
            OnRoundEnd();
        }
        else
        {
		    prizeHandler.SelectPrize();            
        }
    }

    private LuckyWhackerChance GetLuckyWhackerChance()
    {
        float totalChance = 0f;
        foreach( LuckyWhackerChance chance in luckyWhackerProb) {
            totalChance += chance.percentChance;
        }
        
        // This is a weighted pick. For example, weights 70, 25 and 5 total 100; a roll of 80
        // passes 70, drops to 10 and lands in the second entry.
        float value = UnityEngine.Random.value * totalChance;
        foreach( LuckyWhackerChance chance in luckyWhackerProb) {
            if (value <= chance.percentChance) {
                return chance;
            }
            value -= chance.percentChance;
        }
        // If float rounding leaves the roll above every weight, the first entry is returned.
        return luckyWhackerProb[0];
    }

    private void CheckLuckyWhacker(Mole mole)
    {

        // Only non-bonus hits on moles still reporting CanHit pay out, and the bonus is the drawn
        // entry's multiplier in coins.
        if ( powerupHandler.IsPowerupActivated(PowerupType.AW_LuckyWhacker) && roundManager.IsBonusRound == false  && mole.CanHit) {
            LuckyWhackerChance chance = GetLuckyWhackerChance();
            int bonus = chance.multiplier;
            
            Grid.coinManager.AddCoin(bonus, true);
            // The coins go both to the global wallet and to this session's earnings.
            whackamoleManager.EarnCoin(bonus);
            GameObject banner = Instantiate(coinBannerPrefab);
                
            banner.GetComponent<CoinBanner>().EarnBigAt(bannerParent, mole.transform.position, Quaternion.identity, Vector3.one, bonus);
            banner.transform.localRotation = Quaternion.identity;
        }
        
    }

    private void CheckPowerups(Mole mole)
    {
        CheckLuckyWhacker(mole);
        CheckAntiGravity();
    }
    
    private void CheckAntiGravity()
    {
        // The coroutine gives a one-second grace before deactivating, which then returns floaters
        // and resumes the round.
        if ( powerupHandler.IsPowerupActivated(PowerupType.AW_ZeroGravity) && CanStopAntiGravity() ) {
            StartCoroutine(EndAntiGravity());
        }
    }
    
    private bool CanStopAntiGravity()
    {
        bool poppersHit = true;
        bool moleReturned = true;

        List<Popper> poppers = popController.SelectedPoppers;
        if ( poppers != null ) {
            for( int i = 0; i < poppers.Count; i++) {
                // With no selected poppers, both flags stay true and gravity can end.
                poppersHit = poppersHit && poppers[i].isHit;    // All poppers are hit
                if (poppers[i].isHit == false) {
                    Mole mole = poppers[i].GetComponentInChildren<Mole>();
                    if (mole) {
                        moleReturned = moleReturned && mole.CanReturn;     // All moles that weren't hit are floating.
                    }
                }
            }
        }
        // Ends when every popper has been hit, or when every unhit popper's mole reports
        // CanReturn.
        return poppersHit || moleReturned;
    }
    
    private IEnumerator EndAntiGravity()
    {
        yield return new WaitForSeconds(1.0f);
        powerupHandler.DeactivatePowerup(PowerupType.AW_ZeroGravity);
    }

    private void EndLuckyWhacker()
    {
        powerupHandler.DeactivatePowerup(PowerupType.AW_LuckyWhacker);
    }

    public void StartMachine(GameMode gameMode)
    {
        machineStarted = true;
        
        SetupNextRound(gameMode);
    
        // When the countdown ends, SetMachineState moves to Started and begins the first round.
        startTimer.OnFinishTimer += SetMachineState;
        startTimer.BeginTimer();
    }
    
    void SetMachineState()
    {
        _machineState = MachineState.Started;
        StartNextRound();
    }

    void SetupNextRound(GameMode gameMode)
    {
        // Continuing a game repeats the current normal round, and an uncollected bonus round is
        // repeated.
        bool repeatRoundOnStart = gameMode == GameMode.Continue && !roundManager.IsBonusRound;
        bool repeatBonus = (roundManager.IsBonusRound && !isPrizeCollected);
        
        roundManager.WillRepeatRound = repeatRoundOnStart || repeatBonus;
        
        // Lives reset only from Stopped. After game over StopMachine has run, so a continue also
        // refills lives, while resuming from pause keeps them.
        if (_machineState == MachineState.Stopped)
        {
            life.ResetLife();
        }
    }

    public void PauseMachine()
    {
		// machineStarted lets a pause during the countdown still count as Paused, even though the
		// state is Stopped.
		if (_machineState != MachineState.Stopped || machineStarted) {
			_machineState = MachineState.Paused;
		}
        roundManager.PauseRound();
        ResetElements();
    }

    public void StopMachine()
    {
		machineStarted = false;
        _machineState = MachineState.Stopped;
        roundManager.StopRound();
        ResetElements();
    }

    /// <summary>
    /// Pause, stop and reset all share this teardown of prizes, poppers and power-up cooldowns.
    /// </summary>
    private void ResetElements()
    {
        prizeHandler.StopPrize();
        popController.ResetPoppers();
        powerupHandler.ResetPowerups();
    }
    
    public void ResetMachine()
    {
        roundManager.ResetRounds();
        ResetElements();
        _hasUsedPowerup = false;
    }
    
    void StartNextRound()
    {
        // Rounds only begin in the Started state, so timer or popper callbacks during pause do
        // nothing.
        if (IsStarted)
        {
            roundManager.InitRound();
        }
    }

    void AddScore(int score)
    {
        if (_onAddScore != null)
        {
            _onAddScore(score);
        }
    }
    
    // Powerups
    
    public void MightyMallet()
    {
        gameCamera.ShakeCamera(0.2f, 0.015f);
		List<Popper> poppers = popController.SelectedPoppers;
		if ( poppers != null ) {
			for( int i = 0; i < poppers.Count; i++) {
                // Only poppers and moles that both report CanHit are struck, which leaves empty or
                // already-hit holes alone.
                if (poppers[i].CanHit)
                {
					Mole mole = poppers[i].GetComponentInChildren<Mole>();
					if (mole && mole.CanHit)
					{
						poppers[i].Hit();
					}
                }
			}
		}
    }
    
    public void ToggleAntiGravity(bool enabled)
    {
        if (!IsStarted)
            return;
            
        // Starting DelayContinue by name lets StopCoroutine("DelayContinue") cancel a pending
        // resume if gravity is switched on again within the one-second delay.
        if (enabled)
        {
            StopCoroutine("DelayContinue");
            popController.Float();
            // The round timer stays paused while moles float and resumes after the delay once
            // gravity ends.
            roundManager.PauseRound();
        }
        else
        {
            popController.ReturnPoppersFromFloat();
            StartCoroutine("DelayContinue", 1.0f);
        }
    }
    
    private IEnumerator DelayContinue(float delay)
    {
        yield return new WaitForSeconds(delay);
        roundManager.StartRound();
    }
    
    public void OnReturnFloaters()
    {
        roundManager.StartRound();
    }
    
    private void FloatMoles()
    {
        popController.Float();
    }

    // IPowerupHandler
    
    public bool CanUsePowerup(WhackamolePowerup powerup)
    {
        // Every listed power-up needs the game running and at least one hittable alien; other
        // types are refused.
        if (!IsStarted)
        {
            return false;
        }
        switch (powerup.powerupType)
        {
            case PowerupType.AW_MightyMallet:
                return BoardHasHittableAliens();
            case PowerupType.AW_ZeroGravity:
                return BoardHasHittableAliens();
            case PowerupType.AW_LuckyWhacker:
                return BoardHasHittableAliens();
        }
        return false;
    }
    
    public void OnUsePowerup(WhackamolePowerup powerup)
    {
        _hasUsedPowerup = true;
    }

    private bool BoardHasHittableAliens()
    {
        // A board with nothing popped up has no targets.
        if (!popController.HasPoppedPoppers())
        {
            return false;
        }
        bool hasAlien = false;
		List<Popper> poppers = popController.SelectedPoppers;
		if ( poppers != null ) {
			for( int i = 0; i < poppers.Count; i++) {
                if (poppers[i].isHit)
                {
                    continue;
                }
				Mole mole = poppers[i].GetComponentInChildren<Mole>();
				if (mole)
				{
					// Any unhit popper whose mole reports CanReturn as false counts as a hittable
					// alien.
					hasAlien = hasAlien || !mole.CanReturn;
				}
			}
		}
        return hasAlien;
    }
    
    [Serializable]
    public class LuckyWhackerChance
    {
        public int multiplier;
        /// <summary>
        /// A relative weight; GetLuckyWhackerChance divides the roll by the sum of all entries.
        /// </summary>
        public float percentChance;
    }
}

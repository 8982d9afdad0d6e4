using System;

// Alien Whack's machine states, game modes, callbacks and prize entries
public enum MachineState
{
	Stopped,
	Paused,
	Started
}

public enum GameMode
{
	NewGame,
	Continue,
	GameOver
}

public interface ILife
{
	void OnLifeEmpty();
}

public interface IWhackamolePowerupHandler
{
	bool CanUsePowerup(WhackamolePowerup powerup);
	void OnUsePowerup(WhackamolePowerup powerup);
}

/// <summary>
/// Serializable, so Unity can show and save prize lists in the Inspector.
/// </summary>
[Serializable]
public class PrizeItem
{
	public string key;
	public int coins;		// coins awarded; 0 for a prize that is collected
}

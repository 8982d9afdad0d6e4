// The basketball machine's state
public enum HoopState
{
	Stopped,
	Started,
	Paused
}

// A hoop position in a movement pattern's code, one digit each
public enum Position
{
	Left,
	Center,
	Right
}

// A regular ball, or a time ball that adds time when scored
public enum BallType
{
	Regular,
	Time
}

// May refuse a Hoop Hero power-up
public interface IHoopPowerupHandler
{
	bool CanUsePowerup(HoopPowerUp powerup);
}

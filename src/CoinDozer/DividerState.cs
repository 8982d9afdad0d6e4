/*
 * A moving divider's four states, with GoingUp and GoingDown as the steps between Down and Up, and
 * three difficulty levels.
 */
namespace CoinDozer
{
	public enum DividerState
	{
		Down,
		GoingUp,
		Up,
		GoingDown
	}

	public enum DividerLevel
	{
		Easy,
		Medium,
		Hard
	}
}

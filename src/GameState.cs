/// <summary>
/// The race state the game sends, as a byte: 0, 1 or 2.
/// </summary>
public enum GameState
{
	PreEvent,
	InEvent,
	EventFinished
}

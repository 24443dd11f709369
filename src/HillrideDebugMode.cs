/// <summary>
/// Switches the game's debug keys, debug label and camera freeze on; off in the shipped game.
/// </summary>
public static class HillrideDebugMode
{
	public static bool isDebug = false;
}

public class MUI_data
{
	/// <summary>
	/// The UI scale, 1 unless the game sets it.
	/// </summary>
	public static float scale = 1;
}

public class CloudSave_Debug
{
	/// <summary>
	/// Logs every server reply.
	/// </summary>
	public static bool debugLog = false;
}

/// <summary>
/// CloudSave settings. The server address points at this machine.
/// </summary>
public class CloudSave_Config
{
	public static string URLtoServer = "http://127.0.0.1:8080/Server.php";
	public static string gameHashCode = "CloudSaveGameHash";
	public static bool useEncryption = true;
	public static string md5salt = "CloudSaveSalt";
}

using UnityEngine;

/// <summary>
/// The game's settings for CloudSave: its id, version and save name.
/// </summary>
public class CloudSave_GameInterface : MonoBehaviour
{
	public static CloudSave_GameInterface instance;

	public string gameID = "";
	public string gameVersion = "";
	public string saveName = "";

	void Awake()
	{
		instance = this;
	}


	public string GetGameID()
	{
		return gameID;
	}


	public string GetGameVersion()
	{
		return gameVersion;
	}


	public string GetSaveName()
	{
		return saveName;
	}


	/// <summary>
	/// There is no translation table, so the text comes back as it is.
	/// </summary>
	public string TranslateText(string text)
	{
		return text;
	}
}

using UnityEngine;

/// <summary>
/// The platform the game runs on, from Application.platform.
/// </summary>
public class Platform
{
	public static bool iOS
	{
		get
		{
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}

	public static bool macOsStandalone
	{
		get
		{
			return Application.platform == RuntimePlatform.OSXPlayer;
		}
	}

	public static bool webGL
	{
		get
		{
			return Application.platform == RuntimePlatform.WebGLPlayer;
		}
	}
}

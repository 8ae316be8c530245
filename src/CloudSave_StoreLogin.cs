/*
 * Puts key-value persistence behind one switch: each method forwards to ObscuredPrefs when
 * useObscured is true and to Unity's PlayerPrefs otherwise. The flag is a public static, so
 * changing it redirects every later call. Keep it unchanged between writing a key and reading it
 * back, since the two paths call different APIs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CloudSave_StoreLogin
{
	/// <summary>
	/// Read on every call, not cached.
	/// </summary>
	public static bool useObscured = true;

	public static bool HasKey(string key)
	{
		if(useObscured)
		{
			return ObscuredPrefs.HasKey(key);
		}
		return PlayerPrefs.HasKey(key);
	}

	public static string GetString(string key)
	{
		if(useObscured)
		{
			return ObscuredPrefs.GetString(key);
		}
		return PlayerPrefs.GetString(key);
	}

	public static void SetString(string key, string val)
	{
		if(useObscured)
		{
			ObscuredPrefs.SetString(key, val);
		} 
		else
		{
			PlayerPrefs.SetString(key, val);
		}
	}

	public static int GetInt(string key)
	{
		if(useObscured)
		{
			return ObscuredPrefs.GetInt(key);
		}
		return PlayerPrefs.GetInt(key);
	}

	public static void SetInt(string key, int val)
	{
		if(useObscured)
		{
			ObscuredPrefs.SetInt(key, val);
		} 
		else
		{
			PlayerPrefs.SetInt(key, val);
		}
	}

	public static void DeleteKey(string key)
	{
		if(useObscured)
		{
			ObscuredPrefs.DeleteKey(key);
		} 
		else
		{
			PlayerPrefs.DeleteKey(key);
		}
	}

	public static void Save()
	{
		if(useObscured)
		{
			ObscuredPrefs.Save();
		} 
		else
		{
			PlayerPrefs.Save();
		}
	}
}

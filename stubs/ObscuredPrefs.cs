// Replacement for the anti-cheat toolkit's ObscuredPrefs, which no registry serves: values are kept
// in PlayerPrefs in obscured form, under an obscured key, and read back.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		const string cryptoKey = "m3q7Zr";

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(ObscureKey(key)); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(ObscureKey(key)); }
		public static void Save() { PlayerPrefs.Save(); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(ObscureKey(key), Obscure(key, value)); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static string GetString(string key)
		{
			string stored = PlayerPrefs.GetString(ObscureKey(key));
			return stored.Length == 0 ? "" : Reveal(key, stored);
		}

		public static int GetInt(string key)
		{
			int value;
			return int.TryParse(GetString(key), out value) ? value : 0;
		}

		static string ObscureKey(string key)
		{
			return Obscure("", key);
		}

		// XOR with the key mixed into the secret, then Base64, so neither the key nor the value is
		// stored in plain.
		static string Obscure(string key, string value)
		{
			return Convert.ToBase64String(Xor(key, Encoding.UTF8.GetBytes(value)));
		}

		static string Reveal(string key, string stored)
		{
			try
			{
				return Encoding.UTF8.GetString(Xor(key, Convert.FromBase64String(stored)));
			}
			catch (FormatException)
			{
				return "";
			}
		}

		static byte[] Xor(string key, byte[] data)
		{
			byte[] secret = Encoding.UTF8.GetBytes(cryptoKey + key);
			byte[] result = new byte[data.Length];
			for (int i = 0; i < data.Length; i++)
			{
				result[i] = (byte)(data[i] ^ secret[i % secret.Length] ^ (i * 31));
			}
			return result;
		}
	}
}

/*
 * Holds the process-wide client session in static fields: the logged-in account's credentials and
 * profile data, the session ID, the server's RSA public key, and the AES key and IV.
 * IsEncryptionEstablished and IsLoggedIn work out their status from whether these strings are
 * empty. clearUser resets the account data, and clearUserAndSession also drops the session ID and
 * keys. The remaining methods convert account IDs to and from a fixed-length letter code that
 * carries a four-bit checksum in its top bits.
 */
using UnityEngine;
public static class CloudSave_UserSession
{
	public static string logged_email = "";
	public static string logged_password = "";
	public static uint logged_account_id = 0;
	public static string logged_player_name = "";
	public static uint logged_clan_id = 0;
	public static string logged_clan_tag = "";
	public static bool newsletter_agree = false;
	public static string add_sku_items = "";
	public static string add_player_gifts = "";
	public static string active_tournament_info = "";
	public static string active_tournament_info_saved = "";
	public static string active_challangesOfTheDay_info = "";

	public static bool cloudSaveReceived = false;
	public static string cloudSave = "";

	public static int minimumDelayBetweenSavesInMinutes = 1;
	public static bool everyCloudEnterLoginsToServer = false;

	public static string session_id = "";			// this is supposed to be used as 
													//a param in each request sent to server for security

	public static string publicModulus = "";		//RSA stuff
	public static string publicExponent = "";

	public static string AES_Key = "";				// AES
	public static string AES_IV = "";


	public static bool IsEncryptionEstablished() {
		// With encryption turned off in the config, the session counts as established without any
		// keys.
		if( ! CloudSave_Config.useEncryption )
		{
			return true;
		}
		if(publicModulus.Equals("") || publicExponent.Equals("") || AES_Key.Equals("") || AES_IV.Equals(""))
		{
			return false;
		}
		return true;
	}

	public static bool IsLoggedIn() {
		// Login is inferred only from a non-empty stored email and password; logged_account_id is
		// not consulted.
		if(logged_email.Equals("") || logged_password.Equals(""))
		{
			return false;
		}
		return true;
	}

	public static void clearUser()
	{
		logged_email = "";
		logged_password = "";
		logged_account_id = 0;
		logged_player_name = "";
		add_sku_items = "";
		add_player_gifts = "";
		active_tournament_info = "";
		active_tournament_info_saved = "";
		active_challangesOfTheDay_info = "";

		cloudSaveReceived = false;
		cloudSave = "";
	}

	public static void clearUserAndSession()
	{
		// Account data is cleared first, then the session ID and both keys, so
		// IsEncryptionEstablished turns false and the next request opens a new session.
		clearUser();
		session_id = "";
		publicModulus = "";
		publicExponent = "";
		AES_Key = "";
		AES_IV = "";
	}


	public static string uidAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	public static int uidLength = 7;
	public static uint GetAccountIDChecksum(uint id)
	{
		// IDs must fit in 28 bits, because the top four bits of the UID hold the checksum; larger
		// IDs log an error and get checksum 0.
		if(id > 0x0FFFFFFF)
		{
			Debug.LogError("Account ID too big");
			return 0;
		}

		uint idTemp = id;
		uint checksumTemp = 0;
		// Sums the decimal digits, subtracting 15 whenever the running sum passes 15 so it never
		// exceeds 15; e.g. 123 gives 3+2+1 = 6, and (6 ^ 8) & 15 = 14.
		for(;idTemp>0;idTemp /= 10)
		{
			checksumTemp += idTemp % 10;
			if(checksumTemp > 15)
				checksumTemp -= 15;
		}

		return (checksumTemp ^ 8) & 15;
	}

	public static uint GetUIDFromAccountID(uint id)
	{
		uint checksum = GetAccountIDChecksum(id);
		// Packs the 28-bit ID into the low bits and the checksum into bits 28 to 31, then XORs the
		// result with a fixed constant.
		uint uid = (id & 0x0FFFFFFF) | (checksum << 28);
		uid = uid ^ 0x1A36C052;
		return uid;
	}

	public static string GetStringUIDFromAccountID(uint id)
	{
		uint uid = GetUIDFromAccountID(id);
		string s = "";
		// Writes the number in base 26 with 'A' as zero, most significant letter first, then pads
		// on the left with 'A'; since 26^7 is larger than 2^32, any uint fits in seven letters.
		while(uid > 0)
		{
			char c = uidAlphabet[(int)(uid % (uint)uidAlphabet.Length)];
			s = c + s;
			uid = uid / (uint)uidAlphabet.Length;
		}
		while(s.Length < uidLength)
		{
			s = uidAlphabet[0] + s;
		}
		if(s.Length != uidLength)
		{
			Debug.LogError("suid - invalid length");
		}
		return s;
	}

	public static bool GetAccountIDFromStringUID(string suid, out uint id)
	{
		id = 0;
		if(suid.Length != uidLength)
		{
			return false;
		}

		// Matching ignores case, and any character outside uidAlphabet rejects the whole code.
		suid = suid.ToUpper();
		uint uid = 0;
		for(int i=0;i<uidLength;i++)
		{
			char c = suid[i];
			int cnt = 0;
			for(;cnt < uidAlphabet.Length;cnt++)
			{
				if(uidAlphabet[cnt] == c)
					break;
			}
			if(cnt == uidAlphabet.Length)
			{
				return false;
			}
			// Rebuilds the number by base-26 accumulation, one letter at a time from the left,
			// reversing GetStringUIDFromAccountID.
			uid = (uid * (uint)uidAlphabet.Length) + (uint)cnt;
		}

		// Undoes the XOR before the ID and checksum bits are split apart.
		uid ^= 0x1A36C052;

		uint temp_id = (uid & 0x0FFFFFFF);
		uint temp_checksum = (uid >> 28) & 0xF;
		uint computed_checksum = GetAccountIDChecksum(temp_id);
		// A checksum that doesn't match the digits rejects the code; id stays 0 on every failure
		// path.
		if(temp_checksum != computed_checksum)
		{
			return false;
		}
		id = temp_id;
		return true;
	}

}

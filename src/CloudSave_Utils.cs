/*
 * Gathers the static helpers that the server requests rely on: encryption and hashing of form
 * values, parsing of the server's tag-delimited text replies, and URL and string utilities.
 * RSA_encrypt uses the public key held in CloudSave_UserSession, and the AES methods use that
 * session's key and IV, so they need an established session. When CloudSave_Config.useEncryption
 * is false, they return their input unchanged. Text is converted to bytes as UTF-8 throughout, and
 * the tag parsers return false with an empty result when a tag is missing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public static class CloudSave_Utils {

	// ________________________________________________________________________ RSA

	public static string RSA_encrypt(string toBeEncrypted)
	{
		// Plain text passes through unchanged when encryption is off.
		string encrypted = toBeEncrypted;

		if(CloudSave_Config.useEncryption)
		{
			// the server's public key comes as hex strings
			using (RSA rsa = RSA.Create())
			{
				RSAParameters publicKey = new RSAParameters();
				// Convert.FromHexString needs an even-length hex string and throws a
				// FormatException otherwise.
				publicKey.Modulus = Convert.FromHexString(CloudSave_UserSession.publicModulus);
				publicKey.Exponent = Convert.FromHexString(CloudSave_UserSession.publicExponent);
				rsa.ImportParameters(publicKey);
				// PKCS#1 v1.5 padding limits the plain text to the key length in bytes minus 11.
				encrypted = Convert.ToBase64String(rsa.Encrypt(convertStringToBytes(toBeEncrypted), RSAEncryptionPadding.Pkcs1));
			}
		}

		return encrypted;
	}

	// ________________________________________________________________________ AES

	public static void generateAESkeyAndIV()
	{
		// 32 characters make an AES-256 key, 16 the IV of one block
		CloudSave_UserSession.AES_Key = GenRandomString(32);
		// GenRandomString only uses ASCII letters and digits, each one UTF-8 byte, so the byte
		// lengths match the character counts when the AES methods convert them.
		CloudSave_UserSession.AES_IV = GenRandomString(16);
	}

	public static string AES_encrypt(string input)
	{
		return AES_encrypt(input, false);
	}

	public static string AES_encrypt(string input, bool MD5) {

		if(MD5)
		{
			// Hashing happens before the encryption check, so with encryption off the MD5 hex
			// string itself is returned.
			input = MD5_encrypt(input);
		}

		if(!CloudSave_Config.useEncryption)
		{
			return input;
		}

		string encryptedData = input;

		using (Aes aes = Aes.Create())
		{
			aes.Key = convertStringToBytes(CloudSave_UserSession.AES_Key);
			// EncryptCbc pads with PKCS7 by default, and the cipher bytes are returned as Base64.
			encryptedData = Convert.ToBase64String(aes.EncryptCbc(convertStringToBytes(input), convertStringToBytes(CloudSave_UserSession.AES_IV)));
		}

		return encryptedData;
	}

	public static string AES_decrypt(string input) {

		if(!CloudSave_Config.useEncryption)
		{
			return input;
		}

		if(input.Length == 0)
		{
			Debug.LogError("The string to decrypt in AES is empty");
			return "";
		}

		string decryptedData = input;

		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = convertStringToBytes(CloudSave_UserSession.AES_Key);
				decryptedData = convertBytesToString(aes.DecryptCbc(Convert.FromBase64String(input), convertStringToBytes(CloudSave_UserSession.AES_IV)));
			}
		}
		catch (Exception e)
		{
			// Invalid Base64, a wrong key or bad padding all end here and yield an empty string.
			Debug.LogError("The string can't be decrypted in AES: " + e.Message);
			return "";
		}

		return decryptedData;
	}

	// ________________________________________________________________________ MD5

	static string GetMd5Hash(MD5 md5Hash, string input)
	{
		// Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sBuilder = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++)
		{
			// The "x2" format gives two lowercase hex digits per byte, so a 16-byte MD5 becomes 32
			// characters.
			sBuilder.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sBuilder.ToString();
	}

	public static string MD5_encrypt(string input)
	{
		string md5Output = "";

		// Create a new instance of the MD5 object.
		using (MD5 md5Hash = MD5.Create())
		{
			// Convert the input string to a byte array and compute the hash.
			md5Output = GetMd5Hash(md5Hash, input);
		}
		return md5Output;
	}

	public static string MD5_encryptWithSalt(string input)
	{
		// The config salt is appended after the input; ParseSaveFromServer compares the server's
		// hash against exactly this concatenation.
		return MD5_encrypt(input + CloudSave_Config.md5salt);
	}

	// ________________________________________________________________________ other

	public static string convertBytesToString(byte[] bytes)
	{
		return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
	}

	public static byte[] convertStringToBytes(string s)
	{
		return Encoding.UTF8.GetBytes(s);
	}

	// http://www.codecodex.com/wiki/Validate_an_e-mail_address
	public static bool TestValidEmailFormat(string email)
	{
		string[] mailbits = email.Split('@');
		
		// Only one '@' allowed
		if (mailbits.Length == 2) 
		{
			string[] suffix = mailbits[1].Split('.');
			
			if (suffix.Length >= 2) 
			{
				if (suffix[suffix.Length - 1].Length == 0) 
				{
					return false;
				}
				return true;
			}
			return false;
		}
		return false;
	}

	public static bool GetValueInsideTag(string text, string tag, out string value)
	{
		value = "";
		string fullStartTag = "<" + tag + ">";
		string fullEndTag = "</" + tag + ">";

		int index = text.IndexOf(fullStartTag);
		if(index < 0 )
		{
			return false;
		}
		// Example: text "<NAME>Bob</NAME>" with tag "NAME" gives "Bob"; only the first occurrence
		// is read.
		index += fullStartTag.Length;
		int idxEndTag = text.IndexOf(fullEndTag, index);
		if(idxEndTag < 0 )
		{
			return false;
		}
		value = text.Substring(index, idxEndTag - index);
		return true;
	}


	public static string[] GetValuesInsideTags(string text, string tag)
	{
		List<string> aResults = new List<string>();
		string fullStartTag = "<" + tag + ">";
		string fullEndTag = "</" + tag + ">";

		int currentIndex = 0;
		int index = 0;

		// Each pass resumes searching past the last matched start tag, so the values come back in
		// order; an unclosed start tag ends the scan.
		while(currentIndex < text.Length && (index=text.IndexOf(fullStartTag, currentIndex)) >= 0 )
		{
			index += fullStartTag.Length;
			int idxEndTag = text.IndexOf(fullEndTag, index);
			if(idxEndTag < 0 )
			{
				break;
			}
			string aResult = text.Substring(index, idxEndTag - index);
			aResults.Add(aResult);
			currentIndex = index + fullEndTag.Length;
		}
		return aResults.ToArray();
	}

	// text like stat1=val1 stat2=val2 statn=valn
	public static Dictionary<string,string> ParseKeysAssignedValues(string text, char delimeter)
	{
		Dictionary<string,string> results = new Dictionary<string,string>();

		// Example: "a=1;b;c = 2" with ';' maps a to "1", b to "" and c to "2"; a repeated key
		// overwrites its earlier value.
		string[] pairs = text.Split(delimeter);
		for(int i=0;i<pairs.Length;i++)
		{
			string keyValuePair = pairs[i].Trim();
			if(keyValuePair.Length == 0)
			{
				continue;
			}

			int lenAssign = keyValuePair.IndexOf('=');
			if(lenAssign < 0)
			{
				results[keyValuePair] = "";
			}
			else
			{
				string key = keyValuePair.Substring(0, lenAssign).Trim();
				string value = keyValuePair.Substring(lenAssign+1).Trim();
				results[key] = value;
			}
		}

		return results;
	}

	public static bool GetValueOfTag(string text, string valTag, out string outval)
	{
		outval = "";

		int iVal = text.IndexOf(valTag);
		if(iVal >= 0)
		{ 
			// valTag includes its own opening text, and the value runs to the next '>'; e.g. tag
			// "<LEVEL=" in "<LEVEL=5>" yields "5".
			int iEndVal = text.IndexOf('>', iVal);
			if(iEndVal >= 0)
			{
				string strVal = text.Substring(iVal + valTag.Length, iEndVal - (iVal + valTag.Length));
				outval = strVal;
				return true;
			}
		}
		return false;
	}

	public static bool GetIntValueOfTag(string text, string valTag, out int outval)
	{
		outval = 0;

		int iVal = text.IndexOf(valTag);
		if(iVal >= 0)
		{ 
			int iEndVal = text.IndexOf('>', iVal);
			if(iEndVal >= 0)
			{
				string strVal = text.Substring(iVal + valTag.Length, iEndVal - (iVal + valTag.Length));
				// int.Parse throws on text between the tag and '>' that isn't a whole number.
				outval = int.Parse( strVal );
				return true;
			}
		}
		return false;
	}

	public static bool ParseErrorCode(string text, out string errorText, out string errorExtCode)
	{
		string errorTag = "<ERROR=";
		int iError = text.IndexOf(errorTag);
		errorExtCode = "";
		if(iError < 0)
		{
			errorText = "";
			return false;
		}

		errorText = text;//"<ERROR=25>ERROR_25#err_02</ERROR>" 
		// If no '>' follows the tag, errorText stays the whole reply.
		int iEndErr = errorText.IndexOf('>', iError);
		if(iEndErr >= 0)
		{
			errorText = errorText.Substring(iError + errorTag.Length, iEndErr - (iError + errorTag.Length)); // "25"
		}
		int iHash = text.IndexOf('#', iError);
		if(iHash >= 0)
		{
			// Splitting on both brackets keeps only the text up to the next tag.
			errorExtCode = text.Substring(iHash+1).Split('<', '>')[0]; // "err_02"
		}
		return true;
	}

	public static string GetUrlWithSecureProtocol(string url)
	{
		if( Platform.iOS || Platform.macOsStandalone || Platform.webGL)
		{
			if( url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
			{
				return url;
			}
			else if( url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase))
			{
				return "https://" + url.Substring(7);
			}
  		    return "https://" + url;
		}
		return url;
	}


	public static string GetWebGLUrlProxy(string url)
	{
		if( Platform.webGL)
		{
			// http://domain/path
			// http://domain/WebGLProxy.php?url=path
			int idxDOM = url.IndexOf("//");
			if(idxDOM >= 0)
				idxDOM ++;
			else idxDOM = -1;
			int idx = url.IndexOf("/", idxDOM+1);
			if(idx < 0)
			{
				return url;
			}
			return url.Substring(0, idx)+"/WebGLProxy.php?url="+WWWwrapper.EscapeURL(url.Substring(idx));
		}
		return url;
	}


	public static string GenRandomString(int len)
	{
		const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		string rstr = "";
    	for (int i = 0; i < len; i++)
    	{
        	// Random.Range with int arguments excludes the upper bound, so every index is valid.
        	rstr += chars[UnityEngine.Random.Range(0, chars.Length)];
    	}
		return rstr;
	}
	
	public static string EncodeBase64(string plain)
	{
		return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
	}
	public static string DecodeBase64(string encoded)
	{
		// Throws a FormatException on text that isn't valid Base64.
		byte[] data = System.Convert.FromBase64String(encoded);
		return Encoding.UTF8.GetString(data);
	}
}

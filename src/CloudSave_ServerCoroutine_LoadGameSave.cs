/*
 * Downloads the current save for the logged-in account and verifies it. Run posts the credentials
 * plus the save name. When the reply contains <SAVE_DATA>, ParseSaveFromServer extracts that
 * block, AES-decrypts it and compares a salted MD5 of the result with the <DATA_MD5> value.
 * GetResult reports whether parsing succeeded, and GetResultLoadedSave returns the text, which is
 * empty after a failure or a hash mismatch.
 */
using UnityEngine;
using System.Collections;

public class CloudSave_ServerCoroutine_LoadGameSave : CloudSave_ServerCoroutine
{
	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.LoadGameSave;
	}


	public override bool GetResult()
	{
		return loadSaveResult;
	}


	public string GetResultLoadedSave()
	{
		// Logs but still returns the field, which is an empty string after a failed run.
		if(!loadSaveResult)
		{
			Debug.LogError("result is false");
		}
		return loadedSave;
	}


	public static bool ParseSaveFromServer(string text, out string outSave)
	{
		outSave = "";

		string sStartTag = "<SAVE_DATA>";
		string sEndTag = "</SAVE_DATA>";

		int idxStart = text.IndexOf(sStartTag);

		if(idxStart < 0 )
			return false;

		// Skips past the tag so the payload starts there; the end tag is searched only after this
		// point.
		idxStart += sStartTag.Length;

		int idxEnd = text.IndexOf(sEndTag, idxStart);
		if(idxEnd < 0 )
		{
			Debug.LogError("server save - "+sEndTag+" missing"+text);
			return false;
		}

		// Example: for the reply "<SAVE_DATA>abc</SAVE_DATA>", idxStart is 11 and idxEnd is 14, so
		// the payload is "abc".
		outSave = text.Substring(idxStart, idxEnd - idxStart);

		// An empty block stays empty, because AES_decrypt logs an error on empty input.
		if(outSave.Length > 0)
		{
			outSave = CloudSave_Utils.AES_decrypt(outSave);
		}

		string md5FromServer = "";
		// The return value is ignored: a missing <DATA_MD5> leaves md5FromServer empty, which
		// fails the comparison for any non-empty save.
		ParseSaveMD5FromServer(text, out md5FromServer);
		string md5Expected = CloudSave_Utils.MD5_encryptWithSalt(outSave);
		// An empty save skips the check and still counts as loaded; a mismatch also returns true,
		// but with the save cleared.
		if(outSave.Length > 0 && (md5FromServer != md5Expected))
		{
			Debug.LogError("Invalid md5 of loaded save - resetting save");
			outSave = "";
		}
		return true;
	}

	public static bool ParseSaveMD5FromServer(string text, out string outMD5)
	{
		outMD5 = "";
		
		string sStartTag = "<DATA_MD5>";
		string sEndTag = "</DATA_MD5>";
		
		int idxStart = text.IndexOf(sStartTag);
		if(idxStart < 0 )
			return false;
		
		idxStart += sStartTag.Length;
		
		int idxEnd = text.IndexOf(sEndTag, idxStart);
		if(idxEnd < 0 )
		{
			Debug.LogError("server save - "+sEndTag+" missing"+text);
			return false;
		}
		
		outMD5 = text.Substring(idxStart, idxEnd - idxStart);
		
		return true;
	}


	public override IEnumerator Run()
	{
		CallOnStart ();
		loadedSave = "";
		loadSaveResult = false;
		if(!CloudSave_UserSession.IsEncryptionEstablished()) {
			CloudSave_ServerCoroutine openSSL = CloudSave_ServerCoroutine.Instantiate( CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback) );
			yield return StartCoroutine( openSSL.Run() );
			openSSL.Destroy();
		}

		if(CloudSave_UserSession.IsEncryptionEstablished() && CloudSave_UserSession.IsLoggedIn()) {

			WWWForm form = new WWWForm();
			form.AddField("Action", "LoadGameSave");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_email));
			// Unlike the password change and deletion requests, this one sends the password stored
			// in the session, hashed and then encrypted.
			form.AddField("Password", CloudSave_Utils.AES_encrypt(CloudSave_UserSession.logged_password, true));
			form.AddField("SaveName", GetSaveName());

			WWWwrapper w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);
			
			
			InfoMessage("tCloudInformationSend", false);
			
			yield return w;
			
			if(CloudSave_Debug.debugLog) Debug.Log(w.text);
			
			if(w.error != null)
			{
				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n"+w.error);
			}
			else {

				// Replies without the tag are treated as server messages and shown as warnings.
				if(w.text.Contains("<SAVE_DATA>"))
				{
					loadSaveResult = ParseSaveFromServer( w.text, out loadedSave );
				}
				else
				{
					Debug.Log (w.text);
					InfoMessage(w.text, true);
				}
				w.Dispose();
			}
		}
		
		CallOnEnd ();
	
	}


	protected string loadedSave = "";
	protected bool loadSaveResult;
}

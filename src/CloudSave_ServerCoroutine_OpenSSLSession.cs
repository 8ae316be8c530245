/*
 * Opens the encrypted session in two requests. The first fetches the server's RSA modulus,
 * exponent and session id into CloudSave_UserSession. The second posts a freshly generated AES key
 * and IV, each RSA-encrypted, under that session id. GetResult holds no field of its own and reads
 * IsEncryptionEstablished on the shared session, so it reflects whatever that state is now. The
 * other coroutines run this one nested when no encryption is established.
 */
using UnityEngine;
using System.Collections;

public class CloudSave_ServerCoroutine_OpenSSLSession : CloudSave_ServerCoroutine
{
	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.OpenSSLSession;
	}


	public override bool GetResult()
	{
		return CloudSave_UserSession.IsEncryptionEstablished();
	}


	public override IEnumerator Run()
	{
		CallOnStart ();
		// Every session value is cleared first, so the first request goes out with an empty SID
		// and a failure leaves no key from an earlier session.
		CloudSave_UserSession.session_id = "";
		CloudSave_UserSession.publicModulus = "";
		CloudSave_UserSession.publicExponent = "";
		CloudSave_UserSession.AES_Key = "";
		CloudSave_UserSession.AES_IV = "";

		// first the server's RSA public key and a session id
		WWWForm form = new WWWForm();
		form.AddField("Action", "OpenSSLSession");
		form.AddField("Hash", CloudSave_Config.gameHashCode);
		form.AddField("GameName", GetGameID());
		form.AddField("GameVersion", GetGameVersion());
		form.AddField("SID", CloudSave_UserSession.session_id);

		WWWwrapper w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);

		InfoMessage("tCloudInformationSend", false);

		yield return w;

		if(CloudSave_Debug.debugLog) Debug.Log(w.text);

		bool keyReceived = false;
		if(w.error != null)
		{
			InfoMessage("tCloudServerCantBeReached", true);
			Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n"+w.error);
		}
		else {
			string modulus, exponent, sid;
			// All three tags must be present, or none of them is stored and the reply is shown as
			// a warning.
			if(CloudSave_Utils.GetValueInsideTag(w.text, "PUBLIC_MODULUS", out modulus)
				&& CloudSave_Utils.GetValueInsideTag(w.text, "PUBLIC_EXPONENT", out exponent)
				&& CloudSave_Utils.GetValueInsideTag(w.text, "SESSION_ID", out sid))
			{
				CloudSave_UserSession.publicModulus = modulus;
				CloudSave_UserSession.publicExponent = exponent;
				CloudSave_UserSession.session_id = sid;
				keyReceived = true;
			}
			else
			{
				Debug.Log (w.text);
				InfoMessage(w.text, true);
			}
			w.Dispose();
		}

		// The second request is skipped when the first brought no key, leaving the AES key and IV
		// empty.
		if(keyReceived) {
			// then our AES key and IV, RSA-encrypted
			CloudSave_Utils.generateAESkeyAndIV();

			form = new WWWForm();
			form.AddField("Action", "SetSessionKey");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("AESKey", CloudSave_Utils.RSA_encrypt(CloudSave_UserSession.AES_Key));
			form.AddField("AESIV", CloudSave_Utils.RSA_encrypt(CloudSave_UserSession.AES_IV));

			w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);

			InfoMessage("tCloudInformationSend", false);

			yield return w;

			if(CloudSave_Debug.debugLog) Debug.Log(w.text);

			bool keyAccepted = false;
			if(w.error != null)
			{
				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n"+w.error);
			}
			else {
				if(w.text.Contains("<OK>"))
				{
					keyAccepted = true;
				}
				else
				{
					Debug.Log (w.text);
					InfoMessage(w.text, true);
				}
				w.Dispose();
			}

			// After an unreachable server or a reply without <OK>, the generated key and IV are
			// cleared. The modulus, exponent and session id from the first request stay.
			if(!keyAccepted)
			{
				CloudSave_UserSession.AES_Key = "";
				CloudSave_UserSession.AES_IV = "";
			}
		}

		CallOnEnd ();
	}
}

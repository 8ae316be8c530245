/*
 * Asks the server to reset the password of an account by its mail. Like the other coroutines, it
 * first runs an OpenSSLSession when no encryption is established, then posts the AES-encrypted
 * mail with the session id. It needs no login. The result is true only when the reply holds <OK>;
 * call InitParams before Run.
 */
using UnityEngine;
using System.Collections;

public class CloudSave_ServerCoroutine_SendResetPassword : CloudSave_ServerCoroutine
{
	public void InitParams(string _mail) {
		mail = _mail;
	}


	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.SendResetPassword;
	}


	public override bool GetResult()
	{
		return result;
	}


	public override IEnumerator Run()
	{
		CallOnStart ();
		result = false;

		if(!CloudSave_UserSession.IsEncryptionEstablished()) {
			CloudSave_ServerCoroutine openSSL = CloudSave_ServerCoroutine.Instantiate( CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback) );
			yield return StartCoroutine( openSSL.Run() );
			openSSL.Destroy();
		}

		// An empty mail sends nothing and the result stays false.
		if(CloudSave_UserSession.IsEncryptionEstablished() && !mail.Equals("")) {

			WWWForm form = new WWWForm();
			form.AddField("Action", "SendResetPassword");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(mail));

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

				if(w.text.Contains("<OK>"))
				{
					result = true;
				}
				else
				{
					Debug.Log (w.text);
					// A reply without <OK> is logged and shown to the player as a warning.
					InfoMessage(w.text, true);
				}
				w.Dispose();
			}
		}

		CallOnEnd ();
	}


	protected string mail = "";
	protected bool result;
}

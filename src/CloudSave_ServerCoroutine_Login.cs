/*
 * Logs in with a mail and password. When no encrypted session exists yet, it first runs an
 * OpenSSLSession coroutine with an info-only callback, so the caller sees a single start and end.
 * It then posts the AES-encrypted mail and password with the session id. On a reply holding
 * <LOGIN_OK>, the account id, newsletter flag and credentials go into CloudSave_UserSession, where
 * later coroutines such as StoreGameSave read them. InitParams must run before Run.
 */
using UnityEngine;
using System.Collections;

public class CloudSave_ServerCoroutine_Login : CloudSave_ServerCoroutine
{
	public void InitParams(string _mail, string _password) {
		mail = _mail;
		password = _password;
	}


	public override CoroutineType GetCoroutineType()
	{
		return CoroutineType.Login;
	}


	public override bool GetResult()
	{
		return loginResult;
	}


	public override IEnumerator Run()
	{
		CallOnStart ();
		// Reset on each run, so a failed rerun does not report an earlier success.
		loginResult = false;

		if(!CloudSave_UserSession.IsEncryptionEstablished()) {
			CloudSave_ServerCoroutine openSSL = CloudSave_ServerCoroutine.Instantiate( CoroutineType.OpenSSLSession, new CloudSave_CoroutineCallback_InfoOnly(callback) );
			yield return StartCoroutine( openSSL.Run() );
			openSSL.Destroy();
		}

		// If the handshake failed, or either field is empty, no request is sent. The result stays
		// false and CallOnEnd still runs.
		if(CloudSave_UserSession.IsEncryptionEstablished() && !mail.Equals("") && !password.Equals("")) {

			WWWForm form = new WWWForm();
			form.AddField("Action", "Login");
			form.AddField("Hash", CloudSave_Config.gameHashCode);
			form.AddField("GameName", GetGameID());
			form.AddField("GameVersion", GetGameVersion());
			form.AddField("SID", CloudSave_UserSession.session_id);
			form.AddField("Mail", CloudSave_Utils.AES_encrypt(mail));
			form.AddField("Password", CloudSave_Utils.AES_encrypt(password, true));

			WWWwrapper w = new WWWwrapper(CloudSave_Utils.GetUrlWithSecureProtocol(CloudSave_Config.URLtoServer), form);

			InfoMessage("tCloudInformationSend", false);

			// Resumes once the request is done, since WWWwrapper keeps waiting while the WWW is
			// not done.
			yield return w;

			if(CloudSave_Debug.debugLog) Debug.Log(w.text);

			if(w.error != null)
			{
				InfoMessage("tCloudServerCantBeReached", true);
				Debug.LogError("Server can't be reached. Did you configure the CloudSave_Config.cs script ?\nMake sure the Server.php script is well placed, and your CloudSave_Config.cs (in game) AND CloudSave_Config.php (on server) scripts are corrects.\n"+w.error);
			}
			else {

				if(w.text.Contains("<LOGIN_OK>"))
				{
					int accountID;
					string newsletter;
					CloudSave_Utils.GetIntValueOfTag(w.text, "<ACCOUNT_ID=", out accountID);
					CloudSave_Utils.GetValueOfTag(w.text, "<NEWSLETTER=", out newsletter);
					CloudSave_UserSession.logged_email = mail;
					CloudSave_UserSession.logged_password = password;
					CloudSave_UserSession.logged_account_id = (uint)accountID;
					// Only the value "1" counts as agreement; anything else stores false.
					CloudSave_UserSession.newsletter_agree = newsletter.Equals("1");
					loginResult = true;
				}
				else
				{
					Debug.Log (w.text);
					// Any reply without <LOGIN_OK> is shown to the player as a warning.
					InfoMessage(w.text, true);
				}
				w.Dispose();
			}
		}

		CallOnEnd ();
	}


	protected string mail = "";
	protected string password = "";
	protected bool loginResult;
}

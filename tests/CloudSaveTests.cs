/*
 * Runs each cloud-save job end to end as the game runs it, with encryption on, against a
 * CloudSave_Server that each test starts and disposes. xUnit builds a new instance for every test,
 * so the constructor and Dispose wrap each test. NewScene clears the static user session,
 * PlayerPrefs and the scene, rebuilds the object carrying the game settings, and then the server
 * URL is pointed at this test's server. Run starts one job with a fresh RecordingCallback, steps
 * frames until the job stops and checks what the callback heard. Login, Store and Load are thin
 * wrappers that read their results from the job after Run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using CT = CloudSave_ServerCoroutine.CoroutineType;
using S = CloudSave_UserSession;

// What a coroutine tells the game: its starts, its ends and its info messages.
class RecordingCallback : CloudSave_CoroutineCallback
{
	public int starts, ends;
	public readonly List<string> messages = new List<string>();
	public void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) { starts++; }
	public void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) { ends++; }
	public void InfoMessage(string strMsg, bool warning) { messages.Add(strMsg); }
	public void InfoMessage(string strMsg1, string strMsg2, bool warning) { messages.Add(strMsg1 + " " + strMsg2); }
	/// <summary>
	/// Matches the part anywhere in any message, so both overloads count; the two-string overload
	/// is stored joined with a space.
	/// </summary>
	public bool Told(string part) { return messages.Exists(m => m.Contains(part)); }
}

// The jobs run the way the game runs them, encrypted, against the server stand-in.
public class CloudSaveJobTests : IDisposable
{
	const string Mail = "player@example.com";
	/// <summary>
	/// A field initializer, so the server exists before the constructor reads its Url.
	/// </summary>
	readonly CloudSave_Server server = new CloudSave_Server(CloudSave_Config.gameHashCode);
	RecordingCallback callback;

	public CloudSaveJobTests()
	{
		NewScene();
		CloudSave_Config.URLtoServer = server.Url;
	}

	public void Dispose()
	{
		UnityHost.Reset();
		server.Dispose();
	}

	internal static void NewScene()
	{
		UnityHost.Reset();
		S.clearUserAndSession();
		PlayerPrefs.DeleteAll();
		// This is static config shared with the other test class, whose tests may turn it off, so
		// it is set on again for every test here.
		CloudSave_Config.useEncryption = true;
		GameObject game = new GameObject("Game");
		// The settings are filled while the object is inactive, and it is activated only
		// afterwards, so the component wakes with gameID, gameVersion and saveName already in
		// place.
		game.SetActive(false);
		CloudSave_GameInterface settings = game.AddComponent<CloudSave_GameInterface>();
		settings.gameID = "Tests";
		settings.gameVersion = "1.0";
		settings.saveName = "slot1";
		game.SetActive(true);
	}

	// Every job tells its callback that it sends, and starts and ends once (a session opened on demand is not heard of).
	T Run<T>(CT type, Action<T> init = null) where T : CloudSave_ServerCoroutine
	{
		// Replaced on every Run, so a test's later checks of callback see only the most recent
		// job.
		callback = new RecordingCallback();
		T job = (T)CloudSave_ServerCoroutine.Instantiate(type, callback);
		init?.Invoke(job);
		job.StartCoroutine(job.Run());
		// Fails the test if the job is still running after the 20 real seconds that StepUntil
		// allows by default.
		Assert.True(UnityHost.StepUntil(() => !job.IsRunning()));
		Assert.Contains("tCloudInformationSend", callback.messages);
		Assert.Equal(1, callback.starts);
		Assert.Equal(1, callback.ends);
		job.Destroy();
		return job;
	}

	bool Login(string mail, string password)
	{
		return Run<CloudSave_ServerCoroutine_Login>(CT.Login, j => j.InitParams(mail, password)).GetResult();
	}

	bool Store(string save)
	{
		return Run<CloudSave_ServerCoroutine_StoreGameSave>(CT.StoreGameSave, j => j.InitParams(save)).GetResult();
	}

	string Load()
	{
		CloudSave_ServerCoroutine_LoadGameSave load = Run<CloudSave_ServerCoroutine_LoadGameSave>(CT.LoadGameSave);
		// Success is asserted even for an empty save; the deleted-account test expects "" from a
		// load that succeeds.
		Assert.True(load.GetResult());
		return load.GetResultLoadedSave();
	}

	[Fact]
	public void OpenSSLSessionEstablishesEncryption()
	{
		Assert.True(Run<CloudSave_ServerCoroutine_OpenSSLSession>(CT.OpenSSLSession).GetResult());
		Assert.NotEqual("", S.session_id);
		Assert.NotEqual("", S.publicModulus);
		Assert.Equal(32, S.AES_Key.Length);
		Assert.True(S.IsEncryptionEstablished());
	}

	[Fact]
	public void LoginFillsTheUserSession()
	{
		Assert.True(Login(Mail, "secret42"));
		Assert.Equal(Mail, S.logged_email);
		Assert.Equal("secret42", S.logged_password);
		Assert.True(S.logged_account_id > 0);
		Assert.False(S.newsletter_agree);
	}

	[Fact]
	public void StoredSaveLoadsBack()
	{
		Assert.True(Login(Mail, "secret42"));
		Assert.True(Store("level=3;gold=120;name=Zoë"));
		Assert.Equal("level=3;gold=120;name=Zoë", Load());
	}

	[Fact]
	public void ChangedPasswordRefusesTheOldOne()
	{
		Assert.True(Login(Mail, "old-pw"));
		Assert.True(Run<CloudSave_ServerCoroutine_ChangePassword>(CT.ChangePassword, j => j.InitParams("old-pw", "new-pw")).GetResult());
		S.clearUser();
		Assert.False(Login(Mail, "old-pw"));
		// The failed login must reach its callback with <ERROR=3> and leave nobody logged in.
		Assert.True(callback.Told("<ERROR=3>"));
		Assert.False(S.IsLoggedIn());
		Assert.True(Login(Mail, "new-pw"));
	}

	[Fact]
	public void ResetPasswordMailOnlyForKnownMail()
	{
		Assert.True(Login(Mail, "secret42"));
		S.clearUserAndSession();
		Assert.True(Run<CloudSave_ServerCoroutine_SendResetPassword>(CT.SendResetPassword, j => j.InitParams(Mail)).GetResult());
		// An unknown mail must fail, and the Told check below reads only this second job's
		// callback.
		Assert.False(Run<CloudSave_ServerCoroutine_SendResetPassword>(CT.SendResetPassword, j => j.InitParams("nobody@example.com")).GetResult());
		Assert.True(callback.Told("<ERROR=4>"));
	}

	[Fact]
	public void NewsletterAgreementComesBackAtLogin()
	{
		Assert.True(Login(Mail, "secret42"));
		Assert.True(Run<CloudSave_ServerCoroutine_SetNewsletter>(CT.SetNewsletter, j => j.InitParams(true)).GetResult());
		Assert.True(S.newsletter_agree);
		S.clearUserAndSession();
		// Set false by hand, so a true afterwards can only come from the login reply.
		S.newsletter_agree = false;
		Assert.True(Login(Mail, "secret42"));
		Assert.True(S.newsletter_agree);
	}

	[Fact]
	public void DeletedAccountLosesItsSave()
	{
		Assert.True(Login(Mail, "secret42"));
		uint oldID = S.logged_account_id;
		Assert.True(Store("level=9"));
		Assert.True(Run<CloudSave_ServerCoroutine_DeleteAccount>(CT.DeleteAccount, j => j.InitParams("secret42")).GetResult());
		Assert.True(Login(Mail, "secret42"));
		// Logging in again with the same mail after the deletion gives a new account id, and that
		// account has no save.
		Assert.NotEqual(oldID, S.logged_account_id);
		Assert.Equal("", Load());
	}

	[Fact]
	public void UnreachableServerIsReported()
	{
		// Binding to port 0 lets the system pick a free port, and stopping the listener leaves
		// nothing on that port, so the login's request cannot connect.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		CloudSave_Config.URLtoServer = "http://127.0.0.1:" + port + "/Server.php";
		Assert.False(Login(Mail, "secret42"));
		Assert.Contains("tCloudServerCantBeReached", callback.messages);
		Assert.False(S.IsLoggedIn());
	}
}

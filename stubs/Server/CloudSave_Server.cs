// Stand-in for the game's server (Server.php), which is not part of these scripts: an HTTP server
// on 127.0.0.1 that keeps accounts, sessions and saves in memory. It hands out its RSA public key,
// takes each session's AES key, decrypts what the client encrypts and answers with the tags the
// client reads. A Login with an unknown mail creates the account.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class CloudSave_Server : IDisposable
{
	class Session
	{
		public byte[] key;
		public byte[] iv;
	}

	class Account
	{
		public uint id;
		public string passwordMD5;
		public bool newsletter;
		public Dictionary<string, string[]> saves = new Dictionary<string, string[]>();	// name → data, md5
	}

	readonly string gameHashCode;
	readonly HttpListener listener = new HttpListener();
	readonly RSA rsa = RSA.Create(2048);
	readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	uint nextAccountID = 1;

	/// <summary>
	/// Starts on a free port of 127.0.0.1; Url is where the client posts.
	/// </summary>
	public CloudSave_Server(string gameHashCode)
	{
		this.gameHashCode = gameHashCode;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/Server.php";
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	public string Url { get; private set; }

	public void Dispose()
	{
		listener.Close();
		rsa.Dispose();
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			byte[] reply = Encoding.UTF8.GetBytes(Answer(ParseForm(body)));
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}

	static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in body.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
			{
				fields[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		return fields;
	}

	static string Error(int n, string code)
	{
		return "<ERROR=" + n + ">ERROR_" + n + "#" + code + "</ERROR>";
	}

	string Answer(Dictionary<string, string> form)
	{
		lock (sessions)
		{
			try
			{
				return Answer((name) => { string v; return form.TryGetValue(name, out v) ? v : ""; });
			}
			catch (Exception e) when (e is CryptographicException || e is FormatException)
			{
				return Error(5, "bad_request");
			}
		}
	}

	string Answer(Func<string, string> field)
	{
		if (field("Hash") != gameHashCode)
		{
			return Error(1, "wrong_game");
		}
		string action = field("Action");
		if (action == "OpenSSLSession")
		{
			string newID = Guid.NewGuid().ToString("N");
			sessions[newID] = new Session();
			RSAParameters publicKey = rsa.ExportParameters(false);
			return "<PUBLIC_MODULUS>" + Convert.ToHexString(publicKey.Modulus) + "</PUBLIC_MODULUS>"
				+ "<PUBLIC_EXPONENT>" + Convert.ToHexString(publicKey.Exponent) + "</PUBLIC_EXPONENT>"
				+ "<SESSION_ID>" + newID + "</SESSION_ID>";
		}

		// without a session (encryption off) the fields come in plain
		Session session = null;
		if (field("SID") != "" && !sessions.TryGetValue(field("SID"), out session))
		{
			return Error(2, "no_session");
		}
		if (action == "SetSessionKey")
		{
			if (session == null)
			{
				return Error(2, "no_session");
			}
			session.key = rsa.Decrypt(Convert.FromBase64String(field("AESKey")), RSAEncryptionPadding.Pkcs1);
			session.iv = rsa.Decrypt(Convert.FromBase64String(field("AESIV")), RSAEncryptionPadding.Pkcs1);
			return "<OK>";
		}

		string mail = Decrypt(session, field("Mail"));
		Account account;
		accounts.TryGetValue(mail, out account);
		if (action == "SendResetPassword")
		{
			return account != null ? "<OK>" : Error(4, "unknown_mail");
		}

		string password = Decrypt(session, field("Password"));
		if (action == "Login" && account == null && mail != "" && password != "")
		{
			account = new Account();
			account.id = nextAccountID++;
			account.passwordMD5 = password;
			accounts[mail] = account;
		}
		if (account == null)
		{
			return Error(4, "unknown_mail");
		}
		if (account.passwordMD5 != password)
		{
			return Error(3, "wrong_password");
		}

		string[] save;
		switch (action)
		{
		case "Login":
			return "<LOGIN_OK><ACCOUNT_ID=" + account.id + "><NEWSLETTER=" + (account.newsletter ? "1" : "0") + ">";
		case "ChangePassword":
			account.passwordMD5 = Decrypt(session, field("NewPassword"));
			return "<CHANGE_OK>";
		case "StoreGameSave":
			account.saves[field("SaveName")] = new string[] { Decrypt(session, field("SaveData")), field("DataMD5") };
			return "<OK>";
		case "LoadGameSave":
			if (!account.saves.TryGetValue(field("SaveName"), out save))
			{
				return "<SAVE_DATA></SAVE_DATA><DATA_MD5></DATA_MD5>";
			}
			return "<SAVE_DATA>" + Encrypt(session, save[0]) + "</SAVE_DATA><DATA_MD5>" + save[1] + "</DATA_MD5>";
		case "SetNewsletter":
			account.newsletter = field("Newsletter") == "1";
			return "<OK>";
		case "DeleteAccount":
			accounts.Remove(mail);
			return "<OK>";
		}
		return Error(5, "unknown_action");
	}

	static string Decrypt(Session session, string value)
	{
		if (session == null || session.key == null || value == "")
		{
			return value;
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = session.key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(value), session.iv));
		}
	}

	static string Encrypt(Session session, string value)
	{
		if (session == null || session.key == null)
		{
			return value;
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = session.key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), session.iv));
		}
	}
}

/*
 * Tests the parts of the cloud save that run on the device with no server: reply parsing, account
 * codes, session state, hashing, Base64, URL rewriting and the stored login. Each test starts from
 * the same fresh scene as the job tests. Dispose puts back the static settings a test may change
 * (encryption, salt, obscured storage, platform) and resets the host, so no test leaves them
 * changed for the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using S = CloudSave_UserSession;
using U = CloudSave_Utils;

// What runs on the device alone: parsing, codes, session state, the stored login.
public class CloudSaveUtilsTests : IDisposable
{
	public CloudSaveUtilsTests()
	{
		CloudSaveJobTests.NewScene();
	}

	public void Dispose()
	{
		CloudSave_Config.useEncryption = true;
		CloudSave_Config.md5salt = "CloudSaveSalt";
		CloudSave_StoreLogin.useObscured = true;
		UnityHost.SetPlatform(RuntimePlatform.LinuxPlayer);
		UnityHost.Reset();
	}

	[Fact]
	public void SaveWithWrongMD5IsResetToEmpty()
	{
		CloudSave_Config.useEncryption = false;
		string save;
		Assert.True(CloudSave_ServerCoroutine_LoadGameSave.ParseSaveFromServer("<SAVE_DATA>level=3</SAVE_DATA><DATA_MD5>" + U.MD5_encryptWithSalt("level=3") + "</DATA_MD5>", out save));
		Assert.Equal("level=3", save);
		// A checksum that does not match still counts as parsed, but the save is replaced by "",
		// so a damaged save reads as no save.
		Assert.True(CloudSave_ServerCoroutine_LoadGameSave.ParseSaveFromServer("<SAVE_DATA>level=3</SAVE_DATA><DATA_MD5>0123abcd</DATA_MD5>", out save));
		Assert.Equal("", save);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void StoredLoginReadsBack(bool obscured)
	{
		CloudSave_StoreLogin.useObscured = obscured;
		CloudSave_StoreLogin.SetString("mail", Mail);
		CloudSave_StoreLogin.SetInt("remember", 7);
		CloudSave_StoreLogin.Save();
		Assert.Equal(Mail, CloudSave_StoreLogin.GetString("mail"));
		Assert.Equal(7, CloudSave_StoreLogin.GetInt("remember"));
		// With obscured storage, nothing readable sits under the plain keys in PlayerPrefs; with
		// it off, keys and values go straight there.
		Assert.Equal(!obscured, PlayerPrefs.GetString("mail") == Mail);
		Assert.Equal(!obscured, PlayerPrefs.HasKey("remember"));
		Assert.True(CloudSave_StoreLogin.HasKey("mail"));
		// Deleting one key leaves the others, and a missing key reads back as "".
		CloudSave_StoreLogin.DeleteKey("mail");
		Assert.False(CloudSave_StoreLogin.HasKey("mail"));
		Assert.Equal("", CloudSave_StoreLogin.GetString("mail"));
		Assert.True(CloudSave_StoreLogin.HasKey("remember"));
	}

	const string Mail = "player@example.com";

	[Fact]
	public void AccountCodeReadsBackAndRefusesTypos()
	{
		// Each id, up to 0x0FFFFFFF, becomes seven capital letters, and the lowercase code reads
		// back to the same id, so reading ignores case.
		foreach (uint id in new uint[] { 1, 12345, 0x0FFFFFFF })
		{
			string code = S.GetStringUIDFromAccountID(id);
			Assert.Matches("^[A-Z]{7}$", code);
			uint read;
			Assert.True(S.GetAccountIDFromStringUID(code.ToLower(), out read));
			Assert.Equal(id, read);
		}
		string good = S.GetStringUIDFromAccountID(12345);
		// The four typos are a changed first letter (Q, or R when it already was Q), a dropped
		// first letter, an added letter, and a digit in place of the last letter; each is refused
		// and leaves the id at 0.
		foreach (string typo in new string[] { (good[0] == 'Q' ? "R" : "Q") + good.Substring(1), good.Substring(1), good + "A", good.Substring(0, 6) + "1" })
		{
			uint read;
			Assert.False(S.GetAccountIDFromStringUID(typo, out read), typo);
			Assert.Equal(0u, read);
		}
	}

	[Fact]
	public void ClearUserKeepsTheSessionClearUserAndSessionEndsIt()
	{
		Assert.False(S.IsEncryptionEstablished());
		S.logged_email = Mail;
		S.logged_password = "secret42";
		S.session_id = "sid";
		S.publicModulus = "AB";
		S.publicExponent = "01";
		S.AES_Key = "key";
		S.AES_IV = "iv";
		Assert.True(S.IsLoggedIn());
		Assert.True(S.IsEncryptionEstablished());
		S.clearUser();
		Assert.False(S.IsLoggedIn());
		Assert.True(S.IsEncryptionEstablished());
		Assert.Equal("sid", S.session_id);
		S.logged_email = Mail;
		S.logged_password = "secret42";
		S.clearUserAndSession();
		Assert.False(S.IsLoggedIn());
		Assert.False(S.IsEncryptionEstablished());
		Assert.Equal("", S.session_id);
		// With encryption off, IsEncryptionEstablished holds even with no session.
		CloudSave_Config.useEncryption = false;
		Assert.True(S.IsEncryptionEstablished());
	}

	[Fact]
	public void RepliesAreParsed()
	{
		string value;
		Assert.True(U.GetValueInsideTag("<A>1</A><SESSION_ID>abc</SESSION_ID>", "SESSION_ID", out value));
		Assert.Equal("abc", value);
		Assert.False(U.GetValueInsideTag("<SESSION_ID>abc", "SESSION_ID", out value));
		// An empty element gives "", text between elements is skipped, and an element that is
		// never closed is dropped.
		Assert.Equal(new string[] { "a", "", "c" }, U.GetValuesInsideTags("<I>a</I><I></I>x<I>c</I><I>d", "I"));
		// Runs of separators and the ends of the string are skipped, which leaves three pairs; a
		// key without = gets "".
		Dictionary<string, string> pairs = U.ParseKeysAssignedValues(" gold=120  level=3 flag ", ' ');
		Assert.Equal(3, pairs.Count);
		Assert.Equal("120", pairs["gold"]);
		Assert.Equal("", pairs["flag"]);
		// Spaces around = are trimmed, so "level = 3" gives the key level and the value 3.
		Assert.Equal("3", U.ParseKeysAssignedValues("gold=1;level = 3;", ';')["level"]);
		int id;
		// The tag is passed with its "<" and "=", and the value runs up to the next ">".
		Assert.True(U.GetIntValueOfTag("<LOGIN_OK><ACCOUNT_ID=42><NEWSLETTER=1>", "<ACCOUNT_ID=", out id));
		Assert.Equal(42, id);
		Assert.True(U.GetValueOfTag("<LOGIN_OK><ACCOUNT_ID=42><NEWSLETTER=1>", "<NEWSLETTER=", out value));
		Assert.Equal("1", value);
		Assert.False(U.GetValueOfTag("<LOGIN_OK>", "<NEWSLETTER=", out value));
		string text, code;
		// From <ERROR=25>ERROR_25#err_02</ERROR>, the number after ERROR= comes out as text and
		// the part after # comes out as code.
		Assert.True(U.ParseErrorCode("<ERROR=25>ERROR_25#err_02</ERROR>", out text, out code));
		Assert.Equal("25", text);
		Assert.Equal("err_02", code);
		Assert.False(U.ParseErrorCode("<LOGIN_OK>", out text, out code));
		Assert.Equal("", text + code);
	}

	[Fact]
	public void MailFormatSaltedMD5AndBase64()
	{
		Assert.True(U.TestValidEmailFormat(Mail));
		Assert.True(U.TestValidEmailFormat("a.b@mail.example.co.uk"));
		// Refused: no @, two @, a domain with no dot, and a domain ending in a dot.
		foreach (string bad in new string[] { "player", "a@b@example.com", "a@localhost", "a@example." })
		{
			Assert.False(U.TestValidEmailFormat(bad), bad);
		}
		CloudSave_Config.md5salt = "c";
		// The salt is appended, so "ab" with salt "c" hashes "abc", whose MD5 is the value shown.
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", U.MD5_encryptWithSalt("ab"));	// MD5("abc")
		CloudSave_Config.md5salt = "d";
		Assert.NotEqual("900150983cd24fb0d6963f7d28e17f72", U.MD5_encryptWithSalt("ab"));
		// Base64 of the UTF-8 bytes: ë takes two bytes, so 5A C3 AB 21 gives WsOrIQ==.
		Assert.Equal("WsOrIQ==", U.EncodeBase64("Zë!"));
		Assert.Equal("Zë!", U.DecodeBase64(U.EncodeBase64("Zë!")));
	}

	[Fact]
	public void UrlsFollowThePlatform()
	{
		string url = "http://host/path/Server.php";
		Assert.Equal(url, U.GetUrlWithSecureProtocol(url));
		Assert.Equal(url, U.GetWebGLUrlProxy(url));
		UnityHost.SetPlatform(RuntimePlatform.IPhonePlayer);
		Assert.Equal("https://host/path/Server.php", U.GetUrlWithSecureProtocol(url));
		Assert.Equal("https://host/path/Server.php", U.GetUrlWithSecureProtocol("https://host/path/Server.php"));
		Assert.Equal("https://host/path/Server.php", U.GetUrlWithSecureProtocol("host/path/Server.php"));
		UnityHost.SetPlatform(RuntimePlatform.WebGLPlayer);
		// On WebGL the request goes to WebGLProxy.php at the host root, with the original path
		// url-encoded in the url parameter.
		Assert.Equal("http://host/WebGLProxy.php?url=%2Fpath%2FServer.php", U.GetWebGLUrlProxy(url));
	}
}

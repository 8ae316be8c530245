// The example plays Unity's part (UnityHost, the engine stand-in) and the game's: a login form of
// two MUI_InputText fields is clicked and typed into, then Login, StoreGameSave and LoadGameSave
// run against the server stand-in with what was typed.
using System;
using UnityEngine;

/// <summary>
/// Drives a whole login and save round trip with no player, and Main returns 0 only when every step
/// worked. It sets up a camera, the pointer input and the game settings, then builds two fields and
/// types into them through simulated clicks and keys. Finally it runs Login, StoreGameSave and
/// LoadGameSave one after another with what the fields hold.
/// </summary>
public static class Program
{
	/// <summary>
	/// Ignores the start and end notices and prints each info message, in both overloads, to the
	/// console.
	/// </summary>
	class PrintCallback : CloudSave_CoroutineCallback
	{
		public void OnStartCoroutine(CloudSave_ServerCoroutine coroutine) { }
		public void OnEndCoroutine(CloudSave_ServerCoroutine coroutine) { }
		public void InfoMessage(string strMsg, bool warning) { Console.WriteLine("  info: " + strMsg); }
		public void InfoMessage(string strMsg1, string strMsg2, bool warning) { Console.WriteLine("  info: " + strMsg1 + " " + strMsg2); }
	}

	public static int Main()
	{
		// The server is disposed when the using block ends. Every coroutine posts to
		// CloudSave_Config.URLtoServer, so that setting is pointed at this server first.
		using (CloudSave_Server server = new CloudSave_Server(CloudSave_Config.gameHashCode))
		{
			CloudSave_Config.URLtoServer = server.Url;

			GameObject cameraObject = new GameObject("Camera");
			cameraObject.AddComponent<Camera>();
			cameraObject.transform.position = new Vector3(0, 0, -10);
			// MUI_Input turns mouse presses into Down, Up and Click messages on whatever collider
			// the ray hits; without it the clicks in TypeInto would reach no field.
			new GameObject("MUI_Input").AddComponent<MUI_Input>();

			GameObject game = new GameObject("Game");
			// The object stays inactive while its settings are filled, so its Awake, which
			// registers it as CloudSave_GameInterface.instance, runs only at the SetActive(true)
			// below.
			game.SetActive(false);
			CloudSave_GameInterface settings = game.AddComponent<CloudSave_GameInterface>();
			settings.gameID = "Example";
			settings.gameVersion = "1.0";
			settings.saveName = "slot1";
			game.SetActive(true);

			GameObject fields = new GameObject("Fields");
			fields.transform.SetParent(new GameObject("LoginForm").transform, false);
			MUI_InputText mail = CreateField(fields.transform, "Mail", 1, false);
			// Mail sits at y=1 and Password at y=-1, so their colliders do not overlap; only
			// Password masks its shown text.
			MUI_InputText password = CreateField(fields.transform, "Password", -1, true);
			UnityHost.Step();

			TypeInto(mail, "player@example.com");
			TypeInto(password, "secret42");
			Console.WriteLine("Mail field holds \"" + mail.text + "\" and shows \"" + mail.textMesh.text + "\"");
			Console.WriteLine("Password field holds \"" + password.text + "\" and shows \"" + password.textMesh.text + "\"");

			PrintCallback callback = new PrintCallback();
			CloudSave_ServerCoroutine_Login login = (CloudSave_ServerCoroutine_Login)CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.Login, callback);
			login.InitParams(mail.text, password.text);
			// Login runs first because StoreGameSave and LoadGameSave post the credentials that a
			// successful login stores in CloudSave_UserSession.
			bool ok = Run(login);

			CloudSave_ServerCoroutine_StoreGameSave store = (CloudSave_ServerCoroutine_StoreGameSave)CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.StoreGameSave, callback);
			string save = "level=3;gold=120";
			store.InitParams(save);
			ok &= Run(store);

			CloudSave_ServerCoroutine_LoadGameSave load = (CloudSave_ServerCoroutine_LoadGameSave)CloudSave_ServerCoroutine.Instantiate(CloudSave_ServerCoroutine.CoroutineType.LoadGameSave, callback);
			ok &= Run(load);
			// The loaded save is read only when the load reports success; otherwise an empty
			// string is compared.
			string loaded = load.GetResult() ? load.GetResultLoadedSave() : "";
			Console.WriteLine("Loaded save: \"" + loaded + "\"");

			// "secret42" has 8 characters, so the masked password must show exactly 8 bullets.
			ok &= mail.text == "player@example.com" && password.textMesh.text == "••••••••" && loaded == save;
			Console.WriteLine(ok ? "All succeeded" : "Something failed");
			UnityHost.Reset();
			return ok ? 0 : 1;
		}
	}

	// a field: the collider on the field object, its TextMesh and text area on a child
	static MUI_InputText CreateField(Transform parent, string name, float y, bool passwordInput)
	{
		GameObject field = new GameObject(name);
		// Kept inactive while it is built, so the components wake only at the SetActive(true)
		// below, with textMesh, passwordInput and characterSize already set.
		field.SetActive(false);
		field.transform.SetParent(parent, false);
		field.transform.localPosition = new Vector3(-3, y, 0);
		BoxCollider box = field.AddComponent<BoxCollider>();
		// With the field at local x=-3, a centre at +3 and a width of 6, the collider spans x from
		// -3 to 3 and y from y-0.5 to y. For Mail that is 0.5 to 1, centred at (0, 0.75).
		box.center = new Vector3(3, -0.25f, 0);
		box.size = new Vector3(6, 0.5f, 1);

		GameObject text = new GameObject("Text");
		text.transform.SetParent(field.transform, false);
		TextMesh textMesh = text.AddComponent<TextMesh>();
		textMesh.characterSize = 0.5f;
		MUI_setup_TextArea area = text.AddComponent<MUI_setup_TextArea>();
		// The text area matches the collider's 6 by 0.5, so a long entry shrinks to stay within
		// the clickable box.
		area.W = 6;
		area.H = 0.5f;

		MUI_InputText input = field.AddComponent<MUI_InputText>();
		input.textMesh = textMesh;
		input.passwordInput = passwordInput;
		field.SetActive(true);
		return input;
	}

	// clicks the middle of the field, types and presses Return
	static void TypeInto(MUI_InputText field, string typed)
	{
		Vector3 world = field.GetComponent<BoxCollider>().bounds.center;
		Camera cam = Camera.main;
		float aspect = (float)Screen.width / Screen.height;
		// Maps the world point to pixels for an orthographic camera, where the view is
		// 2*orthographicSize high and that times aspect wide. For example, with size 5 on an
		// 800×600 screen, Mail's centre y of 0.75 gives (0.75/10+0.5)*600 = 345.
		UnityHost.MoveMouse(((world.x - cam.transform.position.x) / (cam.orthographicSize * 2 * aspect) + 0.5f) * Screen.width,
			((world.y - cam.transform.position.y) / (cam.orthographicSize * 2) + 0.5f) * Screen.height);
		// Press and release happen on separate steps, so MUI_Input sees a button-down frame and
		// then a button-up frame. The mouse never moves, so drag stays false and Click is sent.
		UnityHost.PressMouse();
		UnityHost.Step();
		UnityHost.ReleaseMouse();
		UnityHost.Step(2);
		UnityHost.TypeText(typed);
		UnityHost.Step();
		UnityHost.PressKey(KeyCode.Return);
		UnityHost.Step(2);
	}

	static bool Run(CloudSave_ServerCoroutine coroutine)
	{
		coroutine.StartCoroutine(coroutine.Run());
		// Steps frames until the coroutine reports it is no longer running.
		UnityHost.StepUntil(() => !coroutine.IsRunning());
		Console.WriteLine(coroutine.GetCoroutineType() + ": " + (coroutine.GetResult() ? "succeeded" : "failed"));
		// The result is read before Destroy.
		bool result = coroutine.GetResult();
		coroutine.Destroy();
		return result;
	}
}

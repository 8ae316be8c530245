using UnityEngine;

/// <summary>
/// Keyboard whose key labels are TextMesh children named after their baseKeys character. Typing
/// goes into its own inputText, and the target field is written only on CloseKeyboard.
/// </summary>
public class MUI_ScreenKeyboard : MonoBehaviour
{
	// label shown to the user above the input field
	public TextMesh inputLabel;
	public MUI_InputText inputText;				// the input field
	public GameObject[] hideShowWindows;		// game objects which will be hided when keyboard is shown
	protected MUI_InputText fillInput;			// the input field which user wants to fill
	protected GameObject hideScreen;			// the screen to hide when keyboard is shown

	// key codes for buttons
	protected static char[] baseKeys = { 'q', 'w', 'e', 'r', 't', 'y', 'u', 'i', 'o', 'p', 'a', 's', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'z', 'x', 'c', 'v', 'b', 'n', 'm', '@', ' ', '.' };
	/// <summary>
	/// All four layouts are parallel to baseKeys: same length, and index i is the same physical
	/// key. The last three keys ('@', space, '.') are identical in every layout.
	/// </summary>
	protected static char[] shiftKeys = { 'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P', 'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 'Z', 'X', 'C', 'V', 'B', 'N', 'M', '@', ' ', '.' };
	protected static char[] sym1Keys = { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '_', '&', '%', '=', '+', '-', '*', '(', ')', '!', '?', '\'', '"', ':', ';', ',', '@', ' ', '.' };
	/// <summary>
	/// A space marks a slot with no symbol on this page; OnKeyPressed ignores presses on such
	/// slots.
	/// </summary>
	protected static char[] sym2Keys = { '#', '/', '\\', '[', ']', '{', '}', '<', '>', '|', '$', '~', '^', '`', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', '@', ' ', '.' };

	// keyboard state
	protected bool shiftMode = false;
	/// <summary>
	/// 0 = letters (shiftMode applies), 1 = first symbol page, 2 = second symbol page.
	/// </summary>
	protected int symMode = 0;

	// text components
	protected TextMesh[] textKeys;
	protected TextMesh textSHIFT;
	protected GameObject iconSHIFT;
	protected TextMesh textSYMBOLS;

	// set it to false if you don's use all letters
	protected bool errorMissingButtons = true;

	// flag whether we are initialized
	protected bool initialized = false;

	public virtual void Awake()
	{
	}

	public virtual void Destroy()
	{
	}

	/// <summary>
	/// Initialize
	/// </summary>
	protected void Initialize()
	{
		// Both Start and OnEnable call this, and OnEnable runs first, so the guard keeps the key
		// lookup to one pass.
		if (initialized)
		{
			return;
		}
		initialized = true;

		InitTextKeys();
		FillTextKeys();

		if (inputText != null)
		{
			inputText.SetIsInputOfScreenKeyboard(this);
		}
		else
		{
			Debug.LogError("inputText missing");
		}
	}

	public virtual void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Shows keyboard.
	/// </summary>
	/// <param name="_fillInput">Input field with the inputText</param>
	/// <param name="label">Label for the user</param>
	/// <param name="_hideScreen">Screen to hide when keyboard is shown</param>
	public void Show(MUI_InputText _fillInput, string label, GameObject _hideScreen)
	{
		// If the object was inactive, OnEnable runs inside this call, resetting the modes and
		// hiding hideShowWindows before the fields below are set.
		gameObject.SetActive(true);

		fillInput = _fillInput;
		hideScreen = _hideScreen;

		if (_fillInput != null)
		{
			inputText.passwordInput = _fillInput.passwordInput;
			inputText.text = _fillInput.text;
		}
		else
		{
			inputText.passwordInput = false;
			inputText.text = "";
		}
		if (inputLabel != null)
		{
			inputLabel.text = label;
		}
		inputText.SetKeyboardInputActive(true);
		if (hideScreen != null)
		{
			hideScreen.SetActive(false);
		}
	}

	/// <summary>
	/// Cancels keyboard.
	/// </summary>
	public void CancelKeyboard()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Closes keyboard.
	/// </summary>
	public virtual void CloseKeyboard()
	{
		if (hideScreen != null)
		{
			hideScreen.SetActive(true);
		}

		if (fillInput != null)
		{
			// Only leading and trailing line breaks are dropped, so an ENTER that reached the text
			// does not end up in the target field.
			fillInput.text = TrimEndLineCharacters(inputText.text);
		}

		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void OnEnable()
	{
		Initialize();

		// Every listed window stays hidden while the keyboard is active; OnDisable shows them
		// again.
		foreach (GameObject go in hideShowWindows) go.SetActive(false);

		shiftMode = false;
		symMode = 0;
		// Labels must be redrawn after the mode reset, or keys would still show the last layout
		// used.
		if (textKeys != null && textKeys.Length > 0)
		{
			FillTextKeys();
		}
	}

	public virtual void OnDisable()
	{
		// Both CancelKeyboard and CloseKeyboard end here. Cancel leaves fillInput untouched, but
		// hideScreen is still restored.
		inputText.SetKeyboardInputActive(false);
		if (hideScreen != null)
		{
			hideScreen.SetActive(true);
		}
		foreach (GameObject go in hideShowWindows) go.SetActive(true);
	}

	public virtual void OnInputEnter()
	{
		OnKeyPressed("ENTER");
	}

	public void OnKeyPressed(string skey)
	{
		if (skey == "SHIFT")
		{
			// On symbol pages SHIFT flips between page 1 and page 2 instead of changing case.
			if (symMode == 0)
			{
				// toggle text shift mode
				shiftMode = !shiftMode;
			}
			else if (symMode == 1)
			{
				// switch to other symbols mode
				symMode = 2;
			}
			else
			{
				// switch to other symbols mode
				symMode = 1;
			}
			FillTextKeys();
		}
		else if (skey == "SYMBOLS")
		{
			// switch to symbols mode
			if (symMode == 0)
			{
				symMode = 1;
			}
			else
			{
				symMode = 0;
			}
			FillTextKeys();
		}
		else if (skey == "BACKSPACE")
		{
			inputText.AddScreenKeyboardInput('\b');
		}
		else if (skey == "ENTER")
		{
			CloseKeyboard();
		}
		else
		{
			// look, it is key
			int keyIndex = FindKeyIndex(skey);
			if (keyIndex < 0)
			{
				Debug.LogError("Unknown key");
				return;
			}

			char c = GetCurrentKey(keyIndex);
			// Index 27 is the real space key, and it types a space in every layout.
			if (c == ' ' && baseKeys[keyIndex] != ' ')
			{
				// key is not printable on current key layout
				return;
			}

			inputText.AddScreenKeyboardInput(c);
		}
	}

	// Find child of parent object with specified name.
	// This method recursively underlying tree structure until it hit the first object with name(excluding root parent).
	protected GameObject FindObject(Transform parent, string name)
	{
		// Depth-first in child order; the first match wins, and parent itself is never compared.
		foreach (Transform t in parent)
		{
			if (t.name == name)
			{
				return t.gameObject;
			}
			GameObject res = FindObject(t, name);
			if (res != null)
			{
				return res;
			}
		}
		return null;
	}

	protected int FindKeyIndex(string skey)
	{
		if (skey.Length < 1)
		{
			return -1;
		}
		char c = skey[0];
		for (int i = 0; i < baseKeys.Length; ++i)
		{
			if (baseKeys[i] == c)
			{
				return i;
			}
		}
		return -1;
	}

	protected void InitTextKeys()
	{
		// Slots stay null when a button or its TextMesh is missing; FillTextKeys skips null slots.
		textKeys = new TextMesh[baseKeys.Length];
		GameObject go;
		TextMesh[] t;
		for (int i = 0; i < baseKeys.Length; ++i)
		{
			go = FindObject(transform, baseKeys[i].ToString());
			if (!go)
			{
				if (errorMissingButtons)
				{
					Debug.LogError("Can't find key button for key " + baseKeys[i].ToString());
				}
			}
			else
			{
				t = go.GetComponentsInChildren<TextMesh>(true);
				if (t.Length > 0)
				{
					textKeys[i] = t[0];
				}
			}
		}
		// special keys
		go = FindObject(transform, "SHIFT");
		if (go)
		{
			// Any child with a TextMesh becomes the label and any other child the icon; with
			// several, the last one visited wins.
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.GetComponent<TextMesh>())
				{
					textSHIFT = child.gameObject.GetComponent<TextMesh>();
				}
				else
				{
					iconSHIFT = child.gameObject;
				}
			}
		}
		else if (errorMissingButtons)
		{
			Debug.LogError("Can't find key button for key SHIFT");
		}

		go = FindObject(transform, "SYMBOLS");
		if (go)
		{
			t = go.GetComponentsInChildren<TextMesh>(true);
			if (t.Length > 0)
			{
				textSYMBOLS = t[0];
			}
		}
		else if (errorMissingButtons)
		{
			Debug.LogError("Can't find key button for key SYMBOLS");
		}
	}

	protected char GetCurrentKey(int i)
	{
		if (symMode == 2)
		{
			return sym2Keys[i];
		}
		else if (symMode == 1)
		{
			return sym1Keys[i];
		}
		else if (shiftMode)
		{
			return shiftKeys[i];
		}
		return baseKeys[i];
	}

	protected void FillTextKeys()
	{
		for (int i = 0; i < baseKeys.Length; ++i)
		{
			if (textKeys[i])
			{
				textKeys[i].text = GetCurrentKey(i).ToString();
			}
		}
		if (textSYMBOLS != null)
		{
			if (symMode != 0)
			{
				// The SYMBOLS key shows the layout it will switch to.
				textSYMBOLS.text = "aB";
			}
			else
			{
				textSYMBOLS.text = "#12";
			}
		}
		if (iconSHIFT != null)
		{
			if (symMode != 0)
			{
				iconSHIFT.SetActive(false);
			}
			else
			{
				iconSHIFT.SetActive(true);
			}
		}
		if (textSHIFT != null)
		{
			if (symMode == 1)
			{
				textSHIFT.gameObject.SetActive(true);
				// In symbol modes the SHIFT label names the other symbol page.
				textSHIFT.text = "#/";
			}
			else if (symMode == 2)
			{
				textSHIFT.gameObject.SetActive(true);
				textSHIFT.text = "12";
			}
			else
			{
				textSHIFT.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only '\r' and '\n' are stripped, and only at the ends. For example, "\nab\r\n" becomes "ab".
	/// Empty input returns empty.
	/// </summary>
	protected string TrimEndLineCharacters(string text)
	{
		// trim start of string
		while (text.Length > 0 && (text[0] == '\r' || text[0] == '\n')) text = text.Substring(1);

		// trim end of string
		while (text.Length > 0 && (text[text.Length-1] == '\r' || text[text.Length-1] == '\n')) text = text.Substring(0, text.Length-1);

		return text;
	}
}

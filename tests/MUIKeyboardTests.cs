/*
 * Checks the on-screen keyboard. The target's text is copied into the keyboard's own input field,
 * and key presses edit that copy. ENTER writes it back to the target, while CANCEL leaves the
 * target as it was. Keys are found by their object names, and their labels show which page is up:
 * small letters, capitals after SHIFT, or one of two symbol pages after SYMBOLS.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A screen with the target field (its box at y 0.5..1) and an inactive on-screen keyboard whose keys
// and SHIFT and SYMBOLS have TextMesh labels; SHIFT also has an icon.
public class MUIKeyboardTests : MUITestBase
{
	readonly MUI_ScreenKeyboard kb;
	readonly MUI_InputText target;
	readonly GameObject screen, icon;
	readonly Dictionary<string, TextMesh> labels = new Dictionary<string, TextMesh>();

	public MUIKeyboardTests()
	{
		screen = Obj("Screen", null, 0, 0);
		target = Field(Obj("Fields", screen, 0, 0), "Target", 1);
		// Obj leaves every parentless object inactive and only the screen is activated below, so
		// the keyboard stays hidden until shown.
		GameObject k = Obj("Keyboard", null, 0, -3);
		foreach (string key in "qwertyuiopasdfghjklzxcvbnm@ .".Select(c => c.ToString()).Concat(new[] { "SHIFT", "SYMBOLS" }))
		{
			labels[key] = Obj("Label", Obj(key, k, 0, 0), 0, 0).AddComponent<TextMesh>();
		}
		// The icon is a child of the SHIFT key, beside its label.
		icon = Obj("Icon", labels["SHIFT"].transform.parent.gameObject, 0, 0);
		kb = k.AddComponent<MUI_ScreenKeyboard>();
		kb.inputText = Field(k, "Input", 0);
		kb.inputLabel = Obj("Title", k, 0, 0).AddComponent<TextMesh>();
		screen.SetActive(true);
		UnityHost.Step();
	}

	void Press(string key)
	{
		kb.OnKeyPressed(key);
		UnityHost.Step();
	}

	[Fact]
	public void ShowTypeWithShiftAndSymbolsThenEnterWritesTheField()
	{
		target.text = "ab";
		MUI_Show_ScreenKeyboard show = Obj("Show", screen, 0, 0).AddComponent<MUI_Show_ScreenKeyboard>();
		show.screenKeyboard = kb;
		show.inputText = target;
		show.label = "Mail";
		show.hideScreen = screen;
		show.Click();
		Assert.False(screen.activeSelf);
		Assert.Equal("Mail", kb.inputLabel.text);
		// Showing copies the target's text into the keyboard's field and hides the screen given as
		// hideScreen.
		Assert.Equal("ab", kb.inputText.text);
		Press("q");
		Press("SHIFT");
		Assert.Equal("W", labels["w"].text);
		Press("w");
		Press("SYMBOLS");
		Press("q");
		// Traced: q, then SHIFT makes w a W, then SYMBOLS turns the q key into 1.
		Assert.Equal("abqW1", kb.inputText.text);
		Press("BACKSPACE");
		// BACKSPACE edits only the keyboard's copy; the target still holds ab until ENTER.
		Assert.Equal("ab", target.text);
		// ENTER writes the copy back to the target, shows the hidden screen again and deactivates
		// the keyboard.
		kb.OnKeyPressed("ENTER");
		Assert.Equal("abqW", target.text);
		Assert.True(screen.activeSelf);
		Assert.False(kb.gameObject.activeSelf);
	}

	[Fact]
	public void SymbolPagesRelabelTheKeysAndSkipEmptySlots()
	{
		kb.Show(target, "", null);
		Press("SYMBOLS");
		Assert.Equal(new[] { "1", "aB", "#/" }, new[] { labels["q"].text, labels["SYMBOLS"].text, labels["SHIFT"].text });
		// On the symbol page the SHIFT key shows a text label instead of its icon.
		Assert.False(icon.activeSelf);
		Press("SHIFT");
		Assert.Equal(new[] { "#", "12" }, new[] { labels["q"].text, labels["SHIFT"].text });
		Press("q");
		// g has nothing on the second symbol page, so it adds no character.
		Press("g");
		Press("SYMBOLS");
		// Back on letters, the SYMBOLS key names both symbol pages and SHIFT shows its icon again.
		Assert.Equal(new[] { "q", "#12" }, new[] { labels["q"].text, labels["SYMBOLS"].text });
		Assert.True(icon.activeSelf && !labels["SHIFT"].gameObject.activeSelf);
		Press(" ");
		Press("q");
		Assert.Equal("# q", kb.inputText.text);
	}

	[Fact]
	public void CancelLeavesTheFieldAndShowsTheHiddenWindowsAgain()
	{
		target.text = "ab";
		GameObject window = Obj("Window", screen, 0, 0);
		kb.hideShowWindows = new[] { window };
		kb.Show(target, "", screen);
		// Show hides each window listed in hideShowWindows.
		Assert.False(window.activeSelf);
		Press("z");
		Press("SHIFT");
		kb.CancelKeyboard();
		// Cancel keeps the target at ab despite the typed z.
		Assert.Equal("ab", target.text);
		Assert.True(screen.activeSelf && window.activeSelf);
		Assert.False(kb.gameObject.activeSelf);
		// opened again, it starts on small letters
		kb.Show(target, "", null);
		Assert.Equal("q", labels["q"].text);
	}

	[Fact]
	public void OnlySoftwareKeyboardFieldOpensTheKeyboardWhenClicked()
	{
		UnityHost.SetTouchScreenKeyboardSupported(true);
		// With only the software keyboard, a click on the field opens the on-screen keyboard
		// instead of editing the field directly.
		target.onlySoftwareKeyboard = true;
		MUI_Show_ScreenKeyboard show = Obj("Show", target.gameObject, 0, 0).AddComponent<MUI_Show_ScreenKeyboard>();
		show.screenKeyboard = kb;
		show.inputText = target;
		Click(0, 0.75f);
		Assert.True(kb.gameObject.activeSelf);
		Type("x");
		Press("q");
		// Neither the typed x nor the pressed q reaches the target before ENTER.
		Assert.Equal("", target.text);
		kb.OnKeyPressed("ENTER");
		Assert.Equal("q", target.text);
		UnityHost.SetTouchScreenKeyboardSupported(false);
	}
}

/*
 * Drives two text fields through the shared scene helpers. Clicks pick a field by its box, and
 * Type and Key step the engine once after each input. Assertions read both the stored text and
 * what the TextMesh shows. The tests cover editing keys, Tab hand-over, password bullets and a
 * long text scrolled inside the 6-wide area. They also cover ending by a click elsewhere, the
 * empty-text tip, and the device keyboard path.
 */
using UnityEngine;
using Xunit;

// Two fields, A (its box at y 0.5..1) and B (y -1.5..-1), under Form/Fields.
public class MUIInputTextTests : MUITestBase
{
	readonly MUI_InputText a, b;
	readonly GameObject form;

	public MUIInputTextTests()
	{
		form = Obj("Form", null, 0, 0);
		GameObject fields = Obj("Fields", form, 0, 0);
		a = Field(fields, "A", 1);
		b = Field(fields, "B", -1);
		// Form is the only inactive root; activating it after both fields are built lets their
		// components wake with every field already set.
		form.SetActive(true);
		UnityHost.Step();
	}

	[Fact]
	public void ClickTypeEditWithKeysAndPasteThenReturnEnds()
	{
		GUIUtility.systemCopyBuffer = "12";
		// 0.75 lies inside A's box, so this click starts editing A.
		Click(0, 0.75f);
		Type("hello");
		Key(KeyCode.Backspace);
		Key(KeyCode.LeftArrow);
		Key(KeyCode.LeftArrow);
		Key(KeyCode.RightArrow);
		Type("X");
		Key(KeyCode.Delete);
		Key(KeyCode.Home);
		Type("A");
		Key(KeyCode.End);
		// Insert pastes the copy buffer 12 at the cursor. Traced: hello, then Backspace gives
		// hell, two Lefts and a Right put the cursor after hel, X and Delete give helX, and Home
		// plus A gives AhelX.
		Key(KeyCode.Insert);
		Assert.Equal("AhelX12", a.text);
		// Once Return ends editing, z is dropped and the TextMesh keeps the final text.
		Key(KeyCode.Return);
		Type("z");
		Assert.Equal("AhelX12", a.text);
		Assert.Equal("AhelX12", a.textMesh.text);
	}

	[Fact]
	public void TabMovesTheEditingToTheNextField()
	{
		Click(0, 0.75f);
		Type("a");
		Key(KeyCode.Tab);
		// Eight extra frames pass before typing, so the hand-over to B is complete when b arrives.
		UnityHost.Step(8);
		Type("b");
		Assert.Equal("a", a.text);
		Assert.Equal("b", b.text);
	}

	[Fact]
	public void PasswordShowsBulletsAndKeepsThePlainText()
	{
		a.passwordInput = true;
		Click(0, 0.75f);
		Type("abc");
		Assert.Equal("abc", a.text);
		// Only the shown text is masked; text keeps the plain value.
		Assert.Equal("•••", a.textMesh.text);
	}

	[Fact]
	public void ALongTextShowsTheFieldWidthEndingAtTheCursor()
	{
		string s = "abcdefghijklmnopqrstuvwxyz0123";
		Click(0, 0.75f);
		Type(s);
		// 24 characters of 0.25 fill the 6 wide field
		Assert.Equal(s.Substring(6), a.textMesh.text);
		Key(KeyCode.Home);
		// Home moves the cursor to the start, so the shown window slides back to the first 24
		// characters.
		Assert.Equal(s.Substring(0, 24), a.textMesh.text);
		Key(KeyCode.End);
		// a click 0.1 into the field, short of the first shown character's middle
		Click(-2.9f, 0.75f);
		Type("X");
		// The cursor lands before s[6], the first shown character, so X goes in at index 6.
		s = s.Insert(6, "X");
		Assert.Equal(s, a.text);
		// ended (on the frame after Return), it shows the start
		Key(KeyCode.End);
		Key(KeyCode.Return);
		UnityHost.Step();
		Assert.Equal(s.Substring(0, 24), a.textMesh.text);
	}

	[Fact]
	public void AClickInTheFieldPlacesTheCursorAndOneElsewhereEndsEditingAfterThreeFrames()
	{
		Click(0, 0.75f);
		Type("abcdef");
		// 0.4 from the text's start: past the second character's middle
		Click(-2.6f, 0.75f);
		// The second character spans 0.25 to 0.5, so the cursor sits at index 2 and X goes between
		// b and c.
		Type("X");
		Assert.Equal("abXcdef", a.text);
		// Editing does not end at once: Y, typed right after this click elsewhere, still lands in
		// A.
		Click(0, 4);
		Type("Y");
		Assert.Equal("abXYcdef", a.text);
		// Four more frames let the ending take effect, so Z after the next outside click is
		// dropped.
		UnityHost.Step(4);
		Click(0, 4);
		Type("Z");
		Assert.Equal("abXYcdef", a.text);
	}

	[Fact]
	public void TheEmptyTextTipShowsOnlyWhileTheTextIsEmpty()
	{
		GameObject tip = Obj("Tip", form, 0, 0);
		a.emptyTextTip = tip.AddComponent<TextMesh>();
		Click(0, 0.75f);
		Type("a");
		// The tip hides once a character is typed and returns when Backspace empties the text.
		Assert.False(tip.activeSelf);
		Key(KeyCode.Backspace);
		Assert.True(tip.activeSelf);
	}

	// on a device with its own keyboard: the field waits 0.3 s after opening it before it hands the
	// keyboard its text
	static TouchScreenKeyboard OpenTouchKeyboard()
	{
		UnityHost.SetTouchScreenKeyboardSupported(true);
		Click(0, 0.75f);
		// Twenty frames are stepped so the wait is over and the keyboard exists when it is
		// returned.
		UnityHost.Step(20);
		return UnityHost.TouchKeyboard;
	}

	[Fact]
	public void TheDeviceKeyboardOpensWithTheTextAndItsTextIsTakenOnDoneNotOnCancel()
	{
		Obj("Game", form, 0, 0).AddComponent<CloudSave_GameInterface>();
		a.emailInput = true;
		a.touchScreenKbdPlaceholderText = "Mail";
		a.text = "me";
		TouchScreenKeyboard keyboard = OpenTouchKeyboard();
		Assert.Equal("me", keyboard.text);
		// emailInput picks the email keyboard type; password is off, so the keyboard is not secure
		// and its input line stays visible.
		Assert.Equal(TouchScreenKeyboardType.EmailAddress, keyboard.type);
		Assert.False(keyboard.secure);
		Assert.Equal("Mail", keyboard.placeholder);
		Assert.False(TouchScreenKeyboard.hideInput);
		UnityHost.TypeOnTouchKeyboard("@x.org");
		UnityHost.Step();
		// While the keyboard is open its typing does not reach the field; Done copies it in and
		// the keyboard is gone.
		Assert.Equal("me", a.text);
		UnityHost.CloseTouchKeyboard(true);
		UnityHost.Step();
		Assert.Equal("me@x.org", a.text);
		Assert.Null(UnityHost.TouchKeyboard);
		OpenTouchKeyboard();
		UnityHost.TypeOnTouchKeyboard("z");
		UnityHost.CloseTouchKeyboard(false);
		UnityHost.Step();
		// Cancel drops the typed z, leaving the text as it was.
		Assert.Equal("me@x.org", a.text);

		// B opened within A's wait closes A's keyboard; A just ends
		Click(0, 0.75f);
		Click(0, -1.25f);
		UnityHost.Step(20);
		// After the wait the open keyboard is B's, so its Done writes b to B only.
		UnityHost.TypeOnTouchKeyboard("b");
		UnityHost.CloseTouchKeyboard(true);
		UnityHost.Step();
		Assert.Equal("me@x.org", a.text);
		Assert.Equal("b", b.text);
	}

	[Fact]
	public void WithHiddenInputTheFieldFollowsTheDeviceKeyboardAndCancelPutsBackTheOldText()
	{
		a.hideTouchScreenKbdInput = true;
		a.passwordInput = true;
		a.text = "ab";
		TouchScreenKeyboard keyboard = OpenTouchKeyboard();
		Assert.True(TouchScreenKeyboard.hideInput);
		Assert.True(keyboard.secure);
		UnityHost.TypeOnTouchKeyboard("cd");
		UnityHost.Step();
		// With hidden input each keyboard change is copied into the field at once, shown as
		// bullets since it is a password.
		Assert.Equal("abcd", a.text);
		Assert.Equal("••••", a.textMesh.text);
		UnityHost.CloseTouchKeyboard(false);
		UnityHost.Step();
		// Cancel restores the text held when the keyboard opened.
		Assert.Equal("ab", a.text);
		Assert.Null(UnityHost.TouchKeyboard);
	}
}

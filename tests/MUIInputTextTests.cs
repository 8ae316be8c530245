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
		form.SetActive(true);
		UnityHost.Step();
	}

	[Fact]
	public void ClickTypeEditWithKeysAndPasteThenReturnEnds()
	{
		GUIUtility.systemCopyBuffer = "12";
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
		Key(KeyCode.Insert);
		Assert.Equal("AhelX12", a.text);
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
		Assert.Equal(s.Substring(0, 24), a.textMesh.text);
		Key(KeyCode.End);
		// a click 0.1 into the field, short of the first shown character's middle
		Click(-2.9f, 0.75f);
		Type("X");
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
		Type("X");
		Assert.Equal("abXcdef", a.text);
		Click(0, 4);
		Type("Y");
		Assert.Equal("abXYcdef", a.text);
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
		Assert.False(tip.activeSelf);
		Key(KeyCode.Backspace);
		Assert.True(tip.activeSelf);
	}
}

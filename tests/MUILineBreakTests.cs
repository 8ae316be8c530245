/*
 * Checks text wrapping. Each paragraph is made under an inactive root, so wrapping happens when
 * Wrap activates it and steps a frame. Widths are in world units, so characters per line follow
 * from the characterSize noted below. Further tests cover removing breaks, justifying, a text area
 * shrinking the text, and telling a clipped scroll about the new size.
 */
using UnityEngine;
using Xunit;

// Characters of characterSize 1 are 0.5 wide: a width of 5 holds 10.
public class MUILineBreakTests : MUITestBase
{
	const string Fox = "the quick brown fox jumps over the lazy dog";
	readonly GameObject root;

	public MUILineBreakTests()
	{
		root = Obj("Root", null, 0, 0);
	}

	static MUI_setup_LineBreak Para(GameObject parent, string text, float width)
	{
		MUI_setup_LineBreak lb = Obj("Para", parent, 0, 0).AddComponent<MUI_setup_LineBreak>();
		lb.GetComponent<TextMesh>().text = text;
		lb.wantedWidth = width;
		return lb;
	}

	static string Text(Component c) => c.GetComponent<TextMesh>().text;

	void Wrap()
	{
		root.SetActive(true);
		UnityHost.Step();
	}

	[Fact]
	public void ALongTextIsWrappedToTheWidth()
	{
		MUI_setup_LineBreak lb = Para(root, Fox, 5);
		TextMesh probe = Obj("Probe", root, 0, 0).AddComponent<TextMesh>();
		Wrap();
		// At 10 characters a line, each line takes the words that fit; jumps over fills all 10.
		Assert.Equal("the quick\nbrown fox\njumps over\nthe lazy\ndog", Text(lb));
		foreach (string line in Text(lb).Split('\n'))
		{
			probe.text = line;
			// A probe TextMesh measures each line to confirm its rendered width stays within 5.
			Assert.True(probe.GetComponent<Renderer>().bounds.size.x <= 5);
		}
		Assert.True(lb.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void RemovingLineBreaksJoinsAllOrOnlyTheLoneOnes()
	{
		MUI_setup_LineBreak all = Para(root, "Title\nb\nc\n\nd", 100);
		all.removeLineBreaks = true;
		MUI_setup_LineBreak lone = Para(root, "a\nb\n\nc", 100);
		lone.removeSingleLineBreaks = true;
		lone.leaveFirstNbreaks = 0;
		Wrap();
		// Joining all breaks keeps the first one, after Title, and joins the double break before d
		// too; joining only lone breaks with leaveFirstNbreaks 0 keeps the blank line.
		Assert.Equal("Title\nb c d", Text(all));
		Assert.Equal("a b\n\nc", Text(lone));
	}

	[Fact]
	public void JustifyPadsAllButTheLastLineOfAParagraph()
	{
		MUI_setup_LineBreak lb = Para(root, "aa bb cc dd ee\nff gg", 5);
		lb.justifyLines = true;
		Wrap();
		// aa bb cc is 8 characters, so two spaces pad it to 10, one per gap; dd ee and ff gg end
		// their paragraphs and stay unpadded.
		Assert.Equal("aa  bb  cc\ndd ee\nff gg", Text(lb));
	}

	[Fact]
	public void TheTextAreaShrinksATallWrappedText()
	{
		MUI_setup_TextArea area = Para(root, Fox, 5).gameObject.AddComponent<MUI_setup_TextArea>();
		area.W = 100;
		area.H = 2;
		Wrap();
		// five lines in a height of 2
		Assert.Equal(0.4f, area.GetComponent<TextMesh>().characterSize, 4);
	}

	[Fact]
	public void ARewrappedTextTellsItsClippedScroll()
	{
		MUI_ClippedScroll scroll = Clipped(false);
		MUI_setup_LineBreak lb = Para(container, "short", 4);
		lb.transform.localPosition = new Vector3(-2, 2, 0);
		UnityHost.Step();
		// Placed at the clip's top-left corner, short fits in the 4x4 clip, so nothing is clipped
		// yet.
		Assert.False(scroll.HaveClippedContents());
		lb.GetComponent<TextMesh>().text = Fox + " " + Fox;
		lb.TextChanged();
		UnityHost.Step();
		// The doubled text wraps into many 8-character lines, past the clip's height of 4, and
		// TextChanged lets the scroll see it.
		Assert.True(scroll.HaveClippedContents());

		// a text that wraps in OnEnable, beside a text area, tells the scroll of that first wrap
		lb.GetComponent<TextMesh>().text = "short";
		lb.TextChanged();
		UnityHost.Step();
		MUI_setup_LineBreak chained = Para(container, Fox + " " + Fox, 4);
		chained.gameObject.SetActive(false);
		chained.updateOnEnable = true;
		MUI_setup_TextArea area = chained.gameObject.AddComponent<MUI_setup_TextArea>();
		area.W = area.H = 100;
		chained.transform.localPosition = new Vector3(-2, 2, 0);
		UnityHost.Step();
		Assert.False(scroll.HaveClippedContents());
		chained.gameObject.SetActive(true);
		UnityHost.Step();
		// Only the wrap on activation, not the earlier frame, tells the scroll about the long
		// text.
		Assert.True(scroll.HaveClippedContents());
	}
}

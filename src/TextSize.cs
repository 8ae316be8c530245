using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Breaks a TextMesh's text into lines no wider than a width. Characters are measured through the
/// TextMesh's renderer bounds, as MUI_InputText does, and the widths are cached.
/// </summary>
public class TextSize
{
	public TextSize(TextMesh tm)
	{
		textMesh = tm;
		renderer = tm.GetComponent<Renderer>();
	}

	public void FitToWidth(float wantedWidth, bool removeLineBreaks, bool removeSingleLineBreaks, int leaveFirstNbreaks, bool justifyLines)
	{
		FitToWidth(wantedWidth, removeLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks, justifyLines, false);
	}

	/// <summary>
	/// scaleChanged drops the cached widths, so every character is measured again.
	/// </summary>
	public void FitToWidth(float wantedWidth, bool removeLineBreaks, bool removeSingleLineBreaks, int leaveFirstNbreaks, bool justifyLines, bool scaleChanged)
	{
		if (scaleChanged)
		{
			dictCharWidth.Clear();
		}

		string text = RemoveLineBreaks(textMesh.text, removeLineBreaks && !MUI_setup_LineBreak.dontRemoveLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks);

		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n'))
		{
			List<string> paragraphLines = WrapParagraph(paragraph, wantedWidth);
			for (int i = 0; i < paragraphLines.Count; i++)
			{
				// the last line of a paragraph is never justified
				bool justify = justifyLines && i < paragraphLines.Count - 1;
				lines.Add(justify ? Justify(paragraphLines[i], wantedWidth) : paragraphLines[i]);
			}
		}

		textMesh.text = string.Join("\n", lines.ToArray());
	}

	/// <summary>
	/// The first leaveFirstNbreaks line breaks stay. After them, removeLineBreaks turns every line
	/// break into a space; removeSingleLineBreaks turns only a lone one into a space, so the empty
	/// line between paragraphs stays.
	/// </summary>
	protected string RemoveLineBreaks(string text, bool removeLineBreaks, bool removeSingleLineBreaks, int leaveFirstNbreaks)
	{
		if (!removeLineBreaks && !removeSingleLineBreaks)
		{
			return text;
		}

		text = text.Replace("\r\n", "\n");
		char[] chars = text.ToCharArray();
		int breaks = 0;
		for (int i = 0; i < chars.Length; i++)
		{
			if (text[i] != '\n')
			{
				continue;
			}
			breaks++;
			if (breaks <= leaveFirstNbreaks)
			{
				continue;
			}
			bool single = (i == 0 || text[i - 1] != '\n') && (i == text.Length - 1 || text[i + 1] != '\n');
			if (removeLineBreaks || single)
			{
				chars[i] = ' ';
			}
		}
		return new string(chars);
	}

	/// <summary>
	/// Fills each line with words while they fit; a word wider than the width gets a line of its
	/// own.
	/// </summary>
	protected List<string> WrapParagraph(string paragraph, float wantedWidth)
	{
		List<string> lines = new List<string>();
		string line = "";
		foreach (string word in paragraph.Split(' '))
		{
			if (word.Length == 0)
			{
				continue;
			}
			string longer = line.Length == 0 ? word : line + " " + word;
			if (line.Length > 0 && GetTextWidth(longer) > wantedWidth)
			{
				lines.Add(line);
				line = word;
			}
			else
			{
				line = longer;
			}
		}
		lines.Add(line);
		return lines;
	}

	/// <summary>
	/// Adds spaces between the words, one gap after another from the left, up to the width.
	/// </summary>
	protected string Justify(string line, float wantedWidth)
	{
		List<string> words = new List<string>(line.Split(' '));
		if (words.Count < 2)
		{
			return line;
		}

		string[] gaps = new string[words.Count - 1];
		for (int i = 0; i < gaps.Length; i++)
		{
			gaps[i] = " ";
		}

		float width = GetTextWidth(line);
		float spaceWidth = GetCharWidth(' ');
		for (int i = 0; spaceWidth > 0 && width + spaceWidth <= wantedWidth; i = (i + 1) % gaps.Length)
		{
			gaps[i] += " ";
			width += spaceWidth;
		}

		string justified = words[0];
		for (int i = 0; i < gaps.Length; i++)
		{
			justified += gaps[i] + words[i + 1];
		}
		return justified;
	}

	protected float GetTextWidth(string txt)
	{
		float width = 0;
		for (int i = 0; i < txt.Length; i++)
		{
			width += GetCharWidth(txt[i]);
		}
		return width;
	}

	/// <summary>
	/// Measures on the TextMesh itself, then puts its text back. A lone space has no glyph, so it is
	/// measured as "a a" minus two "a".
	/// </summary>
	protected float GetCharWidth(char c)
	{
		if (dictCharWidth.ContainsKey(c))
		{
			return (float)dictCharWidth[c];
		}

		string oldText = textMesh.text;
		float charWidth;
		if (c == ' ')
		{
			textMesh.text = "a";
			float a = renderer.bounds.size.x;
			textMesh.text = "a a";
			charWidth = renderer.bounds.size.x - 2 * a;
		}
		else
		{
			textMesh.text = c.ToString();
			charWidth = renderer.bounds.size.x;
		}
		textMesh.text = oldText;

		dictCharWidth.Add(c, charWidth);
		return charWidth;
	}

	protected TextMesh textMesh;
	protected Renderer renderer;
	protected Hashtable dictCharWidth = new Hashtable();
}

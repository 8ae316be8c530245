using System;
using System.IO;
using UnityEngine;
using Xunit;

// A fresh scene for each MUI test: the camera at z=-10, then the MUI_Input, then what is tested.
public abstract class MUITestBase : IDisposable
{
	static readonly TextWriter stderr = Console.Error;
	// the engine's log: an error or a swallowed exception fails the test
	readonly StringWriter log = new StringWriter();
	protected GameObject container, bar;

	protected MUITestBase()
	{
		UnityHost.Reset();
		Console.SetError(log);
		UnityHost.SetScreenSize(1024, 768);
		UnityHost.SetTouchScreenKeyboardSupported(false);
		GUIUtility.systemCopyBuffer = "";
		MUI_Input.draggingItem = MUI_Input.drag = false;
		MUI_data.scale = 1;
		GameObject cam = new GameObject("Camera");
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		new GameObject("MUI_Input").AddComponent<MUI_Input>();
	}

	public void Dispose()
	{
		UnityHost.SetTouchScreenKeyboardSupported(false);
		UnityHost.Reset();
		Console.SetError(stderr);
		Assert.Equal("", log.ToString());
	}

	// a root starts inactive, so its behaviours get their fields before they wake
	protected static GameObject Obj(string name, GameObject parent, float x, float y, float sx = 1, float sy = 1)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
		{
			go.SetActive(false);
		}
		else
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(sx, sy, 1);
		return go;
	}

	protected static GameObject Quad(string name, GameObject parent, float x, float y, float sx, float sy, bool box = false)
	{
		GameObject go = Obj(name, parent, x, y, sx, sy);
		go.AddComponent<MeshRenderer>();
		if (box)
		{
			go.AddComponent<BoxCollider>();
		}
		return go;
	}

	// a field as in the example: the box on the field, the TextMesh (0.25 a character) and a text
	// area 6 wide on its child; parent must be inactive
	protected static MUI_InputText Field(GameObject parent, string name, float y)
	{
		GameObject field = Obj(name, parent, -3, y);
		BoxCollider box = field.AddComponent<BoxCollider>();
		box.center = new Vector3(3, -0.25f, 0);
		box.size = new Vector3(6, 0.5f, 1);
		GameObject text = Obj("Text", field, 0, 0);
		TextMesh textMesh = text.AddComponent<TextMesh>();
		textMesh.characterSize = 0.5f;
		text.AddComponent<MUI_setup_TextArea>().W = 6;
		MUI_InputText input = field.AddComponent<MUI_InputText>();
		input.textMesh = textMesh;
		return input;
	}

	protected static void Type(string typed)
	{
		UnityHost.TypeText(typed);
		UnityHost.Step();
	}

	protected static void Key(KeyCode key)
	{
		UnityHost.PressKey(key);
		UnityHost.Step();
	}

	protected static float Clip(GameObject go, string side) => go.GetComponent<Renderer>().material.GetFloat("_Clip" + side);

	// pixels of a world point on the 1024x768 screen: 10 world units are 768 pixels
	protected static Vector2 Px(float wx, float wy) => new Vector2(512 + wx * 76.8f, 384 + wy * 76.8f);

	// presses at a world point, moves the held pointer by dx,dy world units, releases
	protected static void Drag(float wx, float wy, float dx, float dy)
	{
		Vector2 p = Px(wx, wy);
		UnityHost.MoveMouse(p.x, p.y);
		UnityHost.PressMouse();
		UnityHost.Step();
		UnityHost.MoveMouse(p.x + dx * 76.8f, p.y + dy * 76.8f);
		UnityHost.Step();
		UnityHost.ReleaseMouse();
		UnityHost.Step();
	}

	protected static void Click(float wx, float wy) => Drag(wx, wy, 0, 0);

	// a 4x4 clip at the origin with a vertical bar; items: content 3 wide from y=2 down to y=-6 with
	// boxes inside the clip, across its bottom edge and past it
	protected MUI_ClippedScroll Clipped(bool items = true)
	{
		GameObject root = Obj("Scroll", null, 0, 0);
		container = Obj("Container", root, 0, 0);
		if (items)
		{
			Quad("Back", container, 0, -2, 3, 8);
			Quad("In", container, 0, 1, 1, 1, true);
			Quad("Across", container, 0, -2, 1, 1, true);
			Quad("Out", container, 0, -4, 1, 1, true);
		}
		bar = Obj("Bar", root, 1.8f, 0, 0.2f, 4);
		bar.AddComponent<BoxCollider>();
		bar.AddComponent<MUI_ClippedScroll_Bar>();
		MUI_ClippedScroll scroll = root.AddComponent<MUI_ClippedScroll>();
		scroll.scrollSize = new Vector2(4, 4);
		scroll.container = container;
		scroll.scrollbarVert = bar;
		root.SetActive(true);
		UnityHost.Step();
		return scroll;
	}

	// Clipped's items in the order it makes them: Back, In, Across, Out
	protected GameObject Item(string name) => container.transform.GetChild("BIAO".IndexOf(name[0])).gameObject;
}

public class MUIClippedScrollTests : MUITestBase
{
	float Y() => container.transform.localPosition.y;

	BoxCollider Box(string name) => Item(name).GetComponent<BoxCollider>();

	[Fact]
	public void DragWheelAndBarMoveTheContentWhoseBoxesAndMaterialsFollowTheClip()
	{
		Clipped();
		GameObject back = Item("Back");
		Assert.Equal(new[] { -2f, 2f, -2f, 2f }, new[] { Clip(back, "MinX"), Clip(back, "MaxX"), Clip(back, "MinY"), Clip(back, "MaxY") });
		Assert.True(Box("In").enabled && Box("In").size.y == 1 && Box("Across").enabled && !Box("Out").enabled);
		Assert.Equal(0.5f, Box("Across").size.y, 4);
		Assert.Equal(0.25f, Box("Across").center.y, 4);

		Drag(0, 0, 0, 2);
		Assert.Equal(2, Y(), 3);
		Assert.True(Box("Out").enabled);
		Assert.Equal(1, Box("Across").size.y, 4);
		// the range ends where the content's bottom (-6, less a 0.1 margin) meets the clip's (-2)
		Drag(0, 0, 0, 4);
		Assert.Equal(4.1f, Y(), 3);
		UnityHost.TurnWheel(0.4f);
		UnityHost.Step();
		Assert.Equal(2.1f, Y(), 3);

		// the bar, 4 × 4/8.1 long, travels 4 - 16/8.1 over the 4.1 range, the other way round
		Drag(1.8f, bar.transform.position.y, 0, 0.5f);
		Assert.Equal(2.1f - 0.5f * 4.1f / (4 - 16 / 8.1f), Y(), 3);
	}

	[Fact]
	public void ContentsChangedRecomputesAndResetPositionGoesToTheTop()
	{
		MUI_ClippedScroll scroll = Clipped();
		GameObject low = Quad("Low", container, 0, -9, 1, 1);
		UnityHost.Step();
		Assert.False(low.GetComponent<Renderer>().material.HasProperty("_ClipMinY"));
		scroll.ContentsChanged();
		UnityHost.Step();
		Assert.Equal(-2, Clip(low, "MinY"));
		UnityHost.TurnWheel(-10);
		UnityHost.Step();
		Assert.Equal(7.6f, Y(), 3);
		scroll.ResetPosition();
		Assert.Equal(0, Y());
	}

	[Fact]
	public void AutoAdjustToContentsFitsScrollAndBackgroundToTheContentKeepingTheTop()
	{
		MUI_ClippedScroll scroll = Clipped();
		GameObject bkg = Quad("Bkg", null, 0, 0, 4, 4);
		bkg.SetActive(true);
		scroll.clipBkgToScreen = bkg;
		foreach (string name in new[] { "Back", "Across", "Out" })
		{
			Item(name).SetActive(false);
		}
		Item("In").transform.localPosition = new Vector3(0, 1.5f, 0);
		scroll.AutoAdjustToContents();
		UnityHost.Step();
		// content 1 high from the top (2) plus the 0.1 margin
		Assert.Equal(1.1f, scroll.scrollSize.y, 3);
		Assert.Equal(1.1f, bkg.transform.localScale.y, 3);
		Assert.Equal(1.5f, Item("In").transform.position.y, 3);
		Assert.Equal(0.9f, Clip(Item("In"), "MinY"), 3);
		Assert.Equal(2, Clip(Item("In"), "MaxY"), 3);

		// after changes it adjusts again
		Item("Across").SetActive(true);
		scroll.ContentsChanged();
		UnityHost.Step();
		Assert.Equal(4.6f, scroll.scrollSize.y, 3);
		Assert.Equal(-2.6f, Clip(Item("In"), "MinY"), 3);
	}

	[Fact]
	public void ClipBackgroundReachingBelowTheScreenIsCutAtItsBottomMargin()
	{
		GameObject bkg = Quad("Bkg", null, 0, -2, 4, 8);
		bkg.SetActive(true);
		GameObject root = Obj("Scroll", null, 0, -2);
		container = Obj("Container", root, 0, 0);
		GameObject item = Quad("Item", container, 0, 1, 1, 1);
		MUI_ClippedScroll scroll = root.AddComponent<MUI_ClippedScroll>();
		scroll.scrollSize = new Vector2(4, 8);
		scroll.container = container;
		scroll.clipBkgToScreen = bkg;
		root.SetActive(true);
		UnityHost.Step();
		// the screen's bottom is at -5, the margin 0.2; the top stays at 2
		Assert.Equal(-4.8f, bkg.GetComponent<Renderer>().bounds.min.y, 3);
		Assert.Equal(2, bkg.GetComponent<Renderer>().bounds.max.y, 3);
		Assert.Equal(-4.8f, Clip(item, "MinY"), 3);
		Assert.Equal(-1, item.transform.position.y, 3);
	}

	[Fact]
	public void FreezeScrollAndBoundaryStopTheDragAndGetActiveScrollFindsTheScrollUnderThePoint()
	{
		MUI_ClippedScroll scroll = Clipped();
		scroll.FreezeScroll(true);
		Drag(0, 0, 0, 2);
		UnityHost.TurnWheel(-1);
		UnityHost.Step();
		Assert.Equal(0, Y());

		scroll.FreezeScroll(false);
		scroll.useBoundary = true;
		Assert.Same(scroll, MUI_ClippedScroll.GetActiveScroll(Px(0, 0)));
		Assert.Null(MUI_ClippedScroll.GetActiveScroll(Px(3, 0)));
		Drag(3, 0, 0, 2);
		Assert.Equal(0, Y());
		Drag(0, 0, 0, 2);
		Assert.Equal(2, Y(), 3);
		// the last enabled scroll that has something to scroll wins
		MUI_ClippedScroll later = Clipped();
		Clipped(false);
		Assert.Same(later, MUI_ClippedScroll.GetActiveScroll(Px(0, 0)));
	}

	[Fact]
	public void UpdateMaterialsForObjectsWithoutScrollOpensAWideClipDownToAScroll()
	{
		GameObject a = Quad("A", null, 3, 1, 1, 1);
		GameObject b = Quad("B", a, 1, 0, 1, 1);
		GameObject c = Quad("C", a, 0, 0, 1, 1);
		GameObject s = Quad("S", a, 0, 0, 1, 1);
		s.AddComponent<MUI_ClippedScroll>();
		GameObject d = Quad("D", s, 0, 0, 1, 1);
		foreach (GameObject go in new[] { a, b, s, d })
		{
			go.GetComponent<Renderer>().material.SetFloat("_ClipMinX", 0);
		}
		MUI_ClippedScroll.UpdateMaterialsForObjectsWithoutScroll(a);
		Assert.Equal(new[] { -97f, 103f, -99f, 101f }, new[] { Clip(a, "MinX"), Clip(a, "MaxX"), Clip(a, "MinY"), Clip(a, "MaxY") });
		Assert.Equal(104, Clip(b, "MaxX"));
		Assert.Equal(103, Clip(s, "MaxX"));
		Assert.False(c.GetComponent<Renderer>().material.HasProperty("_ClipMaxX"));
		Assert.Equal(0, Clip(d, "MinX"));
	}
}

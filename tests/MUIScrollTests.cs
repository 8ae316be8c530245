/*
 * Checks the plain scroll and the response to a screen size change. A list is a scroll with one
 * tall page, moved by drag, wheel and direct calls. Its position is clamped to a range that is
 * either the default or computed from the page. The screen size test also shows the clipped scroll
 * recomputing its clip for content added below it.
 */
using UnityEngine;
using Xunit;

public class MUIScrollTests : MUITestBase
{
	// a page 2 wide from y=5 down to y=-15; the view shows -5..5
	static MUI_Scroll List(bool autoCalcSize = false)
	{
		GameObject go = Obj("List", null, 0, 0);
		Quad("Page", go, 0, -5, 2, 20);
		MUI_Scroll s = go.AddComponent<MUI_Scroll>();
		s.autoCalcSize = autoCalcSize;
		go.SetActive(true);
		UnityHost.Step();
		return s;
	}

	static float Y(MUI_Scroll s) => s.transform.localPosition.y;

	[Fact]
	public void DragAndWheelMoveTheListWithinItsRange()
	{
		// the default range: y from 0 to 6, x fixed
		MUI_Scroll s = List();
		Drag(0, 0, 0, 1);
		Assert.Equal(1, Y(s), 3);
		Drag(0, 0, 2, 10);
		// The drag asks for 10 up and 2 sideways; y clamps at 6 and x stays 0.
		Assert.Equal(new Vector3(0, 6, 0), s.transform.localPosition);
		UnityHost.TurnWheel(0.3f);
		UnityHost.Step();
		// A wheel turn of 0.3 moves the list from 6 to 3; the full turn next overshoots and clamps
		// at 0.
		Assert.Equal(3, Y(s), 3);
		UnityHost.TurnWheel(1);
		UnityHost.Step();
		Assert.Equal(0, Y(s));
	}

	[Fact]
	public void OutsideItsBoundaryNeitherDragNorWheelScrolls()
	{
		MUI_Scroll s = List();
		s.useBoundary = true;
		s.boundary = new Vector4(0, 0, 0.5f, 1);
		// x=2 lies outside the boundary and x=-2 inside it. The wheel acts where each drag left
		// the pointer, so only the second pair scrolls: 1 by drag and 3 by wheel.
		Drag(2, 0, 0, 1);
		UnityHost.TurnWheel(-0.3f);
		UnityHost.Step();
		Assert.Equal(0, Y(s));
		Drag(-2, 0, 0, 1);
		UnityHost.TurnWheel(-0.3f);
		UnityHost.Step();
		Assert.Equal(4, Y(s), 3);
	}

	[Fact]
	public void AutoCalculatedRangeReachesTheBottomAndEnsureVisibleBringsPointsIntoView()
	{
		// the page ends 10 below the view: the range is 0..11 with a unit of padding
		MUI_Scroll s = List(true);
		Assert.False(s.IsScrolledToBottom());
		s.ScrollToBottom();
		Assert.True(s.IsScrolledToBottom());
		// 11 is the bottom of the computed range.
		Assert.Equal(11, Y(s), 3);
		s.EnsureVisible(new Vector3(0, 8, 0));
		Assert.Equal(8, Y(s), 3);
		s.EnsureVisible(new Vector3(0, -7, 0));
		Assert.Equal(10, Y(s), 3);
	}

	[Fact]
	public void ResetOnDisableGoesBackToTheStartAndDisabledScrollsAreNotActive()
	{
		MUI_Scroll s = List();
		s.resetOnDisable = true;
		Assert.True(MUI_Scroll.IsAnyScrollActive());
		Drag(0, 0, 0, 2);
		Assert.Equal(2, Y(s), 3);
		s.gameObject.SetActive(false);
		// Disabling resets the list to 0 and takes it out of the active scrolls.
		Assert.Equal(0, Y(s));
		Assert.False(MUI_Scroll.IsAnyScrollActive());
	}
}

public class MUIScreenSizeTests : MUITestBase
{
	[Fact]
	public void AScreenSizeChangeRecalculatesTheScrollRangeAndTheClip()
	{
		Clipped();
		GameObject low = Quad("Low", container, 0, -9, 1, 1);
		// a strip 20 wide, 3.33 past each side of the 13.33 wide view
		GameObject go = Obj("Strip", null, 0, 0);
		Quad("Page", go, 0, 0, 20, 1);
		MUI_Scroll s = go.AddComponent<MUI_Scroll>();
		s.autoCalcSize = true;
		s.size = new Vector2(2, 0);
		go.SetActive(true);
		UnityHost.Step();
		s.ScrollOffset(-100, 0);
		// The strip's edge at 10, less the view's half width 20/3, plus one unit of padding, gives
		// the leftmost position.
		Assert.Equal(-(10 - 20 / 3f + 1), s.transform.localPosition.x, 3);
		// Low is added after the clip was computed, so its material has no clip yet.
		Assert.False(low.GetComponent<Renderer>().material.HasProperty("_ClipMinY"));

		// a square screen: the view is 10 wide
		UnityHost.SetScreenSize(1024, 1024);
		UnityHost.Step();
		s.ScrollOffset(-100, 0);
		// Now the half width is 5, so 10 - 5 + 1 gives 6.
		Assert.Equal(-6, s.transform.localPosition.x, 3);
		// The size change also recomputes the clip, which reaches the later Low item.
		Assert.Equal(-2, Clip(low, "MinY"));
	}
}

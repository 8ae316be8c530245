/*
 * Scrolls a transform by moving its localPosition inside a clamped rectangle around a center
 * point, driven by pointer drags and the mouse wheel. Every scroll path reads localPosition into
 * pos, adds its delta, calls Clamp, and writes pos back, so center, sizeMin and sizeMax decide
 * each final position. DoInit must run before any of these and is called lazily from Awake,
 * ResetScroll and the setters. With autoCalcSize on, the limits are recomputed from the enabled
 * renderers against the orthographic camera view whenever the screen size changes. Two static
 * fields let other code ask whether any scroll is enabled or dragging inside its boundary.
 */
using UnityEngine;

public class MUI_Scroll : MonoBehaviour
{
	public bool autoCalcSize = false;
	public bool resetOnDisable = false;
	public bool scaleSpeed = false;
	public bool useBoundary = false;
	// optional game object always positioned over visible content area x,y
	public GameObject titleBarOver;

	// all sizes are halved from real size, so it is easy to use with plane objects
	public Vector2 size = new Vector2(0, 6);
	/// <summary>
	/// Added to orgPos to give center, the point the clamp range is measured from.
	/// </summary>
	public Vector2 startOffset = new Vector2(0, 3);
	public float speed = 10;
	/// <summary>
	/// Normalized screen rectangle: x and y are the minimum pointer fractions, z and w the maximum;
	/// with useBoundary set, drags and wheel input outside it are ignored.
	/// </summary>
	public Vector4 boundary = new Vector4(0, 0, 1, 1);

	private Vector3 orgPos;
	/// <summary>
	/// Keeps the inspector size before halving; AutoCalculateSize only tests its x and y for zero
	/// to decide which axes may scroll.
	/// </summary>
	private Vector3 orgSize;
	private Vector3 center;
	private Vector3 pos;
	/// <summary>
	/// Per axis, sizeMin is how far pos may go below center and sizeMax how far above, in units
	/// that Clamp multiplies by localScale.
	/// </summary>
	private Vector2 sizeMin, sizeMax;
	private bool initialized;
	private bool started;
	private bool thisScrollingInBoundary = false;
	private bool doAutoCalcSize = false;
	private int lastAutoCalcChecksum;

	/// <summary>
	/// Raised in OnEnable and lowered in OnDisable, so it counts enabled scrolls across all
	/// instances.
	/// </summary>
	private static int activeScrollsCnt;
	private static bool scrollingInBoundary;

	void Awake()
	{
		DoInit();
	}

	private void DoInit()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		orgSize = size;
		// With the defaults size (0,6), startOffset (0,3) and orgPos.y 0, this gives sizeMin.y =
		// sizeMax.y = 3 and center.y = 3, so Clamp keeps pos.y between 0 and 6 at localScale 1.
		size /= 2;
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;
		orgPos = transform.localPosition;
		center = orgPos;
		center.x += startOffset.x;
		center.y += startOffset.y;
	}

	void Start()
	{
		if (!started)
		{
			started = true;
			ResetScroll();
		}
		if (autoCalcSize)
		{
			// The calculation is deferred to the next Update through this flag.
			doAutoCalcSize = true;
		}
	}

	void OnEnable()
	{
		activeScrollsCnt++;
	}

	void OnDisable()
	{
		activeScrollsCnt--;
		if (activeScrollsCnt < 0)
		{
			Debug.LogError("wrong count of MUI_Scroll");
		}
		// Only the scroll that set the shared flag clears it, so disabling another scroll leaves a
		// running boundary drag reported.
		if (thisScrollingInBoundary)
		{
			thisScrollingInBoundary = false;
			scrollingInBoundary = false;
		}
		if (resetOnDisable)
		{
			ResetScroll();
		}
	}

	public static bool IsAnyScrollActive()
	{
		return activeScrollsCnt > 0;
	}

	public static bool IsAnyScrollingInBoundary()
	{
		return scrollingInBoundary;
	}

	// change the original position of the move - usefull to keep relation between moving window and window where it should finish
	// orgPos is description center of shift
	public void ResetOrgPos(Vector3 org)
	{
		orgPos = org;
	}

	public void SetSizeMinY(float y)
	{
		sizeMin.y = y;
	}

	public void SetSize(Vector2 _size)
	{
		DoInit();

		size = _size / 2;
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;
	}

	public void SetOffset(Vector2 _offset)
	{
		DoInit();

		startOffset = _offset;
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;
	}

	public void ResetScroll()
	{
		DoInit();
		started = true;
		center = orgPos;
		center.x += startOffset.x;
		center.y += startOffset.y;
		transform.localPosition = orgPos;
		pos = transform.localPosition;
		Clamp();
		transform.localPosition = pos;
	}

	public void AutoCalculateSize()
	{
		doAutoCalcSize = false;

		// Width in the low bits and height shifted by 16; Update compares this value to notice a
		// resolution change.
		lastAutoCalcChecksum = MUI_Screen.width + (MUI_Screen.height<<16);

		// Resetting first means the bounds are measured with the content at its resting position.
		ResetScroll();

		// The box starts as a point at the object's position, so that point is included even when
		// no renderer is enabled.
		Bounds b = new Bounds(transform.position, Vector3.zero);
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.enabled)
			{
				b.Encapsulate(r.bounds);
			}
		}

		float padyTop = 1;
		float padyBottom = 1;
		float padXLeft = 1;
		float padXRight = 1;

		Camera mainCamera = MUI_Input.GetCamera();
		Vector2 camViewSize = GetFrustrumSizeAt(mainCamera);
		Vector2 viewEdgeMoveDist = camViewSize / 2f;

		if (orgSize.y == 0)
		{
			sizeMin.y = sizeMax.y = 0;
		}
		else
		{
			// Example: camera y 0 with orthographicSize 5 puts the view top at 5; content reaching
			// y 8 gives sizeMin.y 3, and at scale 1 the padding makes it 4.
			if (b.max.y > mainCamera.transform.position.y + viewEdgeMoveDist.y)
			{
				sizeMin.y = b.max.y - (mainCamera.transform.position.y + viewEdgeMoveDist.y);
				// Padding is added only when the overhang exceeds half a scale unit.
				if (sizeMin.y > 0.5 * MUI_data.scale)
				{
					sizeMin.y += padyTop * MUI_data.scale;
				}
			}
			else
			{
				sizeMin.y = 0;
			}
			if (b.min.y < mainCamera.transform.position.y - viewEdgeMoveDist.y)
			{
				sizeMax.y = mainCamera.transform.position.y - viewEdgeMoveDist.y - b.min.y;
				if (sizeMax.y > 0.5 * MUI_data.scale)
				{
					sizeMax.y += padyBottom * MUI_data.scale;
				}
			}
			else
			{
				sizeMax.y = 0;
			}
		}

		if (orgSize.x == 0)
		{
			sizeMin.x = sizeMax.x = 0;
		}
		else
		{
			if (b.max.x > mainCamera.transform.position.x + viewEdgeMoveDist.x)
			{
				sizeMin.x = b.max.x - (mainCamera.transform.position.x + viewEdgeMoveDist.x);
				if (sizeMin.x > 0.5 * MUI_data.scale)
				{
					sizeMin.x += padXLeft * MUI_data.scale;
				}
			}
			else
			{
				sizeMin.x = 0;
			}
			if (b.min.x < mainCamera.transform.position.x - viewEdgeMoveDist.x)
			{
				sizeMax.x = mainCamera.transform.position.x - viewEdgeMoveDist.x - b.min.x;
				if (sizeMax.x > 0.5 * MUI_data.scale)
				{
					sizeMax.x += padXRight * MUI_data.scale;
				}
			}
			else
			{
				sizeMax.x = 0;
			}
		}

		// World distances become local units here, because Clamp multiplies them by localScale
		// again.
		sizeMin.x /= transform.lossyScale.x;
		sizeMin.y /= transform.lossyScale.y;
		sizeMax.x /= transform.lossyScale.x;
		sizeMax.y /= transform.lossyScale.y;

		// Content now moves from orgPos - sizeMin to orgPos + sizeMax; startOffset is zeroed so
		// the following ResetScroll recomputes center as orgPos.
		size = sizeMin + sizeMax;
		center = orgPos;
		startOffset = Vector2.zero;

		ResetScroll();
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position + new Vector3(startOffset.x, startOffset.y, 0), new Vector3(size.x, size.y, 0.1f));
	}

	void Update()
	{
		if (autoCalcSize)
		{
			if (lastAutoCalcChecksum != MUI_Screen.width + (MUI_Screen.height<<16))
			{
				doAutoCalcSize = true;
			}
		}
		if (doAutoCalcSize)
		{
			doAutoCalcSize = false;
			AutoCalculateSize();
		}

		if (MUI_Input.drag && !MUI_Input.IsDraggingItem())
		{
			if (useBoundary)
			{
				float pointerX = Input.mousePosition.x / Screen.width;
				float pointerY = Input.mousePosition.y / Screen.height;

				if (pointerX < boundary.x || pointerY < boundary.y || pointerX > boundary.z || pointerY > boundary.w)
				{
					if (thisScrollingInBoundary)
					{
						thisScrollingInBoundary = false;
						scrollingInBoundary = false;
					}
					return;
				}
				thisScrollingInBoundary = true;
				scrollingInBoundary = true;
			}

			float _speed = 1;
			if (scaleSpeed)
			{
				_speed = 1 / MUI_data.scale;
			}
			pos = transform.localPosition;
			Vector2 vDrag = MUI_Input.vDrag;
			// Dividing by Screen.height makes an equal drag fraction move the same distance at any
			// resolution; speed and the optional 1/scale multiply it.
			pos += (Vector3)vDrag * _speed * speed / Screen.height;
			Clamp();
			transform.localPosition = pos;
		}
		else
		{
			if (thisScrollingInBoundary)
			{
				thisScrollingInBoundary = false;
				scrollingInBoundary = false;
			}
		}

		float scrollwheel = Input.GetAxis("Mouse ScrollWheel");
		// Wheel values within ±0.1 are treated as no input.
		if (scrollwheel > 0.1 || scrollwheel < -0.1)
		{
			bool doIt = true;
			if (useBoundary)
			{
				float pointerX = Input.mousePosition.x / Screen.width;
				float pointerY = Input.mousePosition.y / Screen.height;

				if (pointerX < boundary.x || pointerY < boundary.y || pointerX > boundary.z || pointerY > boundary.w)
				{
					doIt = false;
				}
				else
				{
					// roll is priority over zoom. Eat input.zoom
					MUI_Input.zoom = false;
					MUI_Input.zoomVal = 0;
				}
			}

			if (doIt)
			{
				pos = transform.localPosition;
				Vector3 delta = Vector3.zero;
				// The wheel scrolls y whenever there is a vertical extent, otherwise x; a positive
				// wheel value lowers pos.y.
				if (size.y > 0)
				{
					delta = new Vector3(0, -scrollwheel, 0);
				}
				else if (size.x > 0)
				{
					delta = new Vector3(scrollwheel, 0, 0);
				}
				pos += delta * speed;
				Clamp();
				transform.localPosition = pos;
			}
		}
	}

	public void ScrollTo(float x, float y)
	{
		pos = transform.localPosition;
		// Positions are negated, so asking for y 4 moves the content to -4 before clamping.
		pos.x = -x;
		pos.y = -y;
		Clamp();
		transform.localPosition = pos;
	}

	public void ScrollOffset(float x, float y)
	{
		pos = transform.localPosition;
		pos.x += x;
		pos.y += y;
		Clamp();
		transform.localPosition = pos;
	}

	public void ScrollToBottom()
	{
		if (!started)
		{
			ResetScroll();
		}
		pos = transform.localPosition;
		// The "bottom" is the upper y limit, where content has moved up furthest.
		float sizeMaxY = sizeMax.y * transform.localScale.y;
		pos.y = (center.y + sizeMaxY);
		Clamp();
		transform.localPosition = pos;
	}

	public bool IsScrolledToBottom()
	{
		float sizeMaxY = sizeMax.y * transform.localScale.y;
		const float EPSILON = 0.5f;
		// Compares the cached pos from the last scroll call, not the current localPosition.
		if (Mathf.Abs(pos.y - (center.y + sizeMaxY)) < EPSILON)
		{
			return true;
		}
		return false;
	}

	public bool IsAllOnScreen()
	{
		// True only when there is no upward range and both center.y and pos.y are zero.
		if (sizeMax.y == 0 && center.y == 0 && pos.y == 0)
		{
			return true;
		}
		return false;
	}

	public void Clamp()
	{
		float sizeMinX = sizeMin.x * transform.localScale.x;
		float sizeMinY = sizeMin.y * transform.localScale.y;
		float sizeMaxX = sizeMax.x * transform.localScale.x;
		float sizeMaxY = sizeMax.y * transform.localScale.y;
		pos.x = Mathf.Clamp(pos.x, center.x - sizeMinX, center.x + sizeMaxX);
		// up is positive in y coord
		pos.y = Mathf.Clamp(pos.y, center.y - sizeMinY, center.y + sizeMaxY);
	}

	public void UpdateZoom()
	{
		pos = transform.localPosition;
		Clamp();
		transform.localPosition = pos;
	}

	public static Vector2 GetFrustrumSizeAt(Camera cam)
	{
		if (!cam.orthographic)
		{
			Debug.LogError("Cam not orthographic");
		}
		// A non-orthographic camera only logs an error; orthographicSize is still used, and width
		// follows the MUI_Screen aspect ratio.
		float height = 2f * cam.orthographicSize;
		float width = height * MUI_Screen.width / MUI_Screen.height;
		return new Vector2(width, height);
	}

	public void EnsureVisible(Vector3 point)
	{
		Camera mainCamera = MUI_Input.GetCamera();
		Vector2 cslocal = GetFrustrumSizeAt(mainCamera);
		Vector2 diff = Vector2.zero;

		float max_y = mainCamera.transform.position.y + cslocal.y/2;
		float min_y = mainCamera.transform.position.y - cslocal.y/2;
		float min_x = mainCamera.transform.position.x - cslocal.x/2;
		float max_x = mainCamera.transform.position.x + cslocal.x/2;
		if (titleBarOver != null && titleBarOver.GetComponent<Renderer>() != null)
		{
			// A title bar lowers the usable top edge to its bottom, so points under it count as
			// hidden.
			max_y = Mathf.Min(max_y, titleBarOver.GetComponent<Renderer>().bounds.min.y);
		}
		if (point.y > max_y)
		{
			diff.y = -(point.y - max_y);
		}
		else
		{
			if (point.y < min_y)
			{
				diff.y = min_y - point.y;
			}
		}
		if (point.x > max_x)
		{
			diff.x = -(point.x - max_x);
		}
		else
		{
			if (point.x < min_x)
			{
				diff.x = min_x - point.x;
			}
		}
		if (diff == Vector2.zero)
		{
			return;
		}

		// diff is measured in world units and divided by MUI_data.scale before being added to the
		// local position.
		diff /= MUI_data.scale;
		pos = transform.localPosition;
		pos.x += diff.x;
		pos.y += diff.y;
		if (diff.y < 0)
		{
			// scrolling down - don't lost bottom of the scroll area
			float sizeMinY = sizeMin.y * transform.localScale.y;
			// When moving content down ends within 2 units of the lower limit, it snaps to that
			// limit.
			if (pos.y - (center.y - sizeMinY) < 2)
			{
				pos.y = center.y - sizeMinY;
			}
		}
		Clamp();
		transform.localPosition = pos;
	}
}

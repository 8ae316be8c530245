using UnityEngine;

/// <summary>
/// The kit's pointer input; the scene holds one. On a press it sends "Down" to the object under the
/// pointer, on the release "Up", and "Click" too when the pointer was not dragged.
/// </summary>
public class MUI_Input : MonoBehaviour
{
	public static bool drag = false;				// the pointer is held and has moved past dragThreshold
	public static Vector2 vDrag = Vector2.zero;		// this frame's movement while dragging, in pixels
	public static Vector2 dragStart = Vector2.zero;	// where the press began, in pixels
	public static Vector3 hitPointMUI = Vector3.zero;	// world point the press hit
	public static bool zoom = false;
	public static float zoomVal = 0;
	public static bool draggingItem = false;		// set by the game while it drags an item

	public static bool WasNowClickDown()
	{
		return clickDown;
	}

	public static bool IsDraggingItem()
	{
		return draggingItem;
	}

	public static Camera GetCamera()
	{
		return Camera.main;
	}

	void Update()
	{
		Vector2 mouse = Input.mousePosition;
		clickDown = false;
		vDrag = Vector2.zero;

		if (Input.GetMouseButtonDown(0))
		{
			clickDown = true;
			drag = false;
			dragStart = mouse;
			pressedObject = null;

			RaycastHit hit;
			Camera cam = GetCamera();
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mouse), out hit))
			{
				hitPointMUI = hit.point;
				pressedObject = hit.collider.gameObject;
				pressedObject.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (Input.GetMouseButton(0))
		{
			if (!drag && (mouse - dragStart).magnitude > dragThreshold)
			{
				drag = true;
			}
			if (drag)
			{
				vDrag = mouse - lastMousePosition;
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			if (pressedObject != null)
			{
				pressedObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
				if (!drag)
				{
					pressedObject.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
				}
			}
			pressedObject = null;
			drag = false;
		}

		lastMousePosition = mouse;
	}

	const float dragThreshold = 5;

	protected static bool clickDown = false;
	protected static GameObject pressedObject;
	protected static Vector2 lastMousePosition;
}

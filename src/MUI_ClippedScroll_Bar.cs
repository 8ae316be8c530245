using UnityEngine;

public class MUI_ClippedScroll_Bar : MonoBehaviour
{
	
	// used for sending scroll events
	protected MUI_ClippedScroll scroller;
		
    // Use this for initialization
    public void Awake()
    {
		// Searches this object and its parents; the nearest scroll receives this bar's events.
		scroller = gameObject.GetComponentInParent<MUI_ClippedScroll>();		
    }
	
	// send through bar to figure out what event, hard coded MUI events
	public void Down() {
		if (scroller) scroller.OnScrollBarDown(this, true);
	}
	public void Up() {
		if (scroller) scroller.OnScrollBarDown(this, false);
	}
	/// <summary>
	/// Clears the down flag, as Up does.
	/// </summary>
	public void Click() {
		if (scroller) scroller.OnScrollBarDown(this, false);
	}

}

using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class MUI_setup_LineBreak : MonoBehaviour
{
	public float wantedWidth = 5;
	public bool removeLineBreaks = false;
	public bool removeSingleLineBreaks = false;		// this will convert singe line break into ' ' (space) - line break needs to be already removed for this to work
	public int leaveFirstNbreaks = 1;					// this will convert first linebreaks into ' ' (space)
	public bool justifyLines = false;					// if true, add additional spaces to fit justified template
	public bool updateOnEnable = false;				// if it needs to be updated on enable (needed when chained)
	private TextSize ts;
	/// <summary>
	/// Set false by the first BreakNow and never set true again, so Update wraps the text only
	/// once.
	/// </summary>
	private bool breakLine = true;					// if true, then call BreakLine (expensive)
	private bool notifyChangedAfterUpdate = true;		// if true then it will notify to all listeners that text was changed
	private float lastScale = 1;
	public static bool dontRemoveLineBreaks;

	void Awake()
	{
		ts = new TextSize(gameObject.GetComponent<TextMesh>());
		// Stays hidden until the first BreakNow so unwrapped text is never drawn.
		GetComponent<Renderer>().enabled = false;
	}

	void Update()
	{
		if (breakLine)
		{
			BreakNowText(notifyChangedAfterUpdate);
			// Listeners are notified only by the first wrap, here or in OnEnable, or by a
			// TextChanged that arrived before it.
			notifyChangedAfterUpdate = false;
		}
	}

	void OnEnable()
	{
		if (updateOnEnable)
		{
			BreakNowText(notifyChangedAfterUpdate);
			notifyChangedAfterUpdate = false;
		}
	}

	// in update call it
	public void TextChanged()
	{
		// Before the first wrap, the change is folded into the pending Update pass.
		if (breakLine)
		{
			notifyChangedAfterUpdate = true;
		}
		else
		{
			BreakNowText(true);
		}
	}

	// recalculate it and notify all listeners
	private void BreakNowText(bool notifyChanged)
	{
		BreakNow();
		if (notifyChanged)
		{
			// inform the MUI_setup_TextArea
			MUI_setup_TextArea ta = gameObject.GetComponent<MUI_setup_TextArea>();
			if (ta && ta.enabled)
			{
				ta.TextChangedAfterLineBreak();
			}
			// Looks on this object and its parents.
			MUI_ClippedScroll mcs = gameObject.GetComponentInParent<MUI_ClippedScroll>();
			if (mcs != null)
			{
				mcs.ContentsChanged();
			}
		}
	}
	
	// recalculate linebreaks now
	private void BreakNow()
	{
		if (ts == null) return;
		GetComponent<Renderer>().enabled = true;
		breakLine = false;
		float currentScale = 1;
		// Only the parents' x scales count, not this object's own. For example, parents at 0.5 and
		// 2 keep a width of 5 at 5.
		Transform currentTran = transform.parent;
		while (currentTran)
		{
			currentScale *= currentTran.localScale.x;
			currentTran = currentTran.parent;
		}
		// The extra true argument is passed only when the scale differs from the previous wrap;
		// lastScale starts at 1.
		if (currentScale == lastScale)
		{
			ts.FitToWidth(wantedWidth * currentScale, removeLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks, justifyLines);
		}
		else
		{
			ts.FitToWidth(wantedWidth * currentScale, removeLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks, justifyLines, true);
			lastScale = currentScale;
		}
	}

	void OnDrawGizmosSelected()
	{
		// calculate current scale
		float currentScale = 1;
		Transform currentTran = transform.parent;
		while (currentTran)
		{
			currentScale *= currentTran.localScale.x;
			currentTran = currentTran.parent;
		}
		
		Vector3 posOffset = new Vector3(0, 0, 0);
		TextMesh myText = GetComponent<TextMesh>();
		
		// center accordingly
		if (myText.anchor == TextAnchor.UpperLeft || myText.anchor == TextAnchor.MiddleLeft || myText.anchor == TextAnchor.LowerLeft)
		{
			// Shifts the gizmo so it covers the wrap width, which starts at the anchor for left
			// and right anchors.
			posOffset.x = wantedWidth * currentScale / 2;
		}
		if (myText.anchor == TextAnchor.UpperRight || myText.anchor == TextAnchor.MiddleRight || myText.anchor == TextAnchor.LowerRight)
		{
			posOffset.x = -wantedWidth * currentScale / 2;
		}
		// visual debug
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position + posOffset, new Vector3(wantedWidth * currentScale, 10, 0.1f));
	}
}

using System.Collections.Generic;
using UnityEngine;

public class MUI_ClippedScroll : MonoBehaviour
{
	/***
        Scripted GUI input class which supports clip space objects
        This class is same than MUI except it does support clip space objects
        ... in other words this script transform input to scrollable objects output
        in specified clip space
    */

	
	public static void UpdateMaterialsForObjectsWithoutScroll(GameObject go) {		
		if (go == null) return;
		
		// Opens a ±100 clip window around the object, so clip shaders do not hide objects that are
		// not under a scroll. An object with its own scroll still gets this update before the
		// recursion stops at it.
		Renderer r = go.GetComponent<Renderer>();
		if (r != null && r.material != null) {
			if (r.material.HasProperty("_ClipMinX")) {
				r.material.SetFloat("_ClipMinX", go.transform.position.x - 100);
				r.material.SetFloat("_ClipMaxX", go.transform.position.x + 100);
				r.material.SetFloat("_ClipMinY", go.transform.position.y - 100);
				r.material.SetFloat("_ClipMaxY", go.transform.position.y + 100);
			}
		}
		
		// don't do anything on children if this object has it's own scroll 
		if (go.GetComponent<MUI_ClippedScroll>() != null) return;
		
		// go all children too
		if (go.transform == null) return;
		if (go.transform.childCount == 0) return;
		for (int i = 0; i < go.transform.childCount; i++) {
			if (go.transform.GetChild(i).gameObject != null) {
				UpdateMaterialsForObjectsWithoutScroll(go.transform.GetChild(i).gameObject);
			}
		}
	}
	
	// set these in the editor

	public Vector2 scrollSize = new Vector2(5f,5f);
	public bool useBoundary = false;
	public GameObject container;
	public GameObject scrollbarVert;
	public GameObject scrollbarHorz;
	public GameObject clipBkgToScreen;
	public float clipScreenBottomMargin = 0.2f;
	public bool resetScrollPositionOnEnable = false;

	// mutable state

	protected Bounds clipArea;
	protected Bounds scrollMargin;
	protected Vector3 scrollbarVert_scale;
	protected Vector3 scrollbarHorz_scale;
	protected bool scrollbarVertDown;
	protected bool scrollbarHorzDown;
	protected bool dragScrollbarVert;
	protected bool dragScrollbarHorz;
	protected bool dragging;
	protected bool keepMinOrgScrollSize = false;
	protected Vector2 scrollSizeOrg;
	
	protected float clipBkgOrgSizeY;
	protected bool doClipBkgToScreen = false;
	protected int lastScreenSizeChecksum = 0;
	
	protected bool changedContents = true;
	protected bool autoAdjustToContentsAfterChanges = false;
	protected bool autoAdjustToContents = false;
	protected bool resetScrollPos = false;
	protected bool freezeScroll = false;
	
	protected class BoxColliderInfo {
		public BoxCollider box;
		public Vector3 center;
		public Vector3 size;
		public Bounds bounds; // calculated by make within script (based on box.bounds which changes unavoidably)
		
	}
	
	protected List<BoxColliderInfo> boxCollidersOrgSize = new List<BoxColliderInfo>();
	
	protected static List<MUI_ClippedScroll> enabledScrolls = new List<MUI_ClippedScroll>();
	
    void Awake()
    {
		if (container == null) {
			Debug.LogError("container is null");
		} else {
			// The scroll offset is read from the container's local position and the margins are in
			// unscaled units, so the container must start at 0,0 with scale 1.
			if (container.transform.localPosition.x != 0 ||
				container.transform.localPosition.y != 0 ||
				container.transform.localScale.x != 1 ||
				container.transform.localScale.y != 1)
				Debug.LogError("container x,y must be 0 and scale must be 1");
		}
		// Scale() leaves out this object's own scale.
		if (transform.localScale.x != 1 ||
			transform.localScale.y != 1)
			Debug.LogError("scroll main object scale must be 1");
		
		if (scrollbarVert != null) scrollbarVert_scale = scrollbarVert.transform.localScale;
		if (scrollbarHorz != null) scrollbarHorz_scale = scrollbarHorz.transform.localScale;
		
		// Kept for keepMinOrgScrollSize, since scrollSize is rewritten at runtime.
		scrollSizeOrg = scrollSize; // backup original size before scripted changes
    }
	
	void OnEnable() {
		// The list keeps enable order. GetActiveScroll searches from the end, so the most recently
		// enabled match wins.
		enabledScrolls.Add(this);
		
		if (resetScrollPositionOnEnable) resetScrollPos = true;
		
	}
	void OnDisable() {
		for (int i = 0; i < enabledScrolls.Count; i++) {
			if (enabledScrolls[i] == this) {
				enabledScrolls.RemoveAt(i);
				break;
			}
		}
	}
	
	void Start() {
		if (clipBkgToScreen != null) {
			doClipBkgToScreen = true; //make this run also after everything else settles, there might be some late Awake's for GUIText and that mucks up the gui size calcs in Start.
		}
	}
	
	void OnDrawGizmos() {
		Vector2 p_scale = Scale();
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(transform.position, new Vector3(p_scale.x * scrollSize.x, p_scale.y * scrollSize.y, 0.2f));
	}
	
	// accumulated scale of the parents (and optionally of the object itself)
	
	private Vector2 Scale() {
		return Scale(gameObject, false);
	}
	
	private Vector2 Scale(GameObject go, bool inclSelfScale) {
		Vector2 p_scale = new Vector2(1, 1);
		// Rotation is ignored; only the x and y local scales are multiplied.
		for (Transform t = inclSelfScale ? go.transform : go.transform.parent; t; t = t.parent) {
			p_scale.x *= t.localScale.x;
			p_scale.y *= t.localScale.y;
		}
		return p_scale;
	}
	
	// other scritps call these to broadcast a message about a change in the content

	public void ContentsChanged() { 
		changedContents = true; 
		
		// Re-adjusts only if AutoAdjustToContents asked to keep adjusting after changes.
		if (autoAdjustToContentsAfterChanges) autoAdjustToContents = true;		
	}
	
	//special mode for inventory when mega menu opens or closes, reset this to 0 unless you have to
	public void SetKeepMinOrgScrollSize(bool s) {
		keepMinOrgScrollSize = s;
	}
	
	public void AutoAdjustToContents(bool adjustAfterChanges = true) {
		//NOTE: very expensive operation! Do not use except in menus with few items and where re-adjusting is necessary.
		// needs also extra empty margin in the end, because boxcollider change might reveal area that isn't animated neicely (box scales only down not up immediately)
		
		autoAdjustToContentsAfterChanges = adjustAfterChanges;
		// Takes effect in the next LateUpdate.
		autoAdjustToContents = true;
	} 
	
	public void ResetPosition() {
		// help, for example, reset the map position on fullScreen
		Vector3 p_scroll = container.transform.localPosition;
		p_scroll.x = scrollMargin.min.x; 
		p_scroll.y = scrollMargin.min.y; // because we're inverted and .min is min y under
		container.transform.localPosition = p_scroll;
		UpdateScroll();
	}
	
	public void FreezeScroll(bool freeze) {
		freezeScroll = freeze;
	}
	
	public bool HaveClippedContents() {
		// A 0.001 tolerance keeps rounding leftovers from counting as scrollable.
		if (scrollMargin.size.x > 0.001f || scrollMargin.size.y > 0.001f) {
			return true;
		} else {
			return false;
		}
	}
	
	public bool IsScreenPointInBounds(Vector2 point) {
		// With useBoundary off, every point counts as inside.
		if (useBoundary && ! IsScreenPointInClipArea(point)) {
			return false;
		} else {
			return true;
		}
	}
	
	public static MUI_ClippedScroll GetActiveScroll(Vector2 atPoint) {
		// from enabledScrolls, return the last enabled one with clipped contents which covers the coordinate
		
		for(int i = enabledScrolls.Count - 1; i >= 0; i--) {
			if (enabledScrolls[i].HaveClippedContents() && enabledScrolls[i].IsScreenPointInBounds(atPoint)) {
				return enabledScrolls[i];
			}
		}
		return null;
	}
	
   void Update()
    {
		// Packs both dimensions into one int. For example, 1920x1080 gives 1920 + 1080·65536 =
		// 70780800. This stays unique while the width is below 65536.
		if (lastScreenSizeChecksum != MUI_Screen.width + (MUI_Screen.height << 16)) {
			lastScreenSizeChecksum = MUI_Screen.width + (MUI_Screen.height << 16);

			if (clipBkgToScreen != null) doClipBkgToScreen = true;
			changedContents = true; // need to recalc clip planes if resolution changes!
		}
		
		StepDrag();
		// only use single mouse measurements when not dragging or there'd be conflicts
		// (dragStart happens before you press down... down-dragstart measures first movement!)
		StepMouseWheel();

	}
	
	void LateUpdate() {
		Vector2 p_oldSize = scrollSize;
		Vector3 p_oldScroll = container.transform.localPosition;
		
		bool p_doAdjust = false;
		
		// Order matters here. Resizing to contents changes scrollSize and the background, and the
		// clip and margin steps below read both.
		if (autoAdjustToContents) {
			p_doAdjust = true;
			autoAdjustToContents = false;
			
			AdjustScrollSizeToContents();
			
			changedContents = true;
			doClipBkgToScreen = true;			
		}
		
		if (doClipBkgToScreen) {
			p_doAdjust = true;
			doClipBkgToScreen = false;
			
			ClipBkgToScreen();
		}
		
		if (changedContents) {
			p_doAdjust = true;
			changedContents = false;
			
			UpdateAfterChanged();
		} 
		
		if (p_doAdjust) {
			// Restores the user's scroll position only when the size barely changed. After a
			// larger change, the position clamped by UpdateAfterChanged is kept instead.
			if ((p_oldSize - scrollSize).magnitude <  0.1f) { //dirty fix to stop jumping, large changes to size mid click inputs about broken
				container.transform.localPosition = p_oldScroll;
				UpdateScroll();
			}
		}
		
		// Runs after the margins are recomputed above, so the reset lands on the current limits.
		if (resetScrollPos) {
			resetScrollPos = false;
			ResetPosition();
		}
		
	}
	
	private void ClipBkgToScreen() {
		//NOTE: currently, this supports only expanding top down and centered to net
		
		//stretch the background to border of screen, also modify scroll variables 
		if (clipBkgToScreen == null || MUI_Input.GetCamera() == null)  return;
		// Zero means the original scale has not been captured yet. AdjustScrollSizeToContents
		// resets it to zero so that its resized background becomes the new cap.
		if (clipBkgOrgSizeY <= 0) clipBkgOrgSizeY = clipBkgToScreen.transform.localScale.y;
		
		Renderer r = clipBkgToScreen.GetComponent<Renderer>();
		if (r == null || r.bounds.size.y <= 0) return;
		
		float p_screenBottom = MUI_Input.GetCamera().transform.position.y - MUI_Input.GetCamera().orthographicSize + clipScreenBottomMargin;
		// Nothing to do when the background already ends above the screen bottom and has not been
		// shrunk below its original scale.
		if (r.bounds.min.y >= p_screenBottom && clipBkgToScreen.transform.localScale.y >= clipBkgOrgSizeY) return;
		
		Vector3 p_bkgScale = clipBkgToScreen.transform.localScale;
		// Share of the background's height that lies above the screen bottom. For example, a top
		// at 4, a height of 6 and a bottom at -1 give (4+1)/6 ≈ 0.83, so a y scale of 3 becomes
		// 2.5.
		float p_diffScale = (r.bounds.max.y - p_screenBottom) / r.bounds.size.y;
		
		// Caps growth at the original scale. For example, an original scale of 3, a current scale
		// of 2.5 and a ratio of 1.5 give min(1.5, 1.2) = 1.2, which brings the scale back to
		// exactly 3.
		p_diffScale = Mathf.Min(p_diffScale,clipBkgOrgSizeY / p_bkgScale.y);
		p_bkgScale.y = p_bkgScale.y * p_diffScale;
		
		Vector3 p_bkgPos = clipBkgToScreen.transform.localPosition;
		// Half the change in y scale. Shifting by it keeps the top edge in place when one scale
		// unit equals one local unit, which matches the top-down stretch this method handles.
		float diff2 = (clipBkgToScreen.transform.localScale.y - p_bkgScale.y) / 2;
		p_bkgPos.y += diff2;
		
		clipBkgToScreen.transform.localPosition = p_bkgPos;
		clipBkgToScreen.transform.localScale = p_bkgScale;
		clipBkgToScreen.SendMessage("Calculate",SendMessageOptions.DontRequireReceiver);
		
		//NOTE total change in @size.y, and to relative relative pos without any scroll
		p_diffScale = (scrollSize.y - diff2*2) / scrollSize.y; // calculate final size difference otp - insets
		diff2 = (scrollSize.y - scrollSize.y*p_diffScale) / 2;
		
		p_bkgPos = this.gameObject.transform.localPosition;
		p_bkgPos.y += diff2;
		this.gameObject.transform.localPosition = p_bkgPos;
		
		// Undoes the shift of this object, so the content keeps its world position while the clip
		// window moves.
		foreach (Transform child in container.transform) {
			
			p_bkgPos = child.localPosition;
			p_bkgPos.y -= diff2;
			child.localPosition = p_bkgPos;
		}
		if (scrollbarHorz != null) {
			p_bkgPos = scrollbarHorz.transform.localPosition;
			p_bkgPos.y += diff2;
			scrollbarHorz.transform.localPosition = p_bkgPos;
		}
		
		// Set after the moves. UpdateAfterChanged builds clipArea from this size.
		scrollSize.y = scrollSize.y *p_diffScale;
		
		if (scrollbarVert != null) {
			p_bkgScale = scrollbarVert.transform.localScale;
			p_bkgScale.y = p_bkgScale.y * p_diffScale;
			scrollbarVert.transform.localScale = p_bkgScale;
			scrollbarVert_scale = scrollbarVert_scale * p_diffScale;
		}
		
		// LateUpdate checks this flag after ClipBkgToScreen, so the clip window is rebuilt in the
		// same frame.
		changedContents = true;
		
	}


	private void AdjustScrollSizeToContents() {
		if (clipBkgToScreen == null) return;
		
		Vector3 p_pos = container.transform.localPosition;
		p_pos.x = 0;
		// Measures at zero scroll and leaves the container there. LateUpdate then puts the
		// previous offset back only if the size barely changed.
		p_pos.y = 0; // make sure no scroll is applied when measuring boundaries
		
		container.transform.localPosition = p_pos;
		Vector2 p_scale = Scale();
		
		Bounds p_bounds = new Bounds(Vector3.zero, Vector3.zero);
		UpdateMaterials(container, ref p_bounds);
		p_bounds.min -= new Vector3(0,boundsMarginY,0);
		
		Vector2 p_size = scrollSize;
		// Height in the scroll's local units, with a floor of 1. For example, contents 12 world
		// units tall under a parent scale of 2 give 6.
		p_size.y = Mathf.Max(1, p_bounds.size.y / p_scale.y);
		if (keepMinOrgScrollSize) p_size.y = Mathf.Max(p_size.y, scrollSizeOrg.y);
			
		// Positive when shrinking. Moving this object up by this amount keeps the top edge in
		// place, as in ClipBkgToScreen.
		float diff2 = (scrollSize.y - p_size.y)/2 ;
		float diffScale = p_size.y / scrollSize.y;
		
		
		// modify the scroll size after background and all objects are in the new positions
		
		Vector3 p_bkgPos = this.gameObject.transform.localPosition;
		p_bkgPos.y += diff2;
		this.gameObject.transform.localPosition = p_bkgPos;

		foreach (Transform child in container.transform) {
			
			p_bkgPos = child.localPosition;
			p_bkgPos.y -= diff2;
			child.localPosition = p_bkgPos;
		}
		if (scrollbarHorz != null) {
			p_bkgPos = scrollbarHorz.transform.localPosition;
			p_bkgPos.y += diff2;
			scrollbarHorz.transform.localPosition = p_bkgPos;
		}
		if (scrollbarVert != null) {
			Vector3 p_bkgScale = scrollbarVert.transform.localScale;
			p_bkgScale.y = p_bkgScale.y * diffScale;
			scrollbarVert.transform.localScale = p_bkgScale;
			scrollbarVert_scale = scrollbarVert_scale * diffScale;
		}
		Vector3 p_size2 = clipBkgToScreen.transform.localScale;
		// The background's y scale changes by the same number as scrollSize.y, one scale unit per
		// local unit.
		p_size2.y += (p_size.y - scrollSize.y);
		clipBkgToScreen.transform.localScale = p_size2;
		p_bkgPos = clipBkgToScreen.transform.localPosition;
		p_bkgPos.y += diff2;
		clipBkgToScreen.transform.localPosition = p_bkgPos;
		clipBkgToScreen.SendMessage("Calculate",SendMessageOptions.DontRequireReceiver);
		
		// Makes the next ClipBkgToScreen capture the resized scale as its cap.
		clipBkgOrgSizeY = 0;
		scrollSize = p_size;
		
	}
	
	
	// recursive transform traversal to update and calculate bounding areas and materials
	
	private void UpdateMaterials(GameObject go, ref Bounds mergedBounds) {
		
	    Renderer renderer = go.GetComponent<Renderer>();
	    
	    if (renderer != null) {
	    	if (renderer.material != null) {
	    		renderer.material.SetFloat("_ClipMinX", clipArea.min.x);
	    		renderer.material.SetFloat("_ClipMaxX", clipArea.max.x);
	    		renderer.material.SetFloat("_ClipMinY", clipArea.min.y);
	    		renderer.material.SetFloat("_ClipMaxY", clipArea.max.y);
	    	}
	    	
	    	// Inactive objects still get clip values but do not widen the scroll range.
	    	if (go.activeInHierarchy) {
		    	// scroll is calculated based on these values (remember, Mesh render bounds do react to clipping views)
		    	if (renderer.bounds.size.x > 0 || renderer.bounds.size.y > 0) {
			    	// A zero-size bounds counts as empty. Encapsulating it would pull the origin
			    	// into the result, so the first renderer replaces it instead.
			    	if (mergedBounds.size.x > 0 || mergedBounds.size.y > 0)
			    		mergedBounds.Encapsulate(renderer.bounds);
			    	else
			    		mergedBounds = renderer.bounds;
		    	}
	    	}
	    }
	    
		foreach (Transform child in go.transform) {
	    	UpdateMaterials(child.gameObject, ref mergedBounds);
	    }		
	}
	
	
	/// <summary>
	/// Captures center and size the first time a collider is seen, before any trimming alters them.
	/// The bounds center is stored relative to the object so it follows the object when it moves.
	/// </summary>
	private BoxColliderInfo GetBoxColliderOrgSize(BoxCollider box) {
		for (int i = 0; i < boxCollidersOrgSize.Count; i++) {
			if (box == boxCollidersOrgSize[i].box) {
				return boxCollidersOrgSize[i];
			}
		}
		
		BoxColliderInfo info = new BoxColliderInfo();
		info.box = box;
		info.center = box.center;
		info.size = box.size;
		info.bounds = box.bounds;
		info.bounds.center = info.bounds.center - box.gameObject.transform.position;
		
		boxCollidersOrgSize.Add(info);
		return info;
	}
	
	
	private void UpdateColliders(GameObject go) {
		//NOTE: this needs to run after all scroll positions are established
		//NOTE: same as as UpdateMaterials, must run also for all disabled objects (influence changes in scroll).
	    Collider[] colliders = go.GetComponents<Collider>();
	    
					        
	    if (colliders != null) {
		    for (int i = 0; i < colliders.Length; i++) {
		    	// Only box colliders are trimmed. Any other collider is reported and left as it
		    	// is.
		    	if (! (colliders[i] is BoxCollider)) {
		    		Debug.LogError("Error - " +  go.name + " - collider inside ClippedScroll must be BoxCollider");
		    	} else {
		    		BoxCollider box = colliders[i] as BoxCollider; 
		    		BoxColliderInfo info = GetBoxColliderOrgSize(box);
		    		
		    		Vector2 p_scale = Scale(go, true);
		    		Bounds primBounds = info.bounds;
		    		// Re-applies the stored offset at the object's current position, because the
		    		// box's own bounds change with each trim.
		    		primBounds.center = go.transform.position + info.bounds.center; 
		    		// forget rotation, primitive bounds works only with scale + center!
		    		// primBounds is fixed by Awake assuming it's center to be on zero offset from gameObject
		    		// this code corrects the center

		    		if (primBounds.max.x < clipArea.min.x || primBounds.min.x > clipArea.max.x ||
		    		primBounds.max.y < clipArea.min.y || primBounds.min.y > clipArea.max.y)
		    		{
		    			box.enabled = false;
		    		}
		    		else
		    		{
		    			Renderer r = go.GetComponent<Renderer>();
		    			MUI_click_Effect cl = go.GetComponent<MUI_click_Effect>();
		    			// A disabled renderer or click effect leaves the box's enabled state and
		    			// size as they are.
		    			if (r != null && ! r.enabled) { 
		    				//do nothing for disabled items
		    			} else if (cl != null && cl.IsDisabled()) {
		    				//do nothing for disabled items
		    				
		    			} else {
		    				box.enabled = true;
			    			if (primBounds.min.x >= clipArea.min.x && primBounds.max.x <= clipArea.max.x &&
			    				primBounds.min.y >= clipArea.min.y && primBounds.max.y <= clipArea.max.y) {
			    				// Fully inside the clip window, so the original box is restored.
			    				box.center = info.center;
			    				box.size = info.size;
			    			} else {
			    				// Intersection with the clip window, in the object's local units.
			    				// For example, a box spanning x 2..6, a clip max of 5, and the
			    				// object at x 4 with scale 2 give -1..0.5, center -0.25 and size
			    				// 1.5.
			    				float p_minX = (Mathf.Max(primBounds.min.x,clipArea.min.x) - go.transform.position.x) / p_scale.x;
			    				float p_maxX = (Mathf.Min(primBounds.max.x,clipArea.max.x) - go.transform.position.x) / p_scale.x;
			    				float p_minY = (Mathf.Max(primBounds.min.y,clipArea.min.y) - go.transform.position.y) / p_scale.y;
			    				float p_maxY = (Mathf.Min(primBounds.max.y,clipArea.max.y) - go.transform.position.y) / p_scale.y;
			    				box.center = new Vector3((p_minX + p_maxX) / 2, (p_minY + p_maxY) / 2,box.center.z);
			    				box.size = new Vector3(p_maxX - p_minX, p_maxY - p_minY, box.size.z);
			    			} // ifs
			    		} // disabled check
		    		} // boundaries
		    	} // script check for collider
		    } // foreach collider
	    } // if
	    
		foreach (Transform child in go.transform) {
	    	UpdateColliders(child.gameObject);
	    }	
	    
	}
	
	private void UpdateAfterChanged() {
		Vector2 p_scale = Scale();
		// calculate plane boundaries (clipping is done in shader)
		clipArea.center = transform.position;
		
		// Clip window in world units. scrollSize is local, so it is multiplied by the parent
		// scale.
		clipArea.size = p_scale * scrollSize;
		// calculate ranges of scrolling
		Bounds p_contentBounds = new Bounds(Vector3.zero, Vector3.zero);
		
		UpdateMaterials(container, ref p_contentBounds);
		
		// margin bounds just a bit so rounding errors won't flick the scrolls too easily
		if (p_contentBounds.size.x > clipArea.size.x) p_contentBounds.min -= new Vector3(boundsMarginX,0,0);
		// Extends the content downward by 0.1 so rounding does not toggle the vertical bar.
		if (p_contentBounds.size.y > clipArea.size.y) p_contentBounds.min -= new Vector3(0,boundsMarginY,0); 
		// NOTE: position adjustmemt 0.1f because scale seems to be offset by small amount
		
		// make sure there's object
		if (p_contentBounds.size.x > 0 || p_contentBounds.size.y > 0)
		    p_contentBounds.center -= new Vector3(container.transform.localPosition.x * p_scale.x, container.transform.localPosition.y * p_scale.y, 0);

		Vector3 minMargin = Vector3.zero;
		Vector3 maxMargin = Vector3.zero;

		// An axis without a scrollbar object gets zero margin and cannot scroll, even when its
		// content overflows.
		if (p_contentBounds.size.x > clipArea.size.x && scrollbarHorz != null) {
			// minMargin is how far the container may move left to bring the content's right edge
			// to the clip edge; maxMargin is the same for the left edge. For example, a clip of
			// -3..3 and content of -3..9 at scale 1 give a range of -6..0.
			if (p_contentBounds.max.x > clipArea.max.x)
				minMargin.x = -(p_contentBounds.max.x - clipArea.max.x) / p_scale.x;
			else
				minMargin.x = 0;
			minMargin.x = Mathf.Min(minMargin.x, 0);

			if (p_contentBounds.min.x < clipArea.min.x)
				maxMargin.x = (clipArea.min.x - p_contentBounds.min.x) / p_scale.x;
			else
				maxMargin.x = 0;				
			maxMargin.x = Mathf.Max(maxMargin.x, 0);
			
			// set new scroll bar scale:
			// limited by minimum of 0.2f because otherwise it doesn't look like one ;) 
			Vector3 p_scrollbarScale  = scrollbarHorz.transform.localScale;
			// Bar length is the visible share, floored at 0.2. For example, 6 of 24 gives 0.25,
			// and 6 of 60 gives 0.2.
			p_scrollbarScale.x = scrollbarHorz_scale.x * Mathf.Max(clipArea.size.x / p_contentBounds.size.x, minScrollbarSize);
			scrollbarHorz.transform.localScale = p_scrollbarScale;
			
			scrollbarHorz.SetActive(true);
			scrollbarHorz.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
		} else {
			minMargin.x = 0;
			maxMargin.x = 0; 
			if (scrollbarHorz != null) scrollbarHorz.SetActive(false);
		}
		
		if (p_contentBounds.size.y > clipArea.size.y && scrollbarVert != null) {
			if (p_contentBounds.max.y > clipArea.max.y)
				minMargin.y = -(p_contentBounds.max.y - clipArea.max.y) / p_scale.y;
			else
				minMargin.y = 0;
			minMargin.y = Mathf.Min(minMargin.y, 0);
			
			if (p_contentBounds.min.y < clipArea.min.y)
				maxMargin.y = (clipArea.min.y - p_contentBounds.min.y) / p_scale.y;
			else
				maxMargin.y = 0;
			maxMargin.y = Mathf.Max(maxMargin.y, 0);
			
			Vector3 p_scrollbarScale  = scrollbarVert.transform.localScale;
			p_scrollbarScale.y = scrollbarVert_scale.y * Mathf.Max(clipArea.size.y / p_contentBounds.size.y, minScrollbarSize);
			scrollbarVert.transform.localScale = p_scrollbarScale;
			
			scrollbarVert.SetActive(true);
			scrollbarVert.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
		} else {
			minMargin.y = 0;
			maxMargin.y = 0; 
			if (scrollbarVert != null) scrollbarVert.SetActive(false);
		}
		
		scrollMargin.min = minMargin;
		scrollMargin.max = maxMargin;
		
		UpdateScroll();
		
	}
	
	private void UpdateScroll() {
		Vector3 p_temppos = container.transform.localPosition;
		// The container's local position is the scroll offset, and it always stays within the
		// margins.
		p_temppos.x = Mathf.Clamp(p_temppos.x, scrollMargin.min.x, scrollMargin.max.x);
		p_temppos.y = Mathf.Clamp(p_temppos.y, scrollMargin.min.y, scrollMargin.max.y);
		container.transform.localPosition = p_temppos;

		if (scrollbarHorz != null && scrollbarHorz.activeSelf && scrollMargin.size.x > 0) {
			Vector3 p_scrollbar = scrollbarHorz.transform.localPosition;
			// t = (pos - min)/size runs from 0 to 1 across the range, and the bar moves from plus
			// to minus half its free travel. For example, with scrollSize 6 and a bar ratio of
			// 0.25, t = 0 places it at 2.25 and t = 1 at -2.25.
			p_scrollbar.x = (0.5f - (p_temppos.x - scrollMargin.min.x) / scrollMargin.size.x) * 
				(1 - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
			scrollbarHorz.transform.localPosition = p_scrollbar;
		}
		if (scrollbarVert != null && scrollbarVert.activeSelf && scrollMargin.size.y > 0) {
			Vector3 p_scrollbar = scrollbarVert.transform.localPosition;
			
			p_scrollbar.y = (0.5f - (p_temppos.y - scrollMargin.min.y) / scrollMargin.size.y) * 
				(1 - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y) * scrollSize.y;
			
			scrollbarVert.transform.localPosition = p_scrollbar;
		}
		
		// Runs on every scroll step and walks the whole container tree.
		UpdateColliders(container);
	}

	private void Scroll(float x, float y) {
		Vector3 p_temppos = container.transform.localPosition;
		p_temppos.x = Mathf.Clamp(p_temppos.x + x, scrollMargin.min.x, scrollMargin.max.x);
		p_temppos.y = Mathf.Clamp(p_temppos.y + y, scrollMargin.min.y, scrollMargin.max.y);
		container.transform.localPosition = p_temppos;

		UpdateScroll();
	}
	
	/// <summary>
	/// Maps a pixel to world space for an orthographic camera: 2 × orthographicSize spans the
	/// screen height, and x is scaled by the aspect ratio.
	/// </summary>
	private bool IsScreenPointInClipArea(Vector3 p) {
		if (MUI_Input.GetCamera() == null) return false;
		
		// transform @p screen coordinate to clip area
		Vector3 p_wP = new Vector3(
			MUI_Input.GetCamera().transform.position.x + (p.x / Screen.width - 0.5f) * MUI_Input.GetCamera().orthographicSize * 2 * Screen.width / Screen.height,
			MUI_Input.GetCamera().transform.position.y + (p.y / Screen.height - 0.5f)* MUI_Input.GetCamera().orthographicSize * 2,
			0
		);
		
		// is it on clip plane? No -> do nothing
		if (p_wP.x < clipArea.min.x || p_wP.x > clipArea.max.x || p_wP.y < clipArea.min.y || p_wP.y > clipArea.max.y) return false;
		
		return true;
	}
	
	const float minScrollbarSize = 0.2f;
	
	const float mouseWheelSpeed = 5.0f;
	const float boundsMarginX = 0.1f;
	const float boundsMarginY = 0.1f;
	
	
	public void OnScrollBarDown(MUI_ClippedScroll_Bar bar, bool down) {
		if (bar != null && bar.gameObject == scrollbarVert) scrollbarVertDown = down;
		if (bar != null && bar.gameObject == scrollbarHorz) scrollbarHorzDown = down;
	}
	
	private void StepDrag() {
		// A released drag, a frozen scroll, or nothing to scroll clears all drag state.
		if (! MUI_Input.drag || freezeScroll || (scrollMargin.size.x <= 0 && scrollMargin.size.y <= 0) || MUI_Input.GetCamera() == null) {
			dragging = false;
			dragScrollbarVert = false;
			dragScrollbarHorz = false;
			return;
		}
		// What is being dragged is decided only at drag start, and the bar's down flag is consumed
		// at that point.
		if (!dragging) {
			dragging = true;
			if (scrollbarVertDown) {
				scrollbarVertDown = false;
				dragScrollbarVert = true;
				dragScrollbarHorz = false;
			} else if (scrollbarHorzDown) {
				scrollbarHorzDown = false;
				dragScrollbarHorz = true;
				dragScrollbarVert = false;
			} else {
				dragScrollbarVert = false;
				dragScrollbarHorz = false;
			}
		}
		
		// Converts drag pixels to local units: pixels / Screen.height × 2 × orthographicSize gives
		// world units, then dividing by the parent scale gives local units. For example, 100 px on
		// a 1000 px screen with size 5 and scale 2 gives 0.5.
		Vector2 p_diff = MUI_Input.vDrag / Screen.height * MUI_Input.GetCamera().orthographicSize * 2 / Scale();

		if (dragScrollbarHorz && scrollbarHorz != null) {
			// drag scroll bar
			// NOTE: already in plain coordinates that don't get scroller
			Vector3 p_scrollbar = scrollbarHorz.transform.localPosition;
			float maxScroll = 0.5f * (1 - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
			float minScroll = -0.5f * (1 - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
			p_scrollbar.x = Mathf.Clamp(p_scrollbar.x + p_diff.x, minScroll, maxScroll);
			scrollbarHorz.transform.localPosition = p_scrollbar;
			
			// adjust scroll too
			Vector3 p_scroll = container.transform.localPosition;
			// Inverse of the mapping in UpdateScroll. The 0.00001 floor avoids dividing by zero
			// when the bar fills its track.
			p_scroll.x = scrollMargin.min.x - 
				(p_scrollbar.x / Mathf.Max((1 - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x, 0.00001f) - 0.5f) *
				scrollMargin.size.x;
			container.transform.localPosition = p_scroll;
			
			UpdateScroll();
		} else if (dragScrollbarVert && scrollbarVert != null) {
			// drag scroll bar
			Vector3 p_scrollbar = scrollbarVert.transform.localPosition;
			float maxScroll = 0.5f * (1 - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y) * scrollSize.y;
			float minScroll = -0.5f * (1 - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y) * scrollSize.y;
			p_scrollbar.y = Mathf.Clamp(p_scrollbar.y + p_diff.y, minScroll, maxScroll);
			scrollbarVert.transform.localPosition = p_scrollbar;
			
			// adjust scroll too
			Vector3 p_scroll = container.transform.localPosition;
			p_scroll.y = scrollMargin.min.y - 
				(p_scrollbar.y / Mathf.Max((1 - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y) * scrollSize.y, 0.00001f) - 0.5f) *
				scrollMargin.size.y;
			container.transform.localPosition = p_scroll;
			
			UpdateScroll();
		} else {
			// scroll the map / scroller
			
			if (IsScreenPointInBounds(MUI_Input.dragStart) == false) {
				return;
			}
			
			// Drops movement along an axis that cannot scroll.
			if (scrollMargin.size.x <= 0) p_diff.x = 0;
			if (scrollMargin.size.y <= 0) p_diff.y = 0;
			
			Scroll(p_diff.x, p_diff.y);
		}
		
	}
	
	private void StepMouseWheel() {
		float p_scroll = Input.GetAxis("Mouse ScrollWheel"); 
		
		// Dead zone that ignores small wheel values.
		if (Mathf.Abs(p_scroll) < 0.1f) return;
		
		if (freezeScroll || IsScreenPointInBounds(Input.mousePosition) == false) {
			return;
		}
		
		// NOTE: y scroll takes presedence over x scroll (menus are typically more vertical)
		
		if (scrollMargin.size.y > 0) {
			// The y axis wins when both could scroll. A positive wheel value lowers the container,
			// at 5 local units per wheel unit.
			Scroll(0, - p_scroll * mouseWheelSpeed);
		} else if (scrollMargin.size.x > 0) {
			Scroll(p_scroll * mouseWheelSpeed, 0);
		}
		
	}
}

using UnityEngine;

/// <summary>
/// Keeps a TextMesh inside an area W wide and H high (in the units of its parent) by shrinking its
/// characterSize, never above the size it started with.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class MUI_setup_TextArea : MonoBehaviour
{
	public float W = 5;
	public float H = 1;

	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
		orgCharacterSize = textMesh.characterSize;
	}

	void Start()
	{
		Fit();
	}

	public void TextChangedAfterLineBreak()
	{
		// a line break that wakes first may wrap in its OnEnable, before this wakes; Start fits then
		if (textMesh != null)
		{
			Fit();
		}
	}

	protected void Fit()
	{
		textMesh.characterSize = orgCharacterSize;

		// the area is in the parent's units, so only the parents' scales count
		Vector2 parentScale = new Vector2(1, 1);
		for (Transform t = transform.parent; t; t = t.parent)
		{
			parentScale.x *= t.localScale.x;
			parentScale.y *= t.localScale.y;
		}

		Vector3 size = GetComponent<Renderer>().bounds.size;
		float factor = 1;
		if (size.x > W * parentScale.x)
		{
			factor = W * parentScale.x / size.x;
		}
		if (size.y > H * parentScale.y)
		{
			factor = Mathf.Min(factor, H * parentScale.y / size.y);
		}
		textMesh.characterSize = orgCharacterSize * factor;
	}

	protected TextMesh textMesh;
	protected float orgCharacterSize = 1;
}

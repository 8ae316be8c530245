using UnityEngine;

/// <summary>
/// A button's click effect; here only its disabled state.
/// </summary>
public class MUI_click_Effect : MonoBehaviour
{
	public bool disabled = false;

	public bool IsDisabled()
	{
		return disabled;
	}
}

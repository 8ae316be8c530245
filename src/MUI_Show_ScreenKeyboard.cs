using UnityEngine;

/// <summary>
/// Clicked, it shows its on-screen keyboard for its input field.
/// </summary>
public class MUI_Show_ScreenKeyboard : MonoBehaviour
{
	public MUI_ScreenKeyboard screenKeyboard;
	public MUI_InputText inputText;
	public string label = "";
	public GameObject hideScreen;

	public void Click()
	{
		screenKeyboard.Show(inputText, label, hideScreen);
	}
}

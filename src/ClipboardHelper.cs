using UnityEngine;

public class ClipboardHelper
{
	/// <summary>
	/// The system clipboard.
	/// </summary>
	public static string clipBoard
	{
		get
		{
			return GUIUtility.systemCopyBuffer;
		}
		set
		{
			GUIUtility.systemCopyBuffer = value;
		}
	}
}

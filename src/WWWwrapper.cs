using UnityEngine;

/// <summary>
/// The project's wrapper of Unity's WWW; on WebGL the request goes through the server's proxy.
/// </summary>
public class WWWwrapper : CustomYieldInstruction
{
	public WWWwrapper(string url, WWWForm form)
	{
		www = new WWW(CloudSave_Utils.GetWebGLUrlProxy(url), form);
	}


	public override bool keepWaiting
	{
		get
		{
			return !www.isDone;
		}
	}


	public string text
	{
		get
		{
			return www.text;
		}
	}


	public string error
	{
		get
		{
			return www.error;
		}
	}


	public void Dispose()
	{
		www.Dispose();
	}


	public static string EscapeURL(string s)
	{
		return WWW.EscapeURL(s);
	}


	protected WWW www;
}

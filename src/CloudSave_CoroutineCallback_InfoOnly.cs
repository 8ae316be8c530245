/// <summary>
/// Wraps a callback for a nested coroutine and passes on only its info messages, so the outer
/// callback sees one start and one end.
/// </summary>
public class CloudSave_CoroutineCallback_InfoOnly : CloudSave_CoroutineCallback
{
	public CloudSave_CoroutineCallback_InfoOnly(CloudSave_CoroutineCallback _callback)
	{
		callback = _callback;
	}


	public void OnStartCoroutine(CloudSave_ServerCoroutine coroutine)
	{
	}


	public void OnEndCoroutine(CloudSave_ServerCoroutine coroutine)
	{
	}


	public void InfoMessage(string strMsg, bool warning)
	{
		if(callback != null)
		{
			callback.InfoMessage(strMsg, warning);
		}
	}


	public void InfoMessage(string strMsg1, string strMsg2, bool warning)
	{
		if(callback != null)
		{
			callback.InfoMessage(strMsg1, strMsg2, warning);
		}
	}


	protected CloudSave_CoroutineCallback callback;
}

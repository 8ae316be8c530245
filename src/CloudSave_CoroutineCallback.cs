/// <summary>
/// What the game hands in to hear of a coroutine: its start, its end and its info messages.
/// </summary>
public interface CloudSave_CoroutineCallback
{
	void OnStartCoroutine(CloudSave_ServerCoroutine coroutine);
	void OnEndCoroutine(CloudSave_ServerCoroutine coroutine);
	void InfoMessage(string strMsg, bool warning);
	void InfoMessage(string strMsg1, string strMsg2, bool warning);
}

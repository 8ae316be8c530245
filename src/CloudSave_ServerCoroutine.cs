/*
 * Defines the common base for server requests that run as Unity coroutines. The static Instantiate
 * factory creates a new GameObject named after the requested CoroutineType, adds the matching
 * subclass component and stores the callback on it. Subclasses override GetCoroutineType, Run and
 * GetResult. Run is expected to call CallOnStart first and CallOnEnd last, so that IsRunning and
 * the callback's start and end notifications bracket the request. The protected helpers send
 * messages through the callback when one is set, and read the game ID, version and save name from
 * CloudSave_GameInterface.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class
/// This class is the "interface" of Cloudsave and is what you need to implement server coroutine for your needs
/// </summary>
public class CloudSave_ServerCoroutine : MonoBehaviour
{
	/// <summary>
	/// Implement here your own coroutine type
	/// </summary>
	public enum CoroutineType
	{
	    ChangePassword,
	    LoadGameSave,
	    Login,
		OpenSSLSession,
		SendResetPassword,
    	StoreGameSave,
		SetNewsletter,
		DeleteAccount,
	}


	/// <summary>
	/// create a coroutine
	/// </summary>
	/// <param name="type">Enum CoroutineType</param>
	/// <param name="callback">Instance of CloudSave_CoroutineCallback</param>
	public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback)
	{
		// Defaults to an object that Unity removes on the next scene load.
		return Instantiate(type,callback,false);
	}


    public static CloudSave_ServerCoroutine Instantiate(CoroutineType type, CloudSave_CoroutineCallback callback, bool dontDestroyOnLoad)
    {
		// The GameObject takes the enum member's name, e.g. "StoreGameSave", so each running
		// request appears under that name in the scene hierarchy.
		GameObject go = new GameObject(System.Enum.GetName(typeof(CoroutineType),type));
		if( dontDestroyOnLoad )
		{
			DontDestroyOnLoad(go);
		}
		CloudSave_ServerCoroutine coroutine = null;
		switch(type)
		{
		case CoroutineType.ChangePassword:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_ChangePassword>(); break;
		case CoroutineType.LoadGameSave:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_LoadGameSave>(); break;
		case CoroutineType.Login:			coroutine =	go.AddComponent<CloudSave_ServerCoroutine_Login>(); break;
		case CoroutineType.OpenSSLSession:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_OpenSSLSession>(); break;
		case CoroutineType.SendResetPassword:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_SendResetPassword>(); break;
		case CoroutineType.StoreGameSave:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_StoreGameSave>(); break;
		case CoroutineType.SetNewsletter:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_SetNewsletter>(); break;
		case CoroutineType.DeleteAccount:	coroutine =	go.AddComponent<CloudSave_ServerCoroutine_DeleteAccount>(); break;
		}
		
		// Null is reached only when type has no case in the switch above, such as an integer cast
		// to CoroutineType.
		if(coroutine == null)
		{
			return null;
		}
		coroutine.callback = callback;
		return coroutine;
    }


	/// <summary>
	/// The base versions of GetCoroutineType, Run and GetResult only log an error and return a
	/// placeholder, so subclasses override them.
	/// </summary>
	public virtual CoroutineType GetCoroutineType()
	{
		Debug.LogError("must be implemented");
		return CoroutineType.Login;
	}


    public virtual IEnumerator Run()
    {
		Debug.LogError("must be implemented");
        yield break;
    }


	public virtual bool GetResult()
	{
		Debug.LogError("must be implemented");
		return false;
	}


	/// <summary>
	/// Destroys the whole host GameObject made by Instantiate, not just this component.
	/// </summary>
	public void Destroy()
	{
		Destroy(this.gameObject);
    }


	public bool IsRunning()
	{
		return isRunning;
	}


	protected void CallOnStart()
	{
		// Set before notifying, so the callback already sees IsRunning() as true.
		isRunning = true;
		if(callback != null)
		{
			callback.OnStartCoroutine(this);
		}
	}


	protected void CallOnEnd()
	{
		// Cleared before notifying, so an end handler sees the request as finished and can read
		// GetResult or destroy it.
		isRunning = false;
		if(callback != null)
		{
			callback.OnEndCoroutine(this);
		}
	}


	protected void InfoMessage(string strMsg, bool warning)
	{
		if(callback != null)
		{
			callback.InfoMessage(strMsg, warning);
		}
	}


	protected void InfoMessage(string strMsg1, string strMsg2, bool warning)
	{
		if(callback != null)
		{
			callback.InfoMessage(strMsg1, strMsg2, warning);
		}
	}


	protected string GetGameID()
	{
		return CloudSave_GameInterface.instance.GetGameID();
	}


	protected string GetGameVersion()
	{
		return CloudSave_GameInterface.instance.GetGameVersion();
	}


	protected string GetSaveName()
	{
		return CloudSave_GameInterface.instance.GetSaveName();
	}


	/// <summary>
	/// Set only by Instantiate and may be null, so every use checks it first.
	/// </summary>
	protected CloudSave_CoroutineCallback callback;
	protected bool isRunning;
}

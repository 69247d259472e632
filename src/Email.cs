/*
 * Opens the device mail client with a mailto link to a fixed address, logging it first, with the
 * subject URL-escaped and the body passed in unchanged.
 */
using UnityEngine;

public class Email : MonoBehaviour
{ 
	private string emailAddress = "levels@studio.example";
	private string subject = "AtomPop Level";
	public void Send(string body)
	{
		string url = emailAddress;
		string escaped = EscapeURLFunction(subject);
		Debug.Log("mailto:" + url + "?subject=" + escaped + "&body="+body);
		Application.OpenURL("mailto:"+url+"?subject="+escaped+"&body="+body);
	}
	
	string EscapeURLFunction (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}

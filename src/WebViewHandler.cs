using UnityEngine;

/// <summary>
/// The native web view of the iOS app, reached as Singleton&lt;WebViewHandler&gt;.Instance. Without
/// a device view it keeps the page it was asked to show (url) and whether it is open.
/// </summary>
[System.Serializable]
public class WebViewHandler : Singleton<WebViewHandler>
{
	public string url = "";
	public bool isOpen = false;

	public virtual void openURL(string _url)
	{
		url = _url;
		isOpen = true;
		Debug.Log("WebViewHandler: open " + _url);
	}
}

/*
 * Passes RenderPlayer.renderPlayer.LoadBundle the bundle URL, its last non-empty slash-separated
 * segment and an empty string.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class BundleUrlOpener : MonoBehaviour {

	/* serialized */
	[HideInInspector]
	public string additionalProperties;
	public string bundleUrl;
	
	/* default functions */
	
	public BundleUrlOpener ()
	{
		this.bundleUrl = "";
	} 
	
	/* custom functions */

	public virtual void OpenBundleUrl ()
	{		
		object[] args = new object[]{};
		args = args.Concat(new object[]{bundleUrl}).ToArray();
		
		string[] splitUrl = bundleUrl.Split(new char[]{'/'});
		// Scanning from the end skips the empty piece a trailing slash leaves: bundles/scene/
		// gives scene.
		for (int i = splitUrl.Length - 1; i >= 0; i--)
		{
			if (!kUtils.StringEmpty(splitUrl[i]))
			{
				args = args.Concat(new object[]{splitUrl[i]}).ToArray();
				break;
			}
		}

		args = args.Concat(new object[]{""}).ToArray();
		
		RenderPlayer.renderPlayer.LoadBundle(args);
	}	
}

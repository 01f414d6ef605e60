/*
 * Checks the URL the player runs from against allowed protocol prefixes, IP hosts and domain
 * suffixes, and switches into a penalty state when none match. The penalty sets the hijacked flag
 * and schedules a contact dialog after ten seconds. It also lowers the frame rate again and again
 * to a random small value. Awake creates the material exposed for that state. SiteCheck is a
 * separate browser-side check that runs script in the page and sends it to a report address with
 * the Base64-encoded page URL.
 */
using System.Linq;
using UnityEngine;
using System;

[System.Serializable]
public class kSiteLock: kAsset {
	private bool lockenabled = true;
	
	private string[] domains = new string[] {
		"portal-cn.example",
		"portal-vn.example",
		"portal.example",
		"portal-hu.example",
		"portal-th.example",
		"portal-th2.example",
		"portal.partner-cn.example",
		"resources.partner-cn.example",
		"cdn.portal.partner-cn.example",
		"cdn-a.example"
	};

	private string[] ipaddresses = new string[] {
		"192.168.50.252"
	};

	private string[] protocols = new string[] {
		"iosappgroup://",
		"file:///private/var/mobile/Containers/Shared/AppGroup/"
	};
	
	public bool hijacked = false;
	
	[HideInInspector]public Material hijackedMaterial;
	
	//Used to validate the site on a web player
	private string regular_expression;
	private string reportURL = "http://report.sitelock.example";
	
	public virtual void Awake(){
		// Shader.Find looks the shader up by name and returns null when it is not included in the
		// build.
		hijackedMaterial = new Material (Shader.Find("Hidden/QUANOVEX/Hijacked"));
	}

	public virtual void GenerateRandomFrameRate(){
		float rf = UnityEngine.Random.Range(4f, 8f);
		// The float Range is inclusive at both ends, so flooring gives 4 to 7 and, only at the
		// exact upper end, 8; the same value goes to the global and to Unity's target.
		kGlobals.frameRate = Mathf.FloorToInt(rf);
		UnityEngine.Application.targetFrameRate = Mathf.FloorToInt(rf);
	}

	/// <summary>
	/// Marks this player as hijacked unless the URL passes one of three checks: it starts with an
	/// allowed protocol prefix, its host equals a listed IP address, or its host ends in a listed
	/// domain. Development mode and kGlobals.telrilia also skip the penalty.
	/// </summary>
	public virtual void URLCheck(string _url){
		int done = 0, i = 0;
		bool valid = false;
		bool inDevelopment = false;

		for (i=0; i<protocols.Length; i++) {
			// IndexOf == 0 means the raw URL starts with the prefix; this test runs before the
			// protocol is stripped.
			if (_url.IndexOf (protocols [i]) == 0) {
				valid = true;
			}
		}

		_url = kUtils.RemoveProtocol(_url);

		// parts[0] is the host, the text before the first slash; both the IP and the domain tests
		// use it.
		string[] parts = _url.Split(new char[]{'/'});

		for (i=0; i<ipaddresses.Length; i++) {
			if (kUtils.StringsEqual(ipaddresses[i], parts[0])) {
				valid = true;
			}
		}
		
		//For custom domains
		if (!valid){			
			string cdnUrl = "";
			
			if (!String.IsNullOrEmpty(RenderPlayer.downloadManager.GetCdnUrl())) {
				cdnUrl = RenderPlayer.downloadManager.GetCdnUrl();
			}
			
			cdnUrl = kUtils.RemoveProtocol(cdnUrl);
			cdnUrl = cdnUrl.Trim(new char[]{'/', '\\'});
			
			if (!String.IsNullOrEmpty(cdnUrl)) {
				domains = domains.Concat(new string[]{ cdnUrl }).ToArray();
			}
		}

		for (i=0; i<domains.Length; i++) {
			// Domains match by dot-separated labels from the right. Domain a.b matches host x.a.b
			// because b and a equal the host's last two labels. Host xa.b fails at the second
			// label, and a domain with more labels than the host is skipped.
			string[] parts_domain = domains[i].Split(new char[]{'.'});
			string[] parts_host = parts[0].Split(new char[]{'.'});

			if (parts_domain.Length <= parts_host.Length) {
				for (done=1; done<=parts_domain.Length; done++) {
					if (!kUtils.StringsEqual(parts_domain[parts_domain.Length-done], parts_host[parts_host.Length-done])) {
						break;
					}
					else if (parts_domain.Length == done) {
						valid = true;
					}
				}
			}
		}

		if (RenderPlayer.renderPlayer.IsInModeGroup(RenderPlayerModeGroups.Development)) {
			inDevelopment = true;
		}

		// The penalty applies only when all three exemptions fail; CancelInvoke first clears every
		// pending invoke on this component so repeated checks do not stack schedules.
		if (!kGlobals.telrilia && !valid && !inDevelopment) {
			CancelInvoke();
			Invoke("ShowContactDialog", 10f);
			
			// The first frame-rate drop comes after 5 to 7 seconds, then another every 3 seconds.
			InvokeRepeating("GenerateRandomFrameRate", UnityEngine.Random.Range(5f, 7f), 3f);
			hijacked = true;
		}
	}

	public virtual void ShowContactDialog(){
		k.windowDialogManager.ShowUnknownErrorContactDialog();
	}
	
	public virtual void SiteCheck(){
		// The test runs in the page against document.domain, with the regular expression inserted
		// into a JavaScript string literal; on no match the page is redirected.
		UnityEngine.Application.ExternalEval(@"if(!(new RegExp('" + regular_expression +@"')).test(document.domain)) { document.location='"+reportURL+"/url/" + Base64EncodeURL() + "'; }");
	}
	
	public virtual string Base64EncodeURL() {
		// Encodes the player's absolute URL as UTF-8 bytes, then as standard Base64.
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(UnityEngine.Application.absoluteURL);
		return System.Convert.ToBase64String(plainTextBytes);
	}
}

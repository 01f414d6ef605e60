/*
 * Queues visibility requests as (main, sub) id pairs and works through them from Update, one pair
 * at a time. For each pair it downloads a newline-separated list and hands it to the sibling
 * RenderPlayerMenuDataManager. AddIdPair appends only unseen pairs. Each frame UpdateList takes
 * the earliest unused pair and starts the download coroutine, which holds listGatheringInProgress
 * so only one request runs at once. When no unused pair remains, OnVisibilityUpdate is broadcast
 * once, and again only after another pair has been added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class RenderPlayerMenuAccessManager : MonoBehaviour {
	[HideInInspector]
	public string additionalProperties;
	
	/// <summary>
	/// Each pair is fetched at most once: PairRegistered keeps duplicates out and GetLastIdPair
	/// marks a pair used when it hands it out.
	/// </summary>
	public RenderPlayerMenuAccessManagerIdPair[] idpairs = new RenderPlayerMenuAccessManagerIdPair[0];
	public WWW messageWWW;
	/// <summary>
	/// Inspector switch: when set, the next Update clears all pairs and turns the switch off again.
	/// </summary>
	public bool resetIdPairs = false;
	/// <summary>
	/// GetList substitutes the pair's ids for %MAIN% and %SUB% as they are, without escaping.
	/// </summary>
	private string accessUrlTemplate = "http://mobile.menulist.example/list.php?main=%MAIN%&sub=%SUB%";
	
	private DownloadStruct messageDownload;
	private RenderPlayerMenuDataManager renderPlayerMenuDataManager;
	private bool listGatheringInProgress = false;
	/// <summary>
	/// Limits OnVisibilityUpdate to one broadcast per drained queue; AddIdPair clears it so the
	/// queue's next drain broadcasts again.
	/// </summary>
	private bool updateMessageSent = false;
	
	
	public virtual void Awake () {
		renderPlayerMenuDataManager = GetComponent<RenderPlayerMenuDataManager>();
	}
	
	public virtual void Start () {
		if(Application.isPlaying) {
			// Registers the empty pair ("", ""), which UseList routes to the main category list.
			UpdateVisibility();
		}
	}
	
	public virtual void Update () {
		if(resetIdPairs) {
			ResetIdPairs();
			resetIdPairs = false;
		}
		UpdateList();
	}
	
	public virtual void ResetIdPairs () {
		idpairs = new RenderPlayerMenuAccessManagerIdPair[0];
	}
	
	public virtual void AddIdPair (string mainId, string subId) {
		if( !PairRegistered(mainId, subId) ) {
			idpairs = idpairs.Concat(new RenderPlayerMenuAccessManagerIdPair[]{new RenderPlayerMenuAccessManagerIdPair(mainId, subId)}).ToArray();
			updateMessageSent = false;
		}
	}
	
	public virtual bool PairRegistered (string mainId, string subId) {
		int i = 0;
		for(i=0; i<idpairs.Length; i++) {
			if(idpairs[i].mainId == mainId && idpairs[i].subId == subId) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first pair in array order that is not yet used and marks it used, so it is
	/// handed out only once; returns null when every pair is used or the array is empty.
	/// </summary>
	public virtual RenderPlayerMenuAccessManagerIdPair GetLastIdPair () {
		int i = 0;
		for(i=0; i<idpairs.Length; i++) {
			if(!idpairs[i].used) {
				idpairs[i].used=true;
				return idpairs[i];
			}
		}
		return null;
	}
	
	public virtual void UpdateList () {
		if(!listGatheringInProgress) {
			// StartCoroutine runs GetList up to its first yield immediately, so
			// listGatheringInProgress is already true before the next Update checks it.
			GetList(GetLastIdPair());
		}
	}
	
	public virtual void UpdateVisibility () {
		UpdateVisibility("");
	}
	
	public virtual void UpdateVisibility (string mainId) {
		UpdateVisibility(mainId, "");
	}
	
	public virtual void UpdateVisibility (string mainId, string subId) {
		AddIdPair(mainId, subId);
	}
	
	//-------------- INTERNAL -----------------
	
	public virtual void GetList (RenderPlayerMenuAccessManagerIdPair idPair) {
		if(idPair!=null) {
			StartCoroutine(GetList (idPair.mainId, idPair.subId) );
		} else {
			if(!updateMessageSent) {
				gameObject.BroadcastMessage("OnVisibilityUpdate", null, SendMessageOptions.DontRequireReceiver);
				updateMessageSent=true;
			}
		}
	}
	
	public virtual IEnumerator GetList (string mainId, string subId) {
		string url = accessUrlTemplate;
		listGatheringInProgress = true;
		
		url = url.Replace("%MAIN%", mainId);
		url = url.Replace("%SUB%", subId);
		
		messageDownload = k.downloadManager.CreateDownload(url);
		yield return StartCoroutine(messageDownload.WaitForDownload());
		
		// On error the pair stays marked used, so it is not requested again; only the log records
		// the failure.
		if(!string.IsNullOrEmpty(messageDownload.error)) {
			Debug.Log("Error: "+messageDownload.error);
		} else {
			UseList(mainId, subId, messageDownload.text);
		}
		
		listGatheringInProgress = false;
	}
	
	public virtual void UseList (string mainId, string subId, string list) {
		int i = 0;
		if(renderPlayerMenuDataManager) {
			// Splitting on newline and trimming each entry also removes carriage returns left by
			// CRLF text.
			string[] sources = list.Split(new char[]{"\n"[0]});
			for(i=0; i<sources.Length; i++) {
				sources[i]=sources[i].Trim();
			}
			// An empty response changes nothing. Otherwise the ids choose the level: both set
			// updates projects, only mainId set updates that main category's subcategories, and an
			// empty mainId updates main categories; for example ("a", "") calls
			// UpdateSubCategoryVisibility("a", sources).
			if(list!="") {
				if(mainId!="") {
					if(subId!="") {
						renderPlayerMenuDataManager.UpdateProjectVisibility(mainId, subId, sources);
					} else {
						renderPlayerMenuDataManager.UpdateSubCategoryVisibility(mainId, sources);
					}
				} else {
					renderPlayerMenuDataManager.UpdateMainCategoryVisibility(sources);
				}
			}
		}
	}
}

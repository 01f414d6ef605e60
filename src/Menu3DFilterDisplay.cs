/*
 * Shows which icons and languages a project has by toggling child renderer planes, then lays the
 * visible ones out in a row from a pivot. Update reapplies the project data whenever the assigned
 * reference changes, and UseProjectData can force it. indexTable maps plane names to array
 * positions for GetIcon and is built in Start only during play.
 */
using System.Collections;
using System.Linq;
using System;

using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class Menu3DFilterDisplay : MonoBehaviour
{
	//Data
	[HideInInspector]
	public string additionalProperties;
	public RenderPlayerMenuProjectData projectData;
	public Transform iconPivot;
	public Renderer[] iconPlanes;
	public Transform languagePivot;
	public Renderer[] languagePlanes;
	public Renderer planeBackground;
	/// <summary>
	/// Icon and language names share one table, so a language plane named like an icon overwrites
	/// that icon's index; GetIcon checks the name before trusting it.
	/// </summary>
	public Hashtable indexTable = new Hashtable ();

	//LastProjectData
	protected RenderPlayerMenuProjectData lastProjectData;

	//Awake
	public virtual void Awake ()
	{
	}

	//Start
	public virtual void Start ()
	{
		if (Application.isPlaying) {
			InitSearchTable ();
		}
	}

	//Init search table
	public virtual void InitSearchTable ()
	{
		int j = 0;
		indexTable.Clear ();
		for (j = 0; j < iconPlanes.Length; j++) {
			if (!indexTable.Contains (iconPlanes [j].name)) {
				indexTable.Add (iconPlanes [j].name, j);
			} else {
				indexTable [iconPlanes [j].name] = j;
			}
		}
		for (j = 0; j < languagePlanes.Length; j++) {
			if (!indexTable.Contains (languagePlanes [j].name)) {
				indexTable.Add (languagePlanes [j].name, j);
			} else {
				indexTable [languagePlanes [j].name] = j;
			}
		}
	}

	//Get icon
	public virtual Renderer GetIcon (string id)
	{
		int j = 0;
		Renderer icon = null;
		// A stale or missing entry falls back to rebuilding the table and a linear search, so
		// lookup works even if the table was never built; returns null if no icon plane has that
		// name.
		if (indexTable.Contains (id)) {
			int index = System.Convert.ToInt32 (indexTable [id]);
			if (index < iconPlanes.Length && iconPlanes [index].name == id) {
				icon = iconPlanes [index];
			}
		}
		if (icon == null) {
			InitSearchTable ();
			for (j = 0; j < iconPlanes.Length; j++) {
				if (iconPlanes [j].name == id) {
					icon = iconPlanes [j];
					break;
				}
			}
		}
		return icon;
	}

	public virtual void ShowLanguage ()
	{
		int i = 0;
		for (i = 0; i < languagePlanes.Length; i++) {
			languagePlanes [i].enabled = true;
		}
	}

	public virtual void HideLanguage ()
	{
		int i = 0;
		for (i = 0; i < languagePlanes.Length; i++) {
			languagePlanes [i].enabled = false;
		}
	}

	public virtual void SetLayer (int layer)
	{
		int j = 0;
		for (j = 0; j < iconPlanes.Length; j++) {
			iconPlanes [j].gameObject.layer = layer;
		}
		for (j = 0; j < languagePlanes.Length; j++) {
			languagePlanes [j].gameObject.layer = layer;
		}
		if (planeBackground) {
			planeBackground.gameObject.layer = layer;
		}
	}

	//Update
	public virtual void Update ()
	{
		if (lastProjectData != projectData) {
			UseProjectData (projectData);
		}
	}

	//Set icons
	public virtual void UseProjectData ()
	{
		UseProjectData (projectData);
	}

	//Set icons
	public virtual void UseProjectData (RenderPlayerMenuProjectData projectData)
	{
		int j = 0;
		for (j = 0; j < iconPlanes.Length; j++) {
			bool iconBool = false;
			if (projectData) {
				iconBool = projectData.HasIcon (iconPlanes [j].name);
			} else {
				// With no project data every plane shows outside play mode and hides during play.
				if (Application.isPlaying) {
					iconBool = false;
				} else {
					iconBool = true;
				}
			}
			iconPlanes [j].gameObject.SetActive (iconBool);
		}
		for (j = 0; j < languagePlanes.Length; j++) {
			bool iconBool = false;
			if (projectData) {
				iconBool = projectData.HasLanguage (languagePlanes [j].name);
			} else {
				if (Application.isPlaying) {
					iconBool = false;
				} else {
					iconBool = true;
				}
			}
			// A language plane also needs its name to match the current global language.
			languagePlanes [j].gameObject.SetActive (iconBool && LanguageEquals (kGlobals.languageId, languagePlanes [j].name));
		}

		Renderer[] planes = new Renderer[]{ };
		// Language planes are laid out before icons.
		planes = planes.Concat (languagePlanes).ToArray ();
		planes = planes.Concat (iconPlanes).ToArray ();
		UpdatePlanes (planes, iconPivot);
		lastProjectData = projectData;
	}

	public virtual bool LanguageEquals (string lang1, string lang2)
	{
		// Maps "en_us" to "us" and "de_at" to "at" ignoring case, then compares case-sensitively:
		// "EN_US" equals "us", but "US" does not equal "us".
		if (lang1.ToLower () == "en_us") {
			lang1 = "us";
		}
		if (lang2.ToLower () == "en_us") {
			lang2 = "us";
		}

		if (lang1.ToLower () == "de_at") {
			lang1 = "at";
		}
		if (lang2.ToLower () == "de_at") {
			lang2 = "at";
		}

		return lang1 == lang2;
	}

	public virtual void UpdatePlanes (Renderer[] planes, Transform pivot)
	{
		int i = 0;
		int count = 0;
		for (i = 0; i < planes.Length; i++) {
			if (planes [i]) {
				// Each plane sits count half-widths along the pivot's forward axis, scaled by this
				// object's and its parent's Y scale over the icon pivot's; count rises only for
				// visible planes, so a hidden one shares the next visible plane's spot and leaves
				// no gap.
				planes [i].transform.position = pivot.transform.position + pivot.forward * planes [i].transform.localScale.x * 0.5f * count * this.transform.localScale.y / iconPivot.localScale.y * this.transform.parent.localScale.y;
				planes [i].transform.rotation = this.transform.rotation;

				if (planes [i].GetComponent <Renderer> () && planes [i].gameObject.activeSelf && planes [i].GetComponent <Renderer> ().enabled == true) {
					count++;
				}
			}
		}

		// The background shows only when at least one plane is visible.
		if (planeBackground) {
			if (count > 0) {
				planeBackground.enabled = true;
			} else {
				planeBackground.enabled = false;
			}
		}
	}
}

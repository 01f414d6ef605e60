/*
 * Describes a page request by its HTML URL and whether it is a search result page; the constructor
 * stores both unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class MainPageRequest
{
	#region Public Variables
	public string htmlUrl;
	public bool isSearchResultPage;
	#endregion

	#region Constructors

	public MainPageRequest(string htmlURL, bool isSearchResultPage)
	{
		htmlUrl = string.Empty;
		htmlUrl = htmlURL;
		this.isSearchResultPage = isSearchResultPage;
	}
	#endregion
}

using UnityEngine;
using System;

[Serializable]
/// <summary>
/// Window that shows the search
/// </summary>
public class Menu3DSearchWindow : kWindow
{
    public Menu3DManager manager;

    public int imageHeight;

    private Vector2 scrollPosition;

    protected Menu3DSearch search;

    public override void Awake()
    {
        base.Awake();
    }

    public virtual void Start()
    {
    }

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	public override void Update()
    {
		base.Update();
	}

	/// <summary>
	/// Called when drawing the header
	/// </summary>
	protected override void Header(Rect rect, bool isRTL, Event eventReference)
    {
        base.Header(rect, isRTL, eventReference);
    }

    public override void Content(Rect rect, bool isRTL, Event eventReference)
    {
        int r;
        GUIStyle verticalStyle = new GUIStyle("Page Dark Scrollbar");
        GUIStyle resultStyle = new GUIStyle();
        GUIStyle keywordStyle = new GUIStyle("textfield");
        GUIStyle resultTextStyle = new GUIStyle("label");

        // If no Menu3DSearch exists in the scene, search stays null and the keyword field access
        // below throws.
        if (!search)
        {
            search = FindObjectOfType<Menu3DSearch>();
        }
        
        GUILayout.Space(20 * kGlobals.skinSize);
        GUILayout.BeginHorizontal();
        GUILayout.Space(20 * kGlobals.skinSize);
        search.keyword = GUILayout.TextField(search.keyword, keywordStyle);
        GUILayout.Space(20 * kGlobals.skinSize);
        GUILayout.EndHorizontal();
        GUILayout.Space(20 * kGlobals.skinSize);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        // Every result is listed with no limit; unlike the page, the results and their images are
        // not checked for null before use.
        for (r = 0; r < search.searchResults.Length; r++)
        {
            if (search.searchResults[r].image != null)
            { 
                resultStyle.normal.background = search.searchResults[r].image;
                // The width keeps the image's aspect ratio at imageHeight; a 200 by 100 image at
                // height 50 gives 100 px.
                resultStyle.fixedWidth = (search.searchResults[r].image.width * (((float)imageHeight) / ((float)search.searchResults[r].image.height)));
                resultStyle.fixedHeight = imageHeight;

                GUILayout.BeginHorizontal();
                    GUILayout.Button("", resultStyle);
                    GUILayout.Label(search.searchResults[r].GetTitle(search.languageId), resultTextStyle);
                GUILayout.EndHorizontal();
                GUILayout.Space(10*kGlobals.skinSize);
            }
        }

        GUILayout.EndScrollView();
        
    }

    /// <summary>
    /// Shows the footer
    /// </summary>
    protected override void Footer(Rect rect, bool isRTL, Event eventReference)
    {
        base.Footer(rect, isRTL, eventReference);
    }

    /// <summary>
    /// Called when this object has been disabled
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
    }

	/// <summary>
	/// Called when the language has changed
	/// </summary>
	public override void OnLanguageChanged(object[] _params)
	{
	}

	/// <summary>
	/// Called when the skin has changed
	/// </summary>
	public virtual void OnSkinChanged(object[] _params)
	{
	}

	/// <summary>
	/// Called when this object has been enabled
	/// </summary>
	public override void OnEnable()
	{
	}
}

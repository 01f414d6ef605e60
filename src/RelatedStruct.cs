/*
 * Holds one related item's id, category, title, description, links, image and layout rectangles,
 * with copy and field-wise constructors. JsonToObject fills it from a JSON object. It resets the
 * layout rect, copies the known keys and works out an image URL. It then makes that URL absolute
 * against the data source's base URL and, when OnGUI rendering is in use, lays the title out right
 * to left.
 */
using UnityEngine;
using System;
using LitJson;

[Serializable]
public class RelatedStruct
{
    public RelatedType type;

    public Texture2D image;
    public string id = "";
    public string category = "";
    public string title = "";
    /// <summary>
    /// The labels carry the displayed text, while title and rawDescription keep the plain strings
    /// read from JSON.
    /// </summary>
    public GUITextData label = (new GUITextData());
    public string description = "";
    public GUITextData descriptionLabel = (new GUITextData());
    public string rawDescription = "";
    public string url = "";
    public string imageUrl = "";
    /// <summary>
    /// NULLRECT marks that no layout has been assigned yet; ResetRect restores it before each JSON
    /// load.
    /// </summary>
    public Rect rect = kConstants.NULLRECT;
    public Rect descriptionRect = kConstants.NULLRECT;
    public bool descriptionUpdated = true;
    /// <summary>
    /// Stays 3 unless the JSON supplies a "weight" key; exposed through GetWeight.
    /// </summary>
    private int weight = 3;
    //	Constructor
    public RelatedStruct()
    {
    }

    /// <summary>
    /// Copies identity, text, links, image and rect, building new GUITextData from the source
    /// labels instead of reusing the same label objects; type, weight and descriptionRect keep
    /// their defaults.
    /// </summary>
    public RelatedStruct(RelatedStruct _relatedStruct)
    {
        id = _relatedStruct.id;
        category = _relatedStruct.category;
        title = _relatedStruct.title;
        label = new GUITextData(_relatedStruct.label);
        description = _relatedStruct.description;
        rawDescription = _relatedStruct.rawDescription;
        descriptionLabel = new GUITextData(_relatedStruct.descriptionLabel);
        url = _relatedStruct.url;
        image = _relatedStruct.image;
        imageUrl = _relatedStruct.imageUrl;
        rect = _relatedStruct.rect;
    }

    /// <summary>
    /// Stores the given label reference directly; the description fields keep their defaults.
    /// </summary>
    public RelatedStruct(String _id, String _category, String _title, GUITextData _label, String _url, Texture2D _image, String _imageUrl)
    {
        id = _id;
        category = _category;
        title = _title;
        label = _label;
        url = _url;
        image = _image;
        imageUrl = _imageUrl;
    }

    /// <summary>
    /// A null jsonData leaves the object untouched; any exception inside is caught and logged, so
    /// fields assigned before the failure keep their new values.
    /// </summary>
    public virtual void JsonToObject(string _id, JsonData jsonData, RelatedType _type)
    {
        if (jsonData != null)
        {
            try
            {
                ResetRect();
                type = _type;
                id = _id;

                if (kJson.JsonContainsKey(jsonData, "title"))
                {
                    title = kJson.JsonToString(jsonData["title"]);
                    if (label != null) { label.SetNewText(kJson.JsonToString(jsonData["title"])); }
                }
                if (kJson.JsonContainsKey(jsonData, "description"))
                {
                    rawDescription = kJson.JsonToString(jsonData["description"]);
                    if (descriptionLabel != null) { descriptionLabel.SetNewText(kJson.JsonToString(jsonData["description"])); }
                }
                if (kJson.JsonContainsKey(jsonData, "category"))
                { category = kJson.JsonToString(jsonData["category"]); }
                if (kJson.JsonContainsKey(jsonData, "url"))
                { url = kJson.JsonToString(jsonData["url"]); }

                if (kJson.JsonContainsKey(jsonData, "weight"))
                { weight = Convert.ToInt32(kJson.JsonToString(jsonData["weight"])); }


                // An explicit "image" key wins; otherwise only RELATEDSTRUCT items get a built
                // path, and other types keep their previous imageUrl.
                if (kJson.JsonContainsKey(jsonData, "image"))
                {
                    imageUrl = kJson.JsonToString(jsonData["image"]);
                }
                else if (type == RelatedType.RELATEDSTRUCT)
                {
                    // For example, category "news" and id "42" give "news/42/110.jpg".
                    imageUrl = category + "/" + id + "/110.jpg";
                    //	For backwards compatibility
                    if (kJson.JsonContainsKey(kData.dbinit, "settings/relatedImgAddress"))
                    {
                        // The dbinit setting is checked before the service setting, and the chosen
                        // address is prepended with a slash.
                        imageUrl = kJson.JsonToString(kData.dbinit["settings"]["relatedImgAddress"]) + "/" + imageUrl;
                    }
                    else if (kJson.JsonContainsKey(kData.service, "settings/relatedImgAddress"))
                    {
                        imageUrl = kJson.JsonToString(kData.service["settings"]["relatedImgAddress"]) + "/" + imageUrl;
                    }
                }

                string baseUrl = "";
                baseUrl = k.dataSource.GetBaseUrl();
                // URLs that already carry a protocol are kept unchanged.
                if (!kUtils.HasProtocol(imageUrl))
                {
                    if (String.IsNullOrEmpty(imageUrl))
                    {
                        UnityEngine.Debug.LogError("<kRelatedPage.cs> 194: Az 'imageUrl', ami az előnézeti kép elérési útja, nem kapott értéket (üres/null).");
                    }
                    else
                    {
                        // A slash is added only when neither side has one: base "x" with "a/b.jpg"
                        // gives "x/a/b.jpg", while "x/" with "a" gives "x/a".
                        imageUrl = baseUrl + ((((baseUrl[baseUrl.Length - 1] != '/') && (imageUrl[0] != '/')) ? "/" : "")) + imageUrl;
                    }
                }

                if (k.service.UsingOnGUI())
                {
                    ConvertRightToLeft();
                }
            }
            catch (System.Exception)
            {
                RenderSharp.Debug.LogError(kLogMessages.ERR_RELATED_FORMAT_ERROR);
            }
        }
    }

    public virtual int GetWeight()
    {
        return this.weight;
    }

    public virtual void ResetRect()
    {
        rect = kConstants.NULLRECT;

    }

    /// <summary>
    /// Rewrites the title label only when a skin exists, the data is right-to-left and the label
    /// has text.
    /// </summary>
    private void ConvertRightToLeft()
    {
        var skin = k.skinManager.GetCurrentGUISkin();
        if (skin && k.data.IsRightToLeft() && !kUtils.StringEmpty(label.GetText()))
        {
            var imgStyle = skin.GetStyle("Related Image");
            var textStyle = skin.GetStyle("Related Label");
            // The width left for text is the content width minus the label margins, then minus the
            // image margins and fixed width, floored.
            int _maxTextWidth = k.relatedPage.GetContentMaxWidth();
            _maxTextWidth -= textStyle.margin.left + textStyle.margin.right;
            _maxTextWidth -= Mathf.FloorToInt(imgStyle.margin.left + imgStyle.margin.right + imgStyle.fixedWidth);
            label.SetText(kConverter.TextToRTL(label.GetText(), _maxTextWidth, textStyle));
        }
    }
}

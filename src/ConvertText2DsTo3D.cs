/*
 * Converts kText2D components under this object into kText3D components in place. Ticking convert
 * in the Inspector starts it, and Update clears the flag before running so the work happens once.
 * Convert empties the list and gathers every kText2D in the hierarchy, inactive ones included,
 * plus a kText2DGlobalSettings on this object. It then adds a kText3D with copied settings beside
 * each non-fixed kText2D and mirrors the global overrides into a new kText3DGlobalSettings.
 * Finally it destroys the converted kText2Ds, and the 2D global settings only if nothing fixed was
 * found. hasFixedText2D carries that finding from CreateText3Ds to RemoveText2DComponents, so they
 * must run in that order.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
[ExecuteInEditMode]
public class ConvertText2DsTo3D : MonoBehaviour
{
    [HideInInspector]
    public string additionalProperties = "";

    kText2D[] text2Ds = new kText2D[0];
    public bool convert = false;

    /// <summary>
    /// Looked up on this GameObject only, not its children; when absent it stays null, which skips
    /// both the global copy and its removal.
    /// </summary>
    kText2DGlobalSettings text2DGlobalSettings = null;

    /// <summary>
    /// Set when any kText2D or the global settings is fixed; it keeps the 2D global settings alive
    /// for the fixed texts that remain.
    /// </summary>
    bool hasFixedText2D = false;

    public virtual void Update()
    {
        if (convert)
        {
            // Cleared before converting so the next edit-mode Update does not run the conversion
            // again.
            convert = false;
            Convert();
        }
    }

    public virtual void Convert()
    {
        hasFixedText2D = false;

        // GetText2Ds appends to text2Ds, so the list is emptied first; otherwise a repeat
        // conversion would include entries from the previous run.
        EmptyTexts();
        GetText2Ds();
        CreateText3Ds();

        RemoveText2DComponents();
        // Drops the references to components that were just destroyed.
        EmptyTexts();
    }

    public virtual void GetText2Ds()
    {
        // The true argument includes components on inactive children; text2Ds keeps the order of
        // this search.
        System.Object[] components = GetComponentsInChildren(typeof(kText2D), true);
        for (int i = 0; i < components.Length; i++)
        {
            text2Ds = text2Ds.Concat(new kText2D[] { (kText2D)components[i] }).ToArray();
        }

        text2DGlobalSettings = GetComponent<kText2DGlobalSettings>();
    }

    public virtual void RemoveText2DComponents()
    {
        int i = 0;

        // Walks backwards and uses DestroyImmediate, which works in edit mode where Destroy is not
        // allowed; fixed texts keep their kText2D.
        for (i = text2Ds.Length - 1; i >= 0; i--)
        {
            if (!text2Ds[i].isFixed)
            {
                DestroyImmediate(text2Ds[i]);
            }
        }

        // While a fixed text or fixed global settings still relies on it, the 2D global settings
        // component is kept.
        if (text2DGlobalSettings != null && !hasFixedText2D)
        {
            DestroyImmediate(text2DGlobalSettings);
        }
    }

    public virtual void CreateText3Ds()
    {
        int i = 0;

        for (i = 0; i < text2Ds.Length; i++)
        {

            // Fixed kText2D components get no kText3D; they only set hasFixedText2D.
            if (!text2Ds[i].isFixed)
            {
                // The kText3D goes on the same GameObject as its source, which is also expected to
                // carry the TextMesh whose size and centring are set below.
                kText3D text3D = text2Ds[i].gameObject.AddComponent<kText3D>();

                TextMesh textMesh = text2Ds[i].gameObject.GetComponent<TextMesh>();

                //background settings
                text3D.background = text2Ds[i].background;
                text3D.backgroundColor = text2Ds[i].backgroundColor;

                // The background offset is forced to zero rather than copied from the source.
                text3D.backgroundSettings.offsetZ = 0;

                text3D.dataType = text2Ds[i].dataType;
                text3D.excludedFrom = text2Ds[i].excludedFrom;
                // Facing is always switched on instead of taken from the source.
                text3D.facing = true;
                text3D.fadeDistance = text2Ds[i].fadeDistance;

                text3D.customHint = text2Ds[i].customHint;
                text3D.hint = text2Ds[i].hint;
                text3D.hintMaxWidth = text2Ds[i].hintMaxWidth;
                text3D.hintShowWhenAnimated = text2Ds[i].hintShowWhenAnimated;
                text3D.hintUptime = text2Ds[i].hintUptime;
                text3D.ignoreRightToLeft = text2Ds[i].ignoreRightToLeft;
                text3D.jsonDataGroupId = text2Ds[i].jsonDataGroupId;
                text3D.jsonDataId = text2Ds[i].jsonDataId;
                text3D.jsonDataIndex = text2Ds[i].jsonDataIndex;

                text3D.loadFromDataFile = text2Ds[i].loadFromDataFile;

                text3D.lines = text2Ds[i].lines;

                text3D.textColor = text2Ds[i].textColor;

                text3D.translatable = text2Ds[i].translatable;

                text3D.visible = text2Ds[i].visible;

                text3D.xmlChildIndex = text2Ds[i].xmlChildIndex;
                text3D.xmlParentIndex = text2Ds[i].xmlParentIndex;

                text3D.ignoreGlobalSettings = text2Ds[i].ignoreGlobalSettings;



                
                // The fields above are copied one-to-one, but font size goes onto the TextMesh
                // itself, and anchor and alignment are reset to middle centre whatever the source
                // used.
                textMesh.fontSize = text2Ds[i].fontSize;
                textMesh.anchor = TextAnchor.MiddleCenter;
                textMesh.alignment = TextAlignment.Center;

                
                // Disabled now so the old component stops acting while both exist;
                // RemoveText2DComponents destroys it afterwards.
                text2Ds[i].enabled = false;
            }
            else
            {
                hasFixedText2D = true;
            }
        }

        // Runs when the 2D global settings exist and at least one kText2D was found, counting
        // fixed ones. The new component is added even when the 2D settings turn out to be fixed,
        // and in that case it receives no overrides.
        if(text2DGlobalSettings != null && text2Ds.Length > 0)
        {
            kText3DGlobalSettings text3DGlobalSettings = gameObject.AddComponent<kText3DGlobalSettings>();

            // Both the override switch and its value must be set for the global settings to count
            // as fixed.
            if (text2DGlobalSettings.isFixed.overrideProperty && text2DGlobalSettings.isFixed.isFixed)
            {
                hasFixedText2D = true;
            }
            else
            {

                // Each block below copies one property and marks it overridden only when the 2D
                // settings override it; properties without an override keep the new component's
                // defaults.
                if (text2DGlobalSettings.alignment.overrideProperty)
                {
                    text3DGlobalSettings.alignment.overrideProperty = true;
                    text3DGlobalSettings.alignment.alignment = text2DGlobalSettings.alignment.alignment;
                }

                if (text2DGlobalSettings.background.overrideProperty)
                {
                    text3DGlobalSettings.background.overrideProperty = true;
                    text3DGlobalSettings.background.background = text2DGlobalSettings.background.background;
                }

                if (text2DGlobalSettings.backgroundColor.overrideProperty)
                {
                    text3DGlobalSettings.backgroundColor.overrideProperty = true;
                    text3DGlobalSettings.backgroundColor.backgroundColor = text2DGlobalSettings.backgroundColor.backgroundColor;
                }

                

                if (text2DGlobalSettings.dataType.overrideProperty)
                {
                    text3DGlobalSettings.dataType.overrideProperty = true;
                    text3DGlobalSettings.dataType.dataType = text2DGlobalSettings.dataType.dataType;
                }

                if (text2DGlobalSettings.excludedFrom.overrideProperty)
                {
                    text3DGlobalSettings.excludedFrom.overrideProperty = true;
                    text3DGlobalSettings.excludedFrom.excludedFrom = text2DGlobalSettings.excludedFrom.excludedFrom;
                }

                if (text2DGlobalSettings.fadeDistance.overrideProperty)
                {
                    text3DGlobalSettings.fadeDistance.overrideProperty = true;
                    text3DGlobalSettings.fadeDistance.fadeDistance = text2DGlobalSettings.fadeDistance.fadeDistance;
                }

                // At the global level font size is kept as a settings value, unlike the per-text
                // path, which writes it to the TextMesh.
                if (text2DGlobalSettings.fontSize.overrideProperty)
                {
                    text3DGlobalSettings.fontSize.overrideProperty = true;
                    text3DGlobalSettings.fontSize.fontSize = text2DGlobalSettings.fontSize.fontSize;
                }

                if (text2DGlobalSettings.fontStyle.overrideProperty)
                {
                    text3DGlobalSettings.fontStyle.overrideProperty = true;
                    text3DGlobalSettings.fontStyle.fontStyle = text2DGlobalSettings.fontStyle.fontStyle;
                }

                if (text2DGlobalSettings.customHint.overrideProperty)
                {
                    text3DGlobalSettings.customHint.overrideProperty = true;
                    text3DGlobalSettings.customHint.customHint = text2DGlobalSettings.customHint.customHint;
                }

                if (text2DGlobalSettings.hint.overrideProperty)
                {
                    text3DGlobalSettings.hint.overrideProperty = true;
                    text3DGlobalSettings.hint.hint = text2DGlobalSettings.hint.hint;
                }

                if (text2DGlobalSettings.hintMaxWidth.overrideProperty)
                {
                    text3DGlobalSettings.hintMaxWidth.overrideProperty = true;
                    text3DGlobalSettings.hintMaxWidth.hintMaxWidth = text2DGlobalSettings.hintMaxWidth.hintMaxWidth;
                }

                if (text2DGlobalSettings.hintShowWhenAnimated.overrideProperty)
                {
                    text3DGlobalSettings.hintShowWhenAnimated.overrideProperty = true;
                    text3DGlobalSettings.hintShowWhenAnimated.hintShowWhenAnimated = text2DGlobalSettings.hintShowWhenAnimated.hintShowWhenAnimated;
                }

                if (text2DGlobalSettings.hintUptime.overrideProperty)
                {
                    text3DGlobalSettings.hintUptime.overrideProperty = true;
                    text3DGlobalSettings.hintUptime.hintUptime = text2DGlobalSettings.hintUptime.hintUptime;
                }

                if (text2DGlobalSettings.ignoreRightToLeft.overrideProperty)
                {
                    text3DGlobalSettings.ignoreRightToLeft.overrideProperty = true;
                    text3DGlobalSettings.ignoreRightToLeft.ignoreRightToLeft = text2DGlobalSettings.ignoreRightToLeft.ignoreRightToLeft;
                }

                if (text2DGlobalSettings.jsonDataGroupId.overrideProperty)
                {
                    text3DGlobalSettings.jsonDataGroupId.overrideProperty = true;
                    text3DGlobalSettings.jsonDataGroupId.jsonDataGroupId = text2DGlobalSettings.jsonDataGroupId.jsonDataGroupId;
                }

                if (text2DGlobalSettings.jsonDataId.overrideProperty)
                {
                    text3DGlobalSettings.jsonDataId.overrideProperty = true;
                    text3DGlobalSettings.jsonDataId.jsonDataId = text2DGlobalSettings.jsonDataId.jsonDataId;
                }

                if (text2DGlobalSettings.jsonDataIndex.overrideProperty)
                {
                    text3DGlobalSettings.jsonDataIndex.overrideProperty = true;
                    text3DGlobalSettings.jsonDataIndex.jsonDataIndex = text2DGlobalSettings.jsonDataIndex.jsonDataIndex;
                }

                // Line spacing, like alignment, font style and text, is copied here although the
                // per-text conversion does not carry it.
                if (text2DGlobalSettings.lineSpacing.overrideProperty)
                {
                    text3DGlobalSettings.lineSpacing.overrideProperty = true;
                    text3DGlobalSettings.lineSpacing.lineSpacing = text2DGlobalSettings.lineSpacing.lineSpacing;
                }

                if (text2DGlobalSettings.loadFromDataFile.overrideProperty)
                {
                    text3DGlobalSettings.loadFromDataFile.overrideProperty = true;
                    text3DGlobalSettings.loadFromDataFile.loadFromDataFile = text2DGlobalSettings.loadFromDataFile.loadFromDataFile;
                }

                if (text2DGlobalSettings.text.overrideProperty)
                {
                    text3DGlobalSettings.text.overrideProperty = true;
                    text3DGlobalSettings.text.text = text2DGlobalSettings.text.text;
                }

                if (text2DGlobalSettings.textColor.overrideProperty)
                {
                    text3DGlobalSettings.textColor.overrideProperty = true;
                    text3DGlobalSettings.textColor.textColor = text2DGlobalSettings.textColor.textColor;
                }

                if (text2DGlobalSettings.visible.overrideProperty)
                {
                    text3DGlobalSettings.visible.overrideProperty = true;
                    text3DGlobalSettings.visible.visible = text2DGlobalSettings.visible.visible;
                }

                // This is the last override copied; xmlChildIndex, which is copied per text, has
                // no global counterpart in this list.
                if (text2DGlobalSettings.xmlParentIndex.overrideProperty)
                {
                    text3DGlobalSettings.xmlParentIndex.overrideProperty = true;
                    text3DGlobalSettings.xmlParentIndex.xmlParentIndex = text2DGlobalSettings.xmlParentIndex.xmlParentIndex;
                }
            }
        }
    }

    public virtual void EmptyTexts()
    {
        // Replaces the array rather than editing it, giving GetText2Ds an empty list to append to.
        text2Ds = new kText2D[0];
    }

}

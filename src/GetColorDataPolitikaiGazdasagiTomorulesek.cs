/*
 * Fills logic.colorData with the renderers that belong to each button of a language data entry.
 * OnReady is called from outside and takes the entries of one event-GUI node. For each entry it
 * matches the "button" attribute against the searchParameter attribute of every child of a second
 * data node. On each match it adds the renderers under logic.edit.meshParent whose name equals
 * that child's "nolang_obj" attribute. The i-th button fills colorData[i], so colorData needs at
 * least as many entries as there are buttons.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GetColorDataPolitikaiGazdasagiTomorulesek : MonoBehaviour
{

    #pragma warning disable 0219
    #pragma warning disable 0414

    [HideInInspector]
    public string additionalProperties = "";

    public int xmlChildNum;
    public int eventGuiXmlIndex;
    public int eventGuiContentNum;
    public LogicQuizClickTortTopoCsatak logic;
    public bool exactMatch;
    public string searchParameter;
    public string matchDelimiter = "";

    XMLNode node;
    XMLNode eventGuiNode;
    public Renderer[] renderers = new Renderer[0];


    public virtual void OnReady()
    {
        int i = 0;
        int j = 0;

        if (enabled)
        {

            Component[] componentsInChildrenAlt = null;
            if (logic && logic.edit.meshParent)
            {
                componentsInChildrenAlt = logic.edit.meshParent.GetComponentsInChildren<Renderer>();
            }

            eventGuiNode = kData.language.dataXML.children[eventGuiXmlIndex].children[eventGuiContentNum];
            node = kData.language.dataXML.children[xmlChildNum];

            for (i = 0; i < eventGuiNode.children.Length; i++)
            {
                // Cleared first so that a repeated OnReady call does not append the same renderers
                // twice.
                logic.colorData[i].renderers = new Renderer[0];

                string researchstring = eventGuiNode.children[i].attributes["button"];

                for (j = 0; j < node.children.Length; j++)
                {
                    bool found = false;
                    if (exactMatch)
                    {
                        // Only the first character of matchDelimiter splits the value: with ";"
                        // the attribute "a;b" matches the button "b" but not the button "a;".
                        if (matchDelimiter != "")
                        {
                            string[] splitted = node.children[j].attributes[searchParameter].Split(matchDelimiter[0]);

                            if(IsStringInArray(researchstring, splitted))
                            {
                                found = true;
                            }
                        } else
                        {
                            if(node.children[j].attributes[searchParameter] == researchstring)
                                found = true;
                        }

                    }

                    // Without exactMatch a substring is enough, so the button text "ab" matches
                    // the value "xaby".
                    if (!exactMatch && node.children[j].attributes[searchParameter].Contains(researchstring))
                    {
                        found = true;
                    }

                    if (found)
                    {

                        Renderer[] childRenderers = componentsInChildrenAlt.OfType<Renderer>().ToArray();
                        foreach (Renderer item in childRenderers)
                        {
                            if (node.children[j].attributes["nolang_obj"] == item.name)
                            {
                                // Concat builds a new array for each renderer added, and every
                                // renderer with the matching name is added, even when several
                                // share that name.
                                logic.colorData[i].renderers = logic.colorData[i].renderers.Concat(new Renderer[] { item }).ToArray();
                            }
                        }
                    }
                }
            }
        }
    }

    public virtual bool IsStringInArray(string s, string[] array)
    {
        foreach(string item in array)
        {
            if (s == item)
                return true;
        }
        return false;
    }

    #pragma warning restore 0219
    #pragma warning restore 0414
}

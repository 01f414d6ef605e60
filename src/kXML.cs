/*
 * A string-scanning XML reader plus helpers that pick or shuffle a node's children at random.
 * Parse walks "<...>" tags from left to right, adding XMLNode children under the current node. It
 * moves to the parent on a closing tag and into the new node on an opening tag that is not
 * self-closing. ParseTag and ParseAttributes split out the name and the quoted attributes.
 * GetRandomNodes records its picks in the static lastNodeNumbers, which is shared by all callers,
 * excluded by GetRandomNodesNoRepeat and reset by ClearLastNodeNumbers.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
[AddComponentMenu("Teltatix Assets NG/Service/Utils/XML")]
public class kXML : kAsset {
    /// <summary>
    /// Closing tags are not matched by name; any "&lt;/...&gt;" moves up one level. Text is read
    /// only between a start tag's "&gt;" and the next "&lt;". Example:
    /// "&lt;a&gt;hi&lt;b/&gt;&lt;/a&gt;" gives root, then a with text "hi", then b under a, and the
    /// final "&lt;/a&gt;" returns to root.
    /// </summary>
    public static XMLNode Parse(string xml) {
        var start = 0;
        var end = 0;
        var root = new XMLNode();
        var node = root;
        while (xml != null) {
            // Start of tag.
            // "xml: <aaa></aaa>" -> "<aaa>|</aaa>"
            start = xml.IndexOf('<', end);
            if (start < 0 || start >= xml.Length)
                break;
            // Start of element name
            // "xml: <aaa></aaa>" -> "<|aaa>|</aaa>"
            start++;
            // End of tag.
            // "xml: <aaa></aaa>" -> "<aaa|>|</aaa>"
            end = xml.IndexOf('>', start);
            if (end < 0 || end >= xml.Length)
                break;
            // substring just tag contents (element name + attributes) then  
            // set start = end
            // "xml: <aaa></aaa>" -> "<aaa>|</aaa>" -> "|aaa|"
            int len = end - start;
            string xmlTag = xml.Substring(start, len);
            if (xmlTag [0] == '/') {
                node = node.parentNode;
            } else {
                bool hasEndTag = true;
                // A self-closing tag loses its "/" and is added without being entered, so the next
                // tags stay at the current level.
                if (xmlTag [len - 1] == '/') {
                    xmlTag = xmlTag.Substring(0, len - 1);
                    hasEndTag = false;
                }
                var childNode = kXML.ParseTag(xmlTag);
                childNode.parentNode = node;
                node.children = node.children.Concat(new XMLNode[] {
                    childNode
                }).ToArray();
                if (hasEndTag) {
                    start = xml.IndexOf('<', end);
                    if (start >= 0 && start < xml.Length) {
                        // substring content of start tag
                        // "xml: <aaa>text here</aaa>" -> "<aaa>|text here|</aaa>"
                        string value = xml.Substring(end + 1, start - end - 1).Trim();
                        // Turns the two-character sequence backslash-n into a real newline, as
                        // ParseAttributes does for values.
                        value = value.Replace("\\n", "\n");
                        childNode.textValue = kConverter.HTMLEntitiesToChar(kConverter.BBCodesToHTML(value));
                    } else {
                        childNode.textValue = "";
                    }
                    node = childNode;
                }
            }
        }
        return root;
    }
    /// <summary>
    /// Performs count random swaps in place; a draw of equal indices is skipped, so fewer swaps can
    /// happen. With no children, Range(0, 0) returns 0 and nothing moves.
    /// </summary>
    public static void BlendNodesChildren(XMLNode node, int count) {
        int first = 0;
        int second = 0;
        XMLNode temp = null;
        for (int i = 0; i < count; i++) {
            first = UnityEngine.Random.Range(0, node.children.Length);
            second = UnityEngine.Random.Range(0, node.children.Length);
            if (first != second) {
                temp = node.children[first];
                node.children[first] = node.children[second];
                node.children[second] = temp;
            }
        }
    }
    public static XMLNode GetRandomNodes(XMLNode baseNode, int count) {
        return kXML.GetRandomNodes(baseNode, count, new int[0]);
    }
    /// <summary>
    /// Returns a new "NONE" node that holds references, not copies, to count randomly ordered
    /// children of baseNode. Indices listed in exceptions are skipped. The returned indices are
    /// remembered for GetRandomNodesNoRepeat.
    /// </summary>
    public static XMLNode GetRandomNodes(XMLNode baseNode, int count, int[] exceptions) {
        int i = 0;
        int j = 0;
        int temp = 0;
        // count is capped by the child count here and by the allowed count once exceptions are
        // removed.
        if (count > baseNode.children.Length) {
            count = baseNode.children.Length;
        }
        int[] alowedNodes = new int[0];
        int newPosition = 0;
        for (i = 0; i < baseNode.children.Length; i++) {
            bool isException = false;
            for (j = 0; j < exceptions.Length; j++) {
                if (i == exceptions[j]) {
                    isException = true;
                    break;
                }
            }
            if (isException == false) {
                alowedNodes = alowedNodes.Concat(new int[] {
                    i
                }).ToArray();
            }
        }
        if (count > alowedNodes.Length) {
            count = alowedNodes.Length;
        }
        // Swaps each position with a random position in the whole allowed range, which reorders
        // the allowed indices in place.
        for (i = 0; i < alowedNodes.Length; i++) {
            newPosition = UnityEngine.Random.Range(0, alowedNodes.Length);
            temp = alowedNodes[i];
            alowedNodes[i] = alowedNodes[newPosition];
            alowedNodes[newPosition] = temp;
        }
        // Only the indices taken are stored, so a no-repeat call excludes just those.
        kXML.lastNodeNumbers = alowedNodes.Take(count).ToArray();
        var newNode = new XMLNode();
        for (i = 0; i < count; i++) {
            newNode.children = newNode.children.Concat(new XMLNode[] {
                baseNode.children[alowedNodes[i]]
            }).ToArray();
        }
        return newNode;
    }
    /// <summary>
    /// Excludes every index the previous call returned, unless ClearLastNodeNumbers ran first.
    /// </summary>
    public static XMLNode GetRandomNodesNoRepeat(XMLNode baseNode, int count) {
        return kXML.GetRandomNodes(baseNode, count, kXML.lastNodeNumbers);
    }
    public static void ClearLastNodeNumbers() {
        kXML.lastNodeNumbers = new int[0];
    }
    /// <summary>
    /// The name is everything before the first space. The rest is passed on with that space
    /// included, so ParseAttributes can find the start of the first key with LastIndexOf.
    /// </summary>
    static XMLNode ParseTag(string xmlTag) {
        XMLNode node = new XMLNode();
        var start = xmlTag.IndexOf(' ', 0);
        // no attributes
        if (start < 0) {
            node.tagName = xmlTag;
            return node;
        }
        string name = xmlTag.Substring(0, start);
        node.tagName = name;
        return kXML.ParseAttributes(xmlTag.Substring(start, xmlTag.Length - start), node);
    }
    /// <summary>
    /// Reads key="value" pairs: the key runs from the last space before =" and the value up to the
    /// next double quote. For ' id="7" name="x"' this gives id=7 and name=x. Single quotes or
    /// spaces around = are not recognised, and a repeated key overwrites its value but is listed
    /// twice in attributeNames.
    /// </summary>
    static XMLNode ParseAttributes(string xmlTag, XMLNode node) {
        int posStart = 0;
        int posKey = 0;
        int posEnd = 0;
        while (true) {
            posStart = xmlTag.IndexOf("=\"", posEnd);
            if (posStart < 0 || posStart > xmlTag.Length)
                break;
            posKey = xmlTag.LastIndexOf(' ', posStart);
            if (posKey < 0 || posKey > xmlTag.Length)
                break;
            posKey += 1;
            string key = xmlTag.Substring(posKey, posStart - posKey);
            posStart += 2;
            posEnd = xmlTag.IndexOf('"', posStart);
            if (posEnd < 0 || posEnd > xmlTag.Length)
                break;
            int len = posEnd - posStart;
            string value = xmlTag.Substring(posStart, len);
            value = value.Replace("\\n", "\n");
            node.attributes [key] = kConverter.HTMLEntitiesToChar(kConverter.BBCodesToHTML(value));
            node.attributeNames = node.attributeNames.Concat(new string[] {
                key
            }).ToArray();
        }
        // Runs the five basic entity replacements over every value after the converter calls
        // above.
        node = kXML.ReplaceCharacterReferences(node);
        return node;
    }
    static XMLNode ReplaceCharacterReferences(XMLNode node) {
        int index = 0;
        for (index = 0; index < node.attributeNames.Length; index++) {
            node.attributes[node.attributeNames[index]] = kXML.ReplaceCharacterReferences(node.attributes[node.attributeNames[index]]);
        }
        return node;
    }
    static string ReplaceCharacterReferences(string attribute) {
        attribute = attribute.Replace("&lt;", "<");
        attribute = attribute.Replace("&gt;", ">");
        attribute = attribute.Replace("&amp;", "&");
        attribute = attribute.Replace("&apos;", "'");
        attribute = attribute.Replace("&quot;", "\"");
        return attribute;
    }
    /// <summary>
    /// Clears the no-repeat memory, so selections after a language change can reuse any child.
    /// </summary>
    public virtual void OnLanguageChanged(object[] _params) {
        kXML.ClearLastNodeNumbers();
    }
    /// <summary>
    /// Static, so the no-repeat memory is shared by every caller.
    /// </summary>
    static int[] lastNodeNumbers = new int[0];
}

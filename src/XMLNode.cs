/*
 * A node of the tree kXML.Parse builds. It holds a tag name, text, a parent link, children, and
 * attributes kept both in a dictionary for lookup and in attributeNames, which keeps their order
 * for Print and copying. The copy constructor copies children recursively into new nodes.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class XMLNode {
    /// <summary>
    /// "NONE" marks nodes that come from no tag, such as the root Parse returns and the wrapper
    /// GetRandomNodes builds.
    /// </summary>
    public XMLNode() {
        tagName = "NONE";
        this.textValue = "";
        this.parentNode = null;
        this.children = new XMLNode[0];
        this.attributes.Clear();
        this.attributeNames = new string[0];
    }
    public XMLNode(XMLNode newNode) {
        int index = 0;
        this.tagName = newNode.tagName;
        this.textValue = newNode.textValue;
        this.parentNode = newNode.parentNode;
        this.children = new XMLNode[0];
        for (index = 0; index < newNode.children.Length; index++) {
            children = children.Concat(new XMLNode[] {
                new XMLNode(newNode.children[index])
            }).ToArray();
        }
        this.attributeNames = new string[0];
        for (index = 0; index < newNode.attributeNames.Length; index++) {
            attributeNames = attributeNames.Concat(new string[] {
                newNode.attributeNames[index]
            }).ToArray();
        }
        this.attributes.Clear();
        for (index = 0; index < attributeNames.Length; index++) {
            // Attribute values are decoded again while copying, so a value that held "&amp;lt;"
            // becomes "<" after one copy.
            this.attributes[attributeNames[index]] = XMLNode.ReplaceCharacterReferences(newNode.attributes[attributeNames[index]]) ?? "";
        }
    }
    public virtual string Print() {
        return this.Print("");
    }
    /// <summary>
    /// Children are printed through Print(), that is with an empty indent. Each child line
    /// therefore gets a tab plus this node's indent, while grandchild lines get only one tab.
    /// </summary>
    public virtual string Print(string _indent) {
        int index = 0;
        string result = _indent + tagName + " - " + this.textValue + ": ";
        for (index = 0; index < this.attributeNames.Length; index++) {
            result += this.attributeNames[index] + " = " + this.attributes[this.attributeNames[index]] + " ";
        }
        for (index = 0; index < this.children.Length; index++) {
            result += "\n\t" + _indent + this.children[index].Print();
        }
        return result;
    }
    /// <summary>
    /// &amp;amp; is decoded after &amp;lt; and &amp;gt;, so one pass turns "&amp;amp;lt;" into
    /// "&amp;lt;", not "&lt;".
    /// </summary>
    static string ReplaceCharacterReferences(string attribute) {
        attribute = attribute.Replace("&lt;", "<");
        attribute = attribute.Replace("&gt;", ">");
        attribute = attribute.Replace("&amp;", "&");
        attribute = attribute.Replace("&apos;", "'");
        attribute = attribute.Replace("&quot;", "\"");
        return attribute;
    }
    /// <summary>
    /// Checks only the dictionary, not attributeNames.
    /// </summary>
    public virtual bool HasAttribute(string attribute) {
        return this.attributes.ContainsKey(attribute);
    }
    public string tagName;
    public XMLNode parentNode;
    // string data ( between > and < ) inside the tag
    public string textValue = "";
    public XMLNode[] children = new XMLNode [0];
    public Dictionary<string, string> attributes = new Dictionary<string, string> ();
    public string[] attributeNames = new string [0];
}

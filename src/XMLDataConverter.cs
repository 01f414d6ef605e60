/*
 * Builds a reshaped copy of one child of the language XML and sends it to a target object. From
 * data node xmlChildIndex it makes a tree of createdXML > content > item. The content node gets
 * the data node's attributes, renamed by the switch arrays and without the paired names. Each name
 * in attributeNamePairs that is found on the content child at contentIndex becomes an item, with a
 * header from the data node and a text or image value from the content child, optionally filled
 * into a bracket template. The tree is rebuilt when create is set, when either index changes, or
 * when the language changes, and is delivered through SendMessage("SetRootNode").
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class XMLDataConverter : MonoBehaviour
{
	[HideInInspector]
	public string additionalProperties;

	public int contentIndex = 0;
	public int xmlChildIndex = 0;
	public GameObject target = null;

	protected XMLNode rootNode = null; 
	protected XMLNode dataNode = null;
	protected int lastContentIndex = 0;
	protected int lastXmlChildIndex = 0;

	public string imagePathAttributeName = "nolang_image";

	/// <summary>
	/// Set to force a rebuild on the next Update; it is cleared once the tree has been built and
	/// sent.
	/// </summary>
	public bool create = false;

	public XMLNode createdRootNode = null; private XMLNode createdDataNode = null;
	private XMLNode contentNode = null; private XMLNode createdContentNode = null;	
	private XMLNode createdItem = null;

	protected string NOLANG_PREFIX = "nolang_";
	public Dictionary<string, string> attributeDictionary = new Dictionary<string, string>();
	/// <summary>
	/// Parallel arrays: a data node attribute matching attributeNameSwitchFrom[i], with or without
	/// the nolang_ prefix, is copied under attributeNameSwitchTo[i], so cim or nolang_cim becomes
	/// title.
	/// </summary>
	public string[] attributeNameSwitchFrom = new string[]{ "cim" };
	public string[] attributeNameSwitchTo = new string[]{ "title" };
	/// <summary>
	/// Names that become item nodes instead of content attributes.
	/// </summary>
	public string[] attributeNamePairs = new string[]{ "gyarmat", "orszag", "ev" };
	/// <summary>
	/// Bracketed names are placeholders that get replaced by attribute values in the text step of
	/// Update.
	/// </summary>
	public string[] textAttributeCombinations = new string[]{ "[nepesseg] [nepesseg_postfix]" };

	public virtual void Update()
	{
		int i = 0;

		// Fetched lazily because the language data may not exist yet; OnLanguageChanged clears it
		// so it is fetched again.
		if (rootNode == null)
		{
			if(k.data && kData.language != null && kData.language.dataXML != null)
			{
				rootNode = kData.language.dataXML;
			}
		}
		
		if (rootNode != null && xmlChildIndex < rootNode.children.Length)
		{
			dataNode = rootNode.children[xmlChildIndex];

			if (lastContentIndex != contentIndex)
			{
				create = true;
				lastContentIndex = contentIndex;
			}

			if (lastXmlChildIndex != xmlChildIndex)
			{
				create = true;
				lastXmlChildIndex = xmlChildIndex;
			}
			
			if (dataNode != null && create)
			{
				createdRootNode = new XMLNode();
				createdDataNode = new XMLNode();
				createdDataNode.tagName = "createdXML";
				
				// Attributes.
				attributeDictionary = new Dictionary<string, string>();
				foreach(string attributeName in dataNode.attributeNames)
				{
					attributeDictionary.Add(attributeName, dataNode.attributes[attributeName]);
				}
				
				// Content.
				if (dataNode.children.Length > contentIndex && dataNode.children.Length > contentIndex && contentIndex > -1)
				{
					contentNode = dataNode.children[contentIndex];
					if (contentNode != null)
					{
						createdContentNode = new XMLNode();
						createdContentNode.tagName = "content";
						
						foreach(string attributeName in dataNode.attributeNames)
						{
							string computedAttributeName = attributeName;
							int attributeSwitchPairIndex = GetItemIndex(attributeName, this.attributeNameSwitchFrom);
							if (attributeSwitchPairIndex > -1)
							{
								computedAttributeName = this.attributeNameSwitchTo[attributeSwitchPairIndex];
							}

							// An exact-name check, applied after the renaming.
							if (!IsStringInArray(computedAttributeName, this.attributeNamePairs))
							{
								createdContentNode.attributes.Add(computedAttributeName, dataNode.attributes[attributeName]);
								createdContentNode.attributeNames = createdContentNode.attributeNames.Concat(new string[]{computedAttributeName}).ToArray();
							}
						}
						
						foreach(string attributeNamePair in this.attributeNamePairs)
						{
							createdItem = new XMLNode();
							createdItem.tagName = "item";
							// An item is made only when the pair name exists on the content node,
							// either plain or with the prefix.
							if (GetItemIndex(attributeNamePair, contentNode.attributeNames) > -1)
							{
								string computedPropertyName = null;
								string computedAttributeName = null;

								computedAttributeName = attributeNamePair;
								// Tries the plain name, then the prefixed name, then the name with
								// the prefix stripped; if none of these exists, the item gets no
								// header.
								if (!attributeDictionary.ContainsKey(computedAttributeName))
								{
									computedAttributeName = this.NOLANG_PREFIX + attributeNamePair;
								}
								
								if (!attributeDictionary.ContainsKey(computedAttributeName))
								{
									computedAttributeName = attributeNamePair.Replace(this.NOLANG_PREFIX, "");
								}

								computedPropertyName = "header";

								if (attributeDictionary.ContainsKey(computedAttributeName))
								{
									createdItem.attributes.Add(computedPropertyName, attributeDictionary[computedAttributeName]);
									createdItem.attributeNames = createdItem.attributeNames.Concat(new string[]{computedPropertyName}).ToArray();
								}



								computedAttributeName = attributeNamePair;
								if (!contentNode.attributes.ContainsKey(computedAttributeName))
								{
									computedAttributeName = this.NOLANG_PREFIX + attributeNamePair;
								}

								if (!contentNode.attributes.ContainsKey(computedAttributeName))
								{
									computedAttributeName = attributeNamePair.Replace(this.NOLANG_PREFIX, "");
								}

								// When the resolved name equals imagePathAttributeName, the value
								// is stored as nolang_image instead of text.
								if (computedAttributeName == this.imagePathAttributeName)
								{
									computedPropertyName = "nolang_image";
								}
								else
								{
									computedPropertyName = "text";
								}
								if (contentNode.attributes.ContainsKey(computedAttributeName))
								{
									string text = contentNode.attributes[computedAttributeName];

									for (i = 0; i < this.textAttributeCombinations.Length; i++)
									{
										// Only the first template containing [name] is used. It
										// replaces [name], then any remaining [key] with data node
										// attributes, then with content node attributes. For
										// example, template "[a] [b]" with a=5 and b=kg on the
										// content node gives "5 kg". With no matching template,
										// the raw value is kept.
										if (this.textAttributeCombinations[i].Contains("[" + computedAttributeName + "]"))
										{
											text = this.textAttributeCombinations[i].Replace("[" + computedAttributeName + "]", contentNode.attributes[computedAttributeName]);
											string computedAttributeName2 = null;
											foreach(string attributeName in attributeDictionary.Keys)
											{
												computedAttributeName2 = attributeName;
												if (text.Contains("[" + computedAttributeName2 + "]"))
												{
													text = text.Replace("[" + computedAttributeName2 + "]", dataNode.attributes[computedAttributeName2]);
												}
											}
											foreach(string attributeName in contentNode.attributeNames)
											{
												computedAttributeName2 = attributeName;
												if (text.Contains("[" + computedAttributeName2 + "]"))
												{
													text = text.Replace("[" + computedAttributeName2 + "]", contentNode.attributes[computedAttributeName2]);
												}
											}
											break;
										}
									}
									createdItem.attributes.Add(computedPropertyName, text);
									createdItem.attributeNames = createdItem.attributeNames.Concat(new string[]{computedPropertyName}).ToArray();
								}
								createdContentNode.children = createdContentNode.children.Concat(new XMLNode[]{createdItem}).ToArray();
							}
						}
						
						createdDataNode.children = createdDataNode.children.Concat(new XMLNode[]{createdContentNode}).ToArray();
					}
				}
				
				createdRootNode.children = createdRootNode.children.Concat(new XMLNode[]{createdDataNode}).ToArray();

				SetTargetRootNode();

				create = false;
			}
		}
	}

	/// <summary>
	/// Returns the first index where the entry equals s, the prefix plus the entry equals s, or the
	/// entry with its prefix removed equals s, and -1 if none does. For example, s = nolang_ev
	/// matches the entry ev.
	/// </summary>
	public virtual int GetItemIndex(string s, string[] array)
	{
		int i = 0;
		for (i = 0; i < array.Length; i++)
		{
			if (array[i] == s || this.NOLANG_PREFIX + array[i] == s || array[i].Replace(this.NOLANG_PREFIX, "") == s)
			{
				return i;
			}
		}
		return -1;
	}

	public virtual bool IsStringInArray(string s, string[] array)
	{
		foreach (string item in array)
		{
			if (item == s)
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual void SetTargetRootNode()
	{
		if (target)
		{
			// The single node is wrapped in an array for SendMessage; targets without a
			// SetRootNode receiver are ignored.
			target.SendMessage("SetRootNode", new XMLNode[]{createdRootNode}, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void OnLanguageChanged(object[] _params)
	{
		// Clearing rootNode makes Update read the new language data, and setting create forces a
		// rebuild.
		rootNode = null;
		createdRootNode = null;
		create = true;
	}
}

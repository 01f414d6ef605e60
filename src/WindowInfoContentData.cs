/*
 * Holds one page of an info window: an optional title plus items built from the child nodes of one
 * XML node. itemOrder maps each display position to an index in items. Setup reuses existing
 * items, appends new ones and resets the order to identity, while the added-item arrays are filled
 * by WindowInfo.AddItem.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class WindowInfoContentData
{	
	public TextRenderData title;
	public WindowInfoItemData[] items = new WindowInfoItemData[0];
	public int[] itemOrder = new int[0];
	public int[] addedItemOrders = new int[0];
	public int[] addedItemIndexes = new int[0];

	protected string[] ATTR_CONTENT_TITLE;

	protected TextRenderData tempTextData;

	public WindowInfoContentData(XMLNode contentNode, int[] indexList, WindowBase windowBase)
	{
		title = new TextRenderData();
		items = new WindowInfoItemData[0];
		itemOrder = new int[0];
		// Title attribute candidates, tried in order; the first one present wins.
		ATTR_CONTENT_TITLE = new string[]{"title", "cim"};

		Setup(contentNode, indexList, windowBase);
	}
	
	public virtual void Setup(XMLNode contentNode, int[] indexList, WindowBase windowBase)
	{
		int indexItems = 0;
		string appropriateTextAttribute = GetAppropriateAttribute(ATTR_CONTENT_TITLE, contentNode);
		if(appropriateTextAttribute != "")
		{
			tempTextData = windowBase.AddText(appropriateTextAttribute, indexList);
			if(tempTextData != null)
			{
				title.label.Set(tempTextData.label);
			}
		}
				
		for(indexItems = 0; indexItems < contentNode.children.Length; indexItems++)
		{
			// Each item gets this page's index path plus its own child index, and its display
			// position starts equal to its storage index.
			if(indexItems < items.Length)
			{
				items[indexItems].Setup(contentNode.children[indexItems], indexList.Concat(new int[]{indexItems}).ToArray(), windowBase);
				itemOrder[indexItems] = indexItems;
			}
			else
			{
				items = items.Concat(new WindowInfoItemData[]{new WindowInfoItemData(contentNode.children[indexItems], indexList.Concat(new int[]{indexItems}).ToArray(), windowBase)}).ToArray();
				itemOrder = itemOrder.Concat(new int[]{indexItems}).ToArray();
			}
		}
		
	}
	
	public virtual string GetAppropriateAttribute(string[] attributes, XMLNode contentNode)
	{
		foreach(string attribute in attributes)
		{
			if(contentNode.HasAttribute(attribute))
			{
				return attribute;
			}
		}
		return "";
	}
	
	public int GetItemOrder(int _index)
	{
		// Positions beyond itemOrder map to themselves.
		if(itemOrder.Length > _index)
			return itemOrder[_index];
		return _index;
	}
	
	public WindowInfoItemData GetDataItem(int _index)
	{
		// The order is applied only while it has one entry per item; otherwise _index is used
		// directly as the storage index.
		if(itemOrder.Length == items.Length)
			return items[itemOrder[_index]];
		return items[_index];
	}
}

/*
 * Loads item definitions from the "item" resource with Mono.Xml's SecurityParser into a 1000-slot
 * array indexed by ID. Each child of the root becomes a CItemData; ids outside 0 to 999 are
 * dropped, and a repeated ID replaces the earlier entry.
 */
using UnityEngine;
using Mono.Xml;
using System.Security;

public class item  
{
	private CItemData[] mData = new CItemData[1000];
	public  CItemData Get(int id)
	{
		if(id >= 0 && id < mData.Length) return mData[id];
		return null;		
	}
	public  void Load() {
		// parse
		SecurityParser dom = new SecurityParser();
	    dom.LoadXml(Resources.Load("item").ToString());
	    SecurityElement root = dom.ToXml();

	    SecurityElement rootElement = root;

		foreach(SecurityElement node in rootElement.Children){
			CItemData data = new CItemData();
			// A missing attribute gives null and int.Parse throws, which stops the load.
			data.id = int.Parse(node.Attribute("ID"));
			data.name = node.Attribute("name");
			data.des = node.Attribute("text");
			data.icon = int.Parse(node.Attribute("icon"));
			data.type = int.Parse(node.Attribute("type"));
			data.value1 = int.Parse(node.Attribute("value_1"));
			data.value2 = int.Parse(node.Attribute("value_2"));
			data.price = int.Parse(node.Attribute("price"));
			if(data.id >= 0 && data.id < mData.Length)
				mData[data.id] = data;
		}
	}
}

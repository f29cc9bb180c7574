/*
 * Loads NPC records from the XML text asset "npc" into a 1000-slot array indexed by each record's
 * ID, and Get looks them up by ID. Each child element of the document root becomes one
 * CResNpcData, with every field parsed from an attribute of the same or a similar name. Get
 * returns null for every ID until Load has run.
 */
using UnityEngine;
using Mono.Xml;
using System;
using System.Globalization;
using System.Security;

public class CResNpcData
{
	public int id = 0;
		public int pic1 = 0;
		public int pic2 = 0;
		public int pic3 = 0;
		public int size = 0;
		public string name;
		/// <summary>
		/// Load overwrites this with the text attribute, so the default only survives on instances
		/// not built by Load.
		/// </summary>
		public string text = "好大一只怪";
		public float zoom = 0;
		public float speed = 0;
		public float speedh = 0;
		public int skill = 0;
		public int act1 = 0;
		public int act2 = 0;
		public int act3 = 0;
		public int jump1 = 0;
		public int jump2 = 0;
		public int jump3 = 0;
		public float atk = 0;
		public int randskill = 0;
		public int findskill = 0;
		public int selfskill = 0;
		public int fellow = 0;
		public float view = 0;
		
	}
	
	public class CResNpc
	{
	/// <summary>
	/// Indexed directly by NPC ID, so only IDs 0 to 999 can be stored; slots stay null until Load
	/// fills them.
	/// </summary>
	public CResNpcData[] mData = new CResNpcData[1000];

	/// <summary>
	/// Returns null both for out-of-range ids and for ids that no loaded record used.
	/// </summary>
	public CResNpcData Get(int id)
	{
		if (id >= 0 && id < mData.Length)
			return mData[id];
		
		return null;
	}

	public void Load()
	{
		SecurityParser sp = new SecurityParser();
		sp.LoadXml(Resources.Load("npc").ToString());
		SecurityElement doc = sp.ToXml();
		
		// A missing or malformed numeric attribute makes Parse throw, which ends the load but
		// leaves records stored so far in place.
		foreach(SecurityElement root in doc.Children)
		{
			{
				CResNpcData data = new CResNpcData();
				// Decimals are written with a dot, so they are read in the invariant culture.
				data.id = int.Parse(root.Attribute("ID"));
				data.pic1 = int.Parse(root.Attribute("pic_1"));
				data.pic2 = int.Parse(root.Attribute("pic_2"));
				data.pic3 = int.Parse(root.Attribute("pic_3"));
				data.size = int.Parse(root.Attribute("size"));
				data.name = root.Attribute("name");
				data.zoom = float.Parse(root.Attribute("zoom"), CultureInfo.InvariantCulture);
				data.speed = float.Parse(root.Attribute("speed"), CultureInfo.InvariantCulture);
				data.speedh = float.Parse(root.Attribute("h_speed"), CultureInfo.InvariantCulture);
				data.skill = int.Parse(root.Attribute("skill"));
				data.act1 = int.Parse(root.Attribute("act_1"));
				data.act2 = int.Parse(root.Attribute("act_2"));
				data.act3 = int.Parse(root.Attribute("act_3"));
				data.jump1 = int.Parse(root.Attribute("jump_1"));
				data.jump2 = int.Parse(root.Attribute("jump_2"));
				data.jump3 = int.Parse(root.Attribute("jump_3"));
				data.atk = float.Parse(root.Attribute("atk"), CultureInfo.InvariantCulture);
				data.randskill = int.Parse(root.Attribute("randskill"));
				data.findskill = int.Parse(root.Attribute("findskill"));
				data.selfskill = int.Parse(root.Attribute("selfskill"));
				data.fellow = int.Parse(root.Attribute("fellow"));
				data.view = float.Parse(root.Attribute("view"), CultureInfo.InvariantCulture);
				data.text = root.Attribute("text");
				
				// Records with IDs outside the array are dropped without notice, and a repeated ID
				// replaces the earlier record.
				if (data.id >= 0 && data.id < mData.Length)
					mData[data.id] = data;
			}
		}
	}
}

/*
 * Stores up to 100 NPC paths in a fixed array indexed by path id, with editor helpers to add
 * lines, add or delete points, and save or load XML. Edit_AddLine claims the first empty slot.
 * Edit_AddPoint snaps a point to the grid before appending it. Edit_Load clears every slot before
 * it rebuilds the paths from a resource.
 */
using UnityEngine;
using Mono.Xml;
using System.Security;
using System.Xml;

public class NpcPath 
{
	public NpcPathData[] mPath = new NpcPathData[100];

	public NpcPath()
	{
	
	}

	/// <summary>
	/// Null for an id out of range or for an empty slot.
	/// </summary>
	public NpcPathData Get(int id)
	{
		if(id < 0 || id >= mPath.Length)
		{
			return null;	
		}
		return mPath[id];
	}

	public void Edit_DelPoint(int pathid, Vector3 p)
	{
		NpcPathData path = Get(pathid);
		if(path != null)
		{
			path.Del(p);
		}
	}

	public void Edit_DelPoint(int pathid, int index)
	{
		NpcPathData path = Get(pathid);
		if(path != null)
		{
			path.Del(index);
		}	
	}

	/// <summary>
	/// Rejects points outside gDefine.mArea, then snaps the point to the grid of mPartSize, moving
	/// it to the next grid line on an axis whose offset is above half a cell. Example with
	/// mPartSize 32: (50,10) gives offsets 18 and 10, so partX becomes 2 and the point becomes
	/// (64,0). The bounds are checked again because rounding up can move a point past the edge of
	/// the area.
	/// </summary>
	public void Edit_AddPoint(int pathid, Vector3 p)
	{
		if(p.x < 0 || p.x > gDefine.mArea.width || p.y < 0 || p.y > gDefine.mArea.height)
		{
			return;	
		}
		int partX = (int)(p.x / gDefine.mPartSize);
		int partY = (int)(p.y / gDefine.mPartSize);
		int off_x = (int)(p.x % gDefine.mPartSize);
		int off_y = (int)(p.y % gDefine.mPartSize);
		if(off_x < gDefine.mPartSize / 2.0f && off_y > gDefine.mPartSize / 2.0f)
		{
			partY ++;	
		}
		else if(off_x > gDefine.mPartSize / 2.0f && off_y < gDefine.mPartSize / 2.0f)
		{
			partX ++;	
		}
		else if(off_x > gDefine.mPartSize / 2.0f && off_y > gDefine.mPartSize / 2.0f)
		{
			partX ++;
			partY ++;	
		}
		p.x = partX * gDefine.mPartSize;
		p.y = partY * gDefine.mPartSize;
		if(p.x < 0 || p.x > gDefine.mArea.width || p.y < 0 || p.y > gDefine.mArea.height)
		{
			return;	
		}
		NpcPathData path = Get(pathid);
		if(path != null)
		{
			path.path.Add(p);
		}
	}

	/// <summary>
	/// Returns -1 when all 100 slots are taken.
	/// </summary>
	public int Edit_AddLine()
	{
		for(int i = 0; i < mPath.Length; i ++)
		{
			if(mPath[i] == null)
			{
				mPath[i] = new NpcPathData();
				mPath[i].id = i;
				mPath[i].isLoop = false;
				return i;	
			}
		}
		return -1;
	}

	public void Edit_DelLine(int id)
	{
		if(id < 0 || id >= mPath.Length)
		{
			return;	
		}
		mPath[id] = null;
	}

	/// <summary>
	/// Each point k becomes the attributes p_k_x and p_k_y on its path element; z is not written.
	/// </summary>
	public void Edit_Save(string filename)
	{
		XmlDocument xmlDoc = new XmlDocument();
		XmlElement element = xmlDoc.CreateElement("root");
		xmlDoc.AppendChild(element);
		for(int i = 0; i < mPath.Length; i++)
		{
			if(mPath[i] != null)
			{
				XmlElement ele = xmlDoc.CreateElement("path");
				ele.SetAttribute("id", mPath[i].id.ToString());
				ele.SetAttribute("loop", mPath[i].isLoop.ToString());
				int cur_p = 0;
				for(int k = 0; k < mPath[i].path.Count; k ++)
				{
					Vector3 p = mPath[i].path[k];
					ele.SetAttribute("p_" + cur_p.ToString() + "_x", p.x.ToString());
					ele.SetAttribute("p_" + cur_p.ToString() + "_y", p.y.ToString());
					cur_p ++;	
				}
				element.AppendChild(ele);	
			}
		}
		string root = Application.dataPath + "/resources/map1/" + filename + "_path.xml";
		xmlDoc.Save(root);
	}

	public void Edit_Load(string filename)
	{
		// The slots are cleared first, so a missing resource or an empty file leaves no paths.
		for(int i = 0; i < mPath.Length; i ++)
		{
			mPath[i] = null;	
		}
		SecurityParser xmlDoc = new SecurityParser();
		
		if(Resources.Load("map1/" + filename + "_path") == null)
		{
			return;
		}
		xmlDoc.LoadXml(Resources.Load("map1/" + filename + "_path").ToString());
		SecurityElement parent = xmlDoc.ToXml();
		if(parent.Children == null)
		{
			return;	
		}
		foreach(SecurityElement p in parent.Children)
		{
			NpcPathData data = new NpcPathData();
			data.id = int.Parse(p.Attribute("id"));
			data.isLoop = bool.Parse(p.Attribute("loop"));
			// Reads points in order until the first missing x attribute, up to 1000 points; z is
			// set to gDefine.mNpcZLvL.
			for(int i = 0; i < 1000; i ++)
			{
				string str = "p_" + i.ToString() + "_x";
				if(string.IsNullOrEmpty(p.Attribute(str)))
				{
					break;
				}

				Vector3 pos;
                pos = new Vector3();
				pos.x = float.Parse(p.Attribute(str));
				str = "p_" + i.ToString() + "_y";
				pos.y = float.Parse(p.Attribute(str));
				pos.z = gDefine.mNpcZLvL;
				data.path.Add(pos);
			}
			// Ids outside the array are dropped, and a repeated id replaces the earlier path.
			if(data.id >= 0 && data.id < mPath.Length)
			{
				mPath[data.id] = data;	
			}
		}
	}
}

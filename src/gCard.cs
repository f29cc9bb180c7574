/*
 * Loads card definitions and two-level weighted draw tables from XML resources, then picks random
 * card ids. CCard.Load fills the card array and then loads the draw system, so it must run before
 * GetCard or GetNewCard. A draw first rolls one of its groups by weight, and that group then rolls
 * one of its cards. Both tables store running totals of their weights and roll a number from 0 to
 * 9999. Any lookup or roll that finds nothing yields -1.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using Mono.Xml;

public class CCardGroup
{
	public int id;
	public int[] card = new int[10];
	public int[] rate = new int[10];

	public CCardGroup()
	{
	}

	public void Clear()
	{
		for (int i = 0; i < 10; i++)
		{
			card[i] = -1;
			rate[i] = 0;
		}
	}

	public int ChooseCard()
	{
		// With rates 3000, 5000 and 2000 stored as 3000, 8000 and 10000, a roll of 7999 returns
		// card[1]. Unused slots hold 0 and never match, and a roll at or above the last total
		// gives -1.
		int randrate = Random.Range(0, 10000);
		for (int i = 0; i < rate.Length;i++ )
		{
			if (randrate < rate[i])
			{
				return card[i];
			}
		}

		return -1;
	}
}

public class CCardDraw
{
	public int id;
	public int[] group = new int[10];
	public int[] rate = new int[10];

	public CCardDraw()
	{
	}

	public void Clear()
	{
		for (int i = 0; i < 10; i++)
		{
			group[i] = -1;
			rate[i] = 0;
		}
	}

	public int ChooseGroup()
	{
		int rand = Random.Range(0, 10000);
		for (int i = 0; i < 10; i++)
		{
			if (rand < rate[i])
			{
				return group[i];
			}
		}

		return -1;
	}
}

public class CCardChouQuSys
{

	/// <summary>
	/// Draw tables and groups are matched by their id field, not by list position.
	/// </summary>
	List<CCardDraw> mDraw = new List<CCardDraw>();
	List<CCardGroup> mDGroup = new List<CCardGroup>();

	public CCardChouQuSys()
	{
	}

	public void LoadDraw()
	{
		SecurityParser sp = new SecurityParser();
		sp.LoadXml(Resources.Load("card_draw").ToString());

		SecurityElement root = sp.ToXml();
		foreach (SecurityElement nd in root.Children)
		{
			CCardDraw draw = new CCardDraw();

			draw.Clear();

			draw.id = int.Parse(nd.Attribute("ID"));

			int add = 0;

			// Reading stops at the first missing group_ attribute, so entries after a gap are
			// ignored; each stored rate is the running sum of the weights so far.
			for (int i = 1; i <= 10; i++)
			{
				string str = "group_" + i;
				string substr = nd.Attribute(str);
				if(string.IsNullOrEmpty(substr) == false)
				{
					int gid = int.Parse(substr);
					int grate = int.Parse(nd.Attribute("rate_" + i));
					draw.group[i - 1] = gid;
					add += grate;
					draw.rate[i - 1] = add;
				}
				else
				{
					break;
				}
			}

			mDraw.Add(draw);
		}
	}

	public void LoadGroup()
	{
		SecurityParser sp = new SecurityParser();
		sp.LoadXml(Resources.Load("card_group").ToString());

		SecurityElement root = sp.ToXml();
		foreach (SecurityElement nd in root.Children)
		{
			CCardGroup group = new CCardGroup();

			group.Clear();

			group.id = int.Parse(nd.Attribute("ID"));

			int add = 0;

			// Same cumulative layout as LoadDraw: card ids with running weight totals, stopping at
			// the first missing card_ attribute.
			for (int i = 1; i <= 10; i++)
			{
				string str = "card_" + i;
				string substr = nd.Attribute(str);
				if (string.IsNullOrEmpty(substr) == false)
				{
					int cardid = int.Parse(substr);
					int crate = int.Parse(nd.Attribute("rate_" + i));
					group.card[i - 1] = cardid;
					add += crate;
					group.rate[i - 1] = add;
				}
				else
				{
					break;
				}
			}

			mDGroup.Add(group);
		}
	}

	public void Load()
	{
		LoadDraw();
		LoadGroup();
	}

	/// <summary>
	/// Only the first draw with a matching id is used; the break means a missing group ends the
	/// search with -1 instead of trying later draws.
	/// </summary>
	public int ChouQu(int drawid)
	{
		for (int i = 0; i < mDraw.Count;i++ )
		{
			if (mDraw[i].id == drawid)
			{
				int groupid = mDraw[i].ChooseGroup();
				//找卡组抽取
				for (int j = 0; j < mDGroup.Count; j++)
				{
					if (mDGroup[j].id == groupid)
						return mDGroup[j].ChooseCard();
				}
				break;
			}
		}

		return -1;
	}
}

public class CResCard
{
	public int id;
	public string name;
	public string text;
	public int icon;
	public int pinzhi;
	public int type;
	public int skill;
	public float value_1;
	public float value_2;
	public float CD;
	public float add_1;
	public float add_2;
	public float add_CD;
	public CResCard()
	{
	}
}

public class CCard
{
	public int mCardmaxNum;
	public CCardChouQuSys mChouQuSys = new CCardChouQuSys();

	public CResCard[] mCard = new CResCard[100];

	public CCard()
	{
	}

	public int GetMaxCardNum()
	{
		return mCardmaxNum;
	}

	public CResCard GetCard(int id)
	{
		// Returns null for ids outside the array and for slots that no XML entry filled.
		if(id >= 0 && id < mCard.Length)
		{
			return mCard[id];
		}

		return null;
	}

	public void Load()
	{
		XmlDocument doc = new XmlDocument();
		TextAsset txt = (TextAsset)Resources.Load("card");

		doc.LoadXml(txt.text);

		XmlNodeList nodelist = doc.SelectSingleNode("root").ChildNodes;

		foreach (XmlNode xn in nodelist)
		{
			XmlElement xe = (XmlElement)xn;
			CResCard dat = new CResCard();
			dat.id = int.Parse(xe.GetAttribute("ID"));
			dat.name = xe.GetAttribute("name");
			dat.text = xe.GetAttribute("text");

			dat.icon = int.Parse(xe.GetAttribute("icon"));
			dat.pinzhi = int.Parse(xe.GetAttribute("class"));
			dat.skill = int.Parse(xe.GetAttribute("skill"));
			dat.type = int.Parse(xe.GetAttribute("type"));
			dat.value_1 = float.Parse(xe.GetAttribute("value_1"), CultureInfo.InvariantCulture);
			dat.value_2 = float.Parse(xe.GetAttribute("value_2"), CultureInfo.InvariantCulture);
			dat.CD = float.Parse(xe.GetAttribute("CD"), CultureInfo.InvariantCulture);
			dat.add_1 = float.Parse(xe.GetAttribute("add_1"), CultureInfo.InvariantCulture);
			dat.add_2 = float.Parse(xe.GetAttribute("add_2"), CultureInfo.InvariantCulture);
			dat.add_CD = float.Parse(xe.GetAttribute("add_CD"), CultureInfo.InvariantCulture);

			// Cards with ids outside 0 to 99 are dropped without notice.
			if (dat.id >= 0 && dat.id < mCard.Length)
				mCard[dat.id] = dat;
		}

		// The text asset is unloaded once it has been parsed; the draw tables then load from their
		// own resources.
		Resources.UnloadAsset(txt);

		mChouQuSys.Load();
	}

	//return card id
	public int GetNewCard(int drawid)
	{
		return mChouQuSys.ChouQu(drawid);
	}
	
}

/*
 * Loads skill definitions from the XML text asset "skill" into a 1000-slot array indexed by each
 * record's ID, and serves them by id. Get returns only null until Load has run. Each direct child
 * of the root element becomes one CResSkillData, with its fields read from attributes of fixed
 * names. Ids outside 0 to 999 are parsed but not stored, and a later record with a repeated ID
 * replaces the earlier one.
 */
using UnityEngine;
using System.Globalization;
using System.Xml;

public class CResSkillData
{
 public int   id;
 public string name;
 public string text;
 public int icon;
 public int maxlvl;

 public int bulletimage;   //子弹image ID -  为0 ，没有效果就立刻执行
 public int bodyimage;     //身体光效 image ID
 public int beginimage;    //子弹的起始点 光效 image ID
 public int pathimage;     //子弹中间路径光效 image ID
 public int targetimage;   //子弹中的目标点光效 image ID
  
  public int skill;         //技能
  public float value_1;
  public float value_2;
  public float CD;          //冷却时间
  public float add_1;
  public float add_2;
  public float add_CD;
}

public class CResSkill
{
    /// <summary>
    /// Slot index equals the skill id; slots no record fills stay null.
    /// </summary>
    CResSkillData[] mSkillDict = new CResSkillData[1000];
    public CResSkillData Get(int id)
    {
        if(id >= 0 && id < mSkillDict.Length)
        {
            return mSkillDict[id];
        }
        return null;

    }
    public void Load()
    {
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the parser from fetching any external DTD or entity the text
        // refers to.
        doc.XmlResolver = null;
        TextAsset text = (TextAsset)Resources.Load("skill");
        doc.LoadXml(text.text);
        // Throws if there is no root element; each child is cast to XmlElement below, so a comment
        // or other non-element node under root also throws.
        XmlNodeList itemList = doc.SelectSingleNode("root").ChildNodes;
        foreach (XmlNode item in itemList)
        {
            XmlElement xe = (XmlElement)item;
            CResSkillData data = new CResSkillData();
            // Any missing or malformed attribute makes int.Parse or float.Parse throw and stops
            // the load. Decimals are written with a dot, so they are read in the invariant culture.
            data.id = int.Parse(xe.GetAttribute("ID"));
            data.name = xe.GetAttribute("name");
            data.text = xe.GetAttribute("text");
            data.icon = int.Parse(xe.GetAttribute("icon"));
            data.maxlvl = int.Parse(xe.GetAttribute("max_lvl"));
            data.bulletimage = int.Parse(xe.GetAttribute("bullet"));
            data.bodyimage = int.Parse(xe.GetAttribute("bodyimage"));
            data.beginimage = int.Parse(xe.GetAttribute("beginimage"));
            data.pathimage = int.Parse(xe.GetAttribute("pathimage"));
            data.targetimage = int.Parse(xe.GetAttribute("targetimage"));
            data.skill = int.Parse(xe.GetAttribute("skill"));
            data.value_1 = float.Parse(xe.GetAttribute("value_1"), CultureInfo.InvariantCulture);
            data.value_2 = float.Parse(xe.GetAttribute("value_2"), CultureInfo.InvariantCulture);
            data.CD = float.Parse(xe.GetAttribute("CD"), CultureInfo.InvariantCulture);
            data.add_1 = float.Parse(xe.GetAttribute("add_1"), CultureInfo.InvariantCulture);
            data.add_2 = float.Parse(xe.GetAttribute("add_2"), CultureInfo.InvariantCulture);
            data.add_CD = float.Parse(xe.GetAttribute("add_CD"), CultureInfo.InvariantCulture);
            if(data.id >= 0 && data.id < mSkillDict.Length)
                mSkillDict[data.id] = data;
        }
        // Frees the text asset once every record has been copied out into CResSkillData objects.
        Resources.UnloadAsset(text);
    }
}

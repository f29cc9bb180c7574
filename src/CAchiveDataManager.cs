/*
 * Loads achievement definitions from the XML text asset "achievement" into a flat list and finds
 * them by id. Load must run before Get. Each child of the root element becomes one CAchiveData,
 * and the asset is released once parsing finishes.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class CAchiveData
{
    public int id;
    public string name;
    public string text;
    public int icon;

    public int value_1;
    public int value_2;

    public int award;
    public int award_num;
}
public class CAchiveDataManager
{
    public List<CAchiveData> mData = new List<CAchiveData>();

    /// <summary>
    /// A linear scan in list order. With duplicate IDs the earlier row wins, and null comes back
    /// when nothing matches.
    /// </summary>
    public CAchiveData Get(int id)
    {
        for (int i = 0; i < mData.Count; i++)
        {
            if (mData[i].id == id)
            {
                return mData[i];
            }
        }
        return null;
    }

    public void Load()
    {
        XmlDocument mXmlDoc = new XmlDocument();

        TextAsset res = (TextAsset)Resources.Load("achievement");

        mXmlDoc.LoadXml(res.text);
        XmlNodeList mXmlNodeList = mXmlDoc.SelectSingleNode("root").ChildNodes;



        // Each child must be an element or the cast throws. Rows are appended without clearing
        // mData, so a second Load duplicates every entry. A non-numeric numeric attribute makes
        // int.Parse throw and leaves the earlier rows already added.
        foreach (XmlNode oNode in mXmlNodeList)
        {

            XmlElement mXmlEle = (XmlElement)oNode;
            CAchiveData cur = new CAchiveData();

            cur.id = int.Parse(mXmlEle.GetAttribute("ID"));
            cur.name = mXmlEle.GetAttribute("name");
            cur.text = mXmlEle.GetAttribute("text");
            cur.icon = int.Parse(mXmlEle.GetAttribute("icon"));

            cur.award = int.Parse(mXmlEle.GetAttribute("award"));
            cur.award_num = int.Parse(mXmlEle.GetAttribute("award_num"));

            cur.value_1 = int.Parse(mXmlEle.GetAttribute("value_1"));
            cur.value_2 = int.Parse(mXmlEle.GetAttribute("value_2"));

            mData.Add(cur);
        }

        Resources.UnloadAsset(res);
        
    }
}

/*
 * Loads the character table and the character-level table from XML resources and serves lookups
 * from them. Character rows go into a four-slot array indexed by their ID attribute. Level rows go
 * into a dictionary keyed by the character and level packed into one integer. Load must run before
 * Get, or every lookup returns null.
 */
using UnityEngine;
using System.Security;
using System.Security.Policy;
using System.Collections.Generic;


public class CResSpriteData
{
    public int id;
    public string name;

    public int char_pic;
    public int ball_pic;
    public int unlock;
    public int skill;
    public int full_pic;

    public int char_smile;
    public int char_cry;

    public int flowerIcon;
}

public class CResSprite
{
    public CResSprite()
    {
    }

    /// <summary>
    /// Returns null when the id is outside 0–3 or no row with that ID was loaded.
    /// </summary>
    public CResSpriteData Get(int id)
    {
        if (id >= 0 && id < mData.Length)
        {
            return mData[id];
        }
        return null;
    }

    public void Load()
    {
        Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("char").ToString());
        SecurityElement school = parser.ToXml();
        foreach (SecurityElement el in school.Children)
        {
            CResSpriteData self = new CResSpriteData();
            // int.Parse throws when an attribute is missing or not numeric, and that aborts the
            // rest of the load.
            self.id = int.Parse(el.Attribute("ID"));
            {
                self.name = el.Attribute("name");

                self.char_pic = int.Parse(el.Attribute("char_pic"));
                self.ball_pic = int.Parse(el.Attribute("ball_pic"));
                self.unlock = int.Parse(el.Attribute("unlock"));

                self.skill = int.Parse(el.Attribute("skill"));
                self.full_pic = int.Parse(el.Attribute("full_pic"));

                self.char_smile = int.Parse(el.Attribute("char_smile"));
                self.char_cry = int.Parse(el.Attribute("char_cry"));

                self.flowerIcon = int.Parse(el.Attribute("flower_pic"));

            }
            // Rows whose ID is outside the array are dropped without notice, and a repeated ID
            // overwrites the earlier row.
            if (self.id >= 0 && self.id < mData.Length)
            {
                mData[self.id] = self;
            }
        }
    }

    /// <summary>
    /// There are only four character slots, so valid IDs are 0 to 3.
    /// </summary>
    private CResSpriteData[] mData = new CResSpriteData[4];
};

public class CResSpriteLvLData
{
    public int charid;
    public int lvl;
    public int exp;
    public int hp;
    public int speed;
    public int skilllvl;
}

public class CResSpriteLvL
{
    public CResSpriteLvL()
    {
    }

    public CResSpriteLvLData Get(int id, int lvl)
    {
        // The key packs character and level, so character 2 at level 15 becomes 2015. This only
        // stays unique while levels are below 1000.
        int tem = id * 1000 + lvl;
        CResSpriteLvLData data = null;
        if (mData.TryGetValue(tem, out data))
        {
            return data;
        }
        return null;
    }

    public void Load()
    {
        Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("char_lvl").ToString());
        SecurityElement school = parser.ToXml();
        foreach (SecurityElement el in school.Children)
        {
            CResSpriteLvLData self = new CResSpriteLvLData();
            {
                self.charid = int.Parse(el.Attribute("char"));
                self.lvl = int.Parse(el.Attribute("level"));
                self.exp = int.Parse(el.Attribute("exp"));
                self.hp = int.Parse(el.Attribute("hp"));
                self.speed = int.Parse(el.Attribute("speed"));
                self.skilllvl = int.Parse(el.Attribute("skill_lvl"));
            }
            // Dictionary.Add throws on a repeated character/level pair, so a duplicate row, or a
            // second call to Load, fails.
            mData.Add(self.charid * 1000 + self.lvl, self);
        }
    }

    private Dictionary<int, CResSpriteLvLData> mData = new Dictionary<int, CResSpriteLvLData>();
};

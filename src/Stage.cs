/*
 * Loads stage definitions from the "stage" XML resource into an array indexed by stage ID and
 * records the highest chapter number seen. GetCurChapter builds the stage list for a chapter and
 * keeps it cached until a different chapter is requested.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Security;
using System.Security.Policy;
using System.Collections.Generic;
public class CStageData
{
    public int id;
    public string name;
    public int chapter; 
    public int stage;
    public string mapdata;
    public int picture;
    public int stage_time;
    public int star3;
    public int star2;
    public int exp0;
    public int exp1;
    public int coin0;
    public int coin1;
    public int ticket0;
    public int ticket1;
    public float win_rate;
};

public class CCharpter
{
    public List<CStageData> mData = new List<CStageData>();
};


public class Stage
{
    public int mChapterNum; 
	public Stage()
	{
	}
	
	public int GetChapterNum()
	{
		return mChapterNum;
	}

    /// <summary>
    /// Repeat calls for the cached chapter skip the scan. Otherwise the cache is rebuilt with
    /// stages numbered 0–10, in ascending ID order. When nothing matches, it returns null and
    /// clears the cache marker. ToArray hands each caller a new array.
    /// </summary>
    public CStageData[] GetCurChapter(int chapterId)
    {
        if( mCurChapterId == chapterId )
        {
            return mChapter.ToArray();
        }
        mChapter.Clear();
        bool is_have = false;
        for (int j = 0; j < mStage.Length; j++)
        {
            if( mStage[j] != null )
            {
                if( mStage[j].chapter == chapterId && mStage[j].stage >= 0 && mStage[j].stage <= 10)
                {
                    mChapter.Add(mStage[j]);
                    is_have = true;
                }
            }
        }
        if( is_have )
        {
            mCurChapterId = chapterId;
            return mChapter.ToArray();
        }
        mCurChapterId = -1;
        return null;
    }

    public CStageData Get(int id)
    {
        if (id >= 0 && id < mStage.Length)
        {
            return mStage[id];
        }
        return null;
    }

	public void Load()
	{
        Mono.Xml.SecurityParser parser = new Mono.Xml.SecurityParser();
        parser.LoadXml(Resources.Load("stage").ToString());
        SecurityElement school = parser.ToXml();

        foreach (SecurityElement el in school.Children)
		{
            CStageData self = new CStageData();
            // The ID is used directly as the array index. An ID outside 0–999 throws, and a
            // repeated ID overwrites the earlier stage.
            self.id = int.Parse(el.Attribute("ID"));
            {
                self.name = el.Attribute("name");

                self.chapter = int.Parse(el.Attribute("chapter"));
                self.stage = int.Parse(el.Attribute("stage"));
                self.mapdata = el.Attribute("map");
                self.picture = int.Parse(el.Attribute("picture"));
                self.stage_time = int.Parse(el.Attribute("stage_time"));

                self.star3 = int.Parse(el.Attribute("star_3"));
                self.star2 = int.Parse(el.Attribute("star_2"));

                self.exp0 = int.Parse(el.Attribute("exp_0"));
                self.exp1 = int.Parse(el.Attribute("exp_1"));
                self.coin0 = int.Parse(el.Attribute("coin_0"));
                self.coin1 = int.Parse(el.Attribute("coin_1"));
                self.ticket0 = int.Parse(el.Attribute("ticket_0"));
                self.ticket1 = int.Parse(el.Attribute("ticket_1"));

                // The attribute is a percentage stored as its complement, so "30" becomes 1 − 0.30
                // = 0.7. InvariantCulture makes '.' the decimal separator on any locale.
                self.win_rate = 1.0f - float.Parse(el.Attribute("win_rate"), CultureInfo.InvariantCulture) / 100.0f;
                // Results of 0 or 1 and out-of-range inputs, such as "0", "100" or "-5", fall back
                // to 0.2.
                if( self.win_rate <= 0f || self.win_rate >= 1f )
                {
                    self.win_rate = 0.2f;
                }
            }
            mStage[self.id] = self;
            // mChapterNum ends up as the largest chapter number, not a count, and starts at 0.
            if( self.chapter > mChapterNum )
            {
                mChapterNum = self.chapter;
            }
		}
    }

    private CStageData[] mStage = new CStageData[1000];
    private List<CStageData> mChapter = new List<CStageData>();
    /// <summary>
    /// −1 means no chapter is cached.
    /// </summary>
    private int mCurChapterId = -1;
}

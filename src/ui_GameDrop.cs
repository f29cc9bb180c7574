/*
 * Animates item drops as icons that pop up at a world position, settle, pause, then fly to a
 * screen corner, while keeping a record of what dropped. AddDrop logs each drop in mDict and
 * creates a ui_GameDropNode. OnGUI steps and draws the nodes and removes those that have arrived.
 * CalcResult merges mDict by item id into mItemResult and by icon group into mItemBoxResult, and
 * SaveItemToPlayer credits mItemResult to the player, so CalcResult has to run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;


public class ui_GameDropNode
{
    public uinode n;

    /// <summary>
    /// 0 is the pop-up, 1 the return to oripos, and 2 a pause followed by the flight to the target.
    /// A node that reaches the target is hidden.
    /// </summary>
    public int state;

    /// <summary>
    /// Seconds spent in state 0; fly0lasttime is the length of that state.
    /// </summary>
    private float fly0t;

    private float fly0lasttime = 0.9f;

    /// <summary>
    /// Pause in state 2 before the final flight.
    /// </summary>
    public float msleeptime;

    /// <summary>
    /// Screen center where the icon appeared; state 1 returns it there.
    /// </summary>
    public Vector2 oripos;

    public ui_GameDropNode()
    {
    }

    public void OnGUI()
    {
        n.OnGUI(0);
    }

    public void Update(Vector2 destpos)
    {
        if (state == 0)
        {
            // The icon grows from 0 to 80 scaled units over 0.9 seconds, kept centered on a point
            // drifting up 80 scaled units per second. For example, at scale 1 and 0.45 seconds it
            // is 40 units wide.
            fly0t += Time.deltaTime;

            if (fly0t >= fly0lasttime)
            {
                state = 1;
                return;
            }

            Vector2 cur = new Vector2(n.mCurRect.x + n.mCurRect.width * 0.5f, n.mCurRect.y + n.mCurRect.height * 0.5f);

            cur.y -= 80 * gDefine.CalcUIScale() * Time.deltaTime;

            float size = 80 * gDefine.CalcUIScale() * fly0t / fly0lasttime;

            n.mCurRect.x = cur.x - size / 2f;
            n.mCurRect.y = cur.y - size / 2f;
            n.mCurRect.width = size;
            n.mCurRect.height = size;
        }
        else if (state == 1)
        {
            // Moves back toward oripos at 100 scaled units per second. MoveTowards returns the
            // target exactly once it is within reach, so the equality test ends the state.
            Vector2 cur = new Vector2(n.mCurRect.x + n.mCurRect.width * 0.5f, n.mCurRect.y + n.mCurRect.height * 0.5f);
            Vector2 newpos = Vector2.MoveTowards(cur, oripos, 100 * gDefine.CalcUIScale() * Time.deltaTime);
            n.mCurRect.x = newpos.x - n.mCurRect.width / 2f;
            n.mCurRect.y = newpos.y - n.mCurRect.height / 2f;

            if (newpos == oripos)
            {
                state = 2;
            }
        }
        else if (state == 2)
        {
            // After the pause, the icon flies to destpos at 300 scaled units per second and is
            // hidden on arrival; OnGUI then removes it.
            msleeptime -= Time.deltaTime;

            if (msleeptime > 0)
            {
                return;
            }

            Vector2 cur = new Vector2(n.mCurRect.x + n.mCurRect.width * 0.5f, n.mCurRect.y + n.mCurRect.height * 0.5f);
            Vector2 newpos = Vector2.MoveTowards(cur, destpos, 300 * gDefine.CalcUIScale() * Time.deltaTime);

            if (newpos == destpos)
            {
                n.mVisible = false;
            }

            n.mCurRect.x = newpos.x - n.mCurRect.width / 2f;
            n.mCurRect.y = newpos.y - n.mCurRect.height / 2f;
        }
    }
}

/// <summary>
/// One drop line: item id and count, plus, in mItemBoxResult, the icon group 56, 59 or 61.
/// </summary>
public class ui_GameDropData
{
    public int itemid;
    public int itemNum;

    public int boxid;
}

public class ui_GameDrop
{
    /// <summary>
    /// Animated icons in flight.
    /// </summary>
    private List<ui_GameDropNode> mData = new List<ui_GameDropNode>();

    /// <summary>
    /// Raw drops in arrival order; CalcResult rebuilds mItemResult and mItemBoxResult from them as
    /// merged views.
    /// </summary>
    public List<ui_GameDropData> mDict = new List<ui_GameDropData>();
    
    public List<ui_GameDropData> mItemResult = new List<ui_GameDropData>();

    public List<ui_GameDropData> mItemBoxResult = new List<ui_GameDropData>();

    public ui_GameDrop()
    {

    }

    //把掉落存到玩家的背包
    public void SaveItemToPlayer()
    {
        // Items 251, 252 and 253 are added as money by their count; every other item goes to the
        // inventory.
        for (int i = 0; i < mItemResult.Count; i ++)
        {
            ui_GameDropData d = mItemResult[i];

            if (d.itemid == 251 || d.itemid == 252 || d.itemid == 253)
            {
                //直接加钱
                gDefine.gPlayerData.AddMoney(d.itemNum);
            }
            else
            {
                gDefine.gPlayerData.AddItem(d.itemid, d.itemNum);
            }
        }

        // Clear empties the icons and raw drops but leaves both result lists, so they still hold
        // the last totals.
        Clear();
    }

    public void Clear()
    {
        mData.Clear();
        mDict.Clear();
    }

    //mItemResult
    public void CalcResult()
    {
        // Rebuilt from scratch on each call, so calling it twice does not double the counts.
        mItemResult.Clear();
        mItemBoxResult.Clear();

        foreach (ui_GameDropData d in mDict)
        {
            AddToItemResult(d.itemid, d.itemNum);
            AddToBoxResult(d.itemid, d.itemNum);
        }
    }

    private void AddToItemResult(int itemid, int itemnum)
    {
        //查找结果集合，如果已经存在相同的物品 则自动的叠加
        for (int i = 0; i < mItemResult.Count; i ++)
        {
            ui_GameDropData jd = mItemResult[i];

            if (jd.itemid == itemid)
            {
                //叠加 物品数量
                jd.itemNum += itemnum;
                return;
            }
        }


        ui_GameDropData d = new ui_GameDropData();
        d.itemid = itemid;
        d.itemNum = itemnum;

        mItemResult.Add(d);
    }

    private void AddToBoxResult(int itemid, int itemnum)
    {
        // Item 100 merges only with an item-100 entry. Other items merge by group, 61 when value1
        // is 3 and 59 otherwise, and a merged entry keeps the item id of the first item in its
        // group.
        CItemData id = gDefine.gItem.Get(itemid);

        //查找结果集合，如果已经存在相同的箱子 则自动的叠加
        for (int i = 0; i < mItemBoxResult.Count; i ++)
        {
            ui_GameDropData jd = mItemBoxResult[i];

            //如果是银币
            if (itemid == 100)
            {
                if (jd.itemid == 100)
                {
                    jd.itemNum += itemnum;
                    return;
                }
            }
            else
            {
                if (id.value1 == 3)
                {
                    if (jd.boxid == 61)
	                {
	                    jd.itemNum += itemnum;
                        return;
	                }
                }
                else
                {
                    if (jd.boxid == 59)
                    {
                        jd.itemNum += itemnum;
                        return;
                    }
                }
            }
        }


        ui_GameDropData d = new ui_GameDropData();
        d.itemid = itemid;
        d.itemNum = itemnum;

        // The group ids match the icon images that AddDrop picks.
        if (itemid == 100)
        {
            d.boxid = 56;
        }
        else if (id.value1 == 3)
        {
            d.boxid = 61;
        }
        else
        {
            d.boxid = 59;
        }


        mItemBoxResult.Add(d);
    }

    public void AddDrop(int itemId, int itemnum, Vector3 worldpos)
    {
        ui_GameDropData d = new ui_GameDropData();
        d.itemid = itemId;
        d.itemNum = itemnum;

        mDict.Add(d);

        CItemData cd = gDefine.gItem.Get(d.itemid);

        {
            uinode n = new uinode();


            // The icon image follows the same rule as the box groups.
            if (itemId == 100)
            {
                n.mComImageId = 56;
            }
            else if (cd.value1 == 3)
            {
                n.mComImageId = 61;
            }
            else
            {
                n.mComImageId = 59;
            }


            // A 1-by-1 rect run through CalcUIPos and ReClcPos gives the icon's scaled starting
            // size. The icon is then centered on the screen projection of worldpos, with y flipped
            // from Unity's bottom-left screen origin to the top-left origin of GUI rects.
            n.mRect.x = 0;
            n.mRect.y = 0;
            n.mRect.width = 1.0f;
            n.mRect.height = 1.0f;
            n.UpdateState();


            Rect newR = gDefine.CalcUIPos(n.mRect, false, false);
            float newScale = gDefine.CalcUIScale();
            n.mCurRect = newR;
            n.ReClcPos(newScale, true);

            n.mVisible = true;

            Vector3 sp = Camera.main.WorldToScreenPoint(worldpos);

            sp.y = Screen.height - sp.y;

            n.mCurRect.x = sp.x - n.mCurRect.width / 2.0f;
            n.mCurRect.y = sp.y - n.mCurRect.height / 2.0f;


            ui_GameDropNode dn = new ui_GameDropNode();

            dn.n = n;

            // Each icon pauses 1 second in state 2.
            dn.msleeptime = 1.0f;

            dn.oripos.x = n.mCurRect.x + n.mCurRect.width / 2f;
            dn.oripos.y = n.mCurRect.y + n.mCurRect.height / 2f;

            mData.Add(dn);
        }
    }

    public void OnGUI()
    {
        for (int i = 0; i < mData.Count; i ++)
        {
            // Hidden nodes are removed, and i steps back so the next node is not skipped. The rest
            // move toward a target 100 units in from the top right corner of the screen and are
            // drawn.
            if (!mData[i].n.mVisible)
            {
                mData.RemoveAt(i);
                --i;
            }
            else
            {
                mData[i].Update(new Vector2(Screen.width - 100, 100));

                mData[i].OnGUI();
            }
        }
    }

    public void AddRelive()
    {
        // Drops the stage's coin0 as item 100 at a quarter of mArea's width and exp0 as item 201
        // at three quarters, both at half height. The item-201 count is exp0 divided by that
        // item's value2 with integer division; for example, 250 and 100 give 2.
        int coin = gDefine.gCurStage.coin0;

        this.AddDrop(100, coin, new Vector3(gDefine.mArea.width * 0.25f, gDefine.mArea.height * 0.5f));

        int exp = gDefine.gCurStage.exp0;
        int expval = gDefine.gItem.Get(201).value2;
        int val = exp / expval;
        this.AddDrop(201, val, new Vector3(gDefine.mArea.width * 0.75f, gDefine.mArea.height * 0.5f));
    }
}

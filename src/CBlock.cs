/*
 * Keeps a grid of blocks, each covering 2x2 parts, with one slot per block cell in mBlockArr,
 * indexed row by row with mPartXNum / 2 cells per row. Load reads block kinds from the "block"
 * resource into mDict. Map layouts are loaded with Edit_Load, edited with Edit_AddBlock and
 * Edit_DelBlock, and written with Edit_Save. The queries map a world position to a cell and test
 * whether a visible block sits there, and IsSpriteCanMoveTo combines those tests according to the
 * part parity of the point. Breaking starts at CheckBreakGird, which removes one block and
 * flood-fills through neighbouring blocks of type 2 or higher; ReInit must have allocated the
 * array before the queries, Clear, CreateBlock and the break methods run.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security;
using Mono.Xml;
using UnityEngine;

/// <summary>
/// One block kind read by Load: id is matched by Get, imageid is passed to GetTex, and type 1 stops
/// bullets while type 2 or more takes part in the chain break.
/// </summary>
public class CBlockData
{
    public int id;
    public string name;
    public int imageid;
    public int type;
}

/// <summary>
/// A placed block: gird is its position and size in part units, area is the same rectangle in world
/// units, refdata is its kind and obj is the shown sprite.
/// </summary>
public class CBlockInst
{
    public GameObject obj;
    public CBlockData refdata;
    public Rect gird;
    public Rect area;
}

public class CBlock
{    
    /// <summary>
    /// One slot per 2x2-part cell, null where empty; allocated once by ReInit.
    /// </summary>
    private CBlockInst[] mBlockArr;
    /// <summary>
    /// Block kinds filled by Load and searched linearly by Get, so the first entry with a given id
    /// wins.
    /// </summary>
    public List<CBlockData> mDict = new List<CBlockData>();

    /// <summary>
    /// Same cell lookup as IsPointInBlock, but true only for a visible block whose kind has type 1,
    /// so other block types let bullets through.
    /// </summary>
    public bool IsBulletPointInBlock(Vector3 pos)
    {
        if (pos.x < 0 || pos.x > gDefine.mArea.width
            || pos.y < 0 || pos.y > gDefine.mArea.height)
        {
            return false;
        }
        // Cells are two parts wide; e.g. with mPartSize 32 and mPartXNum 20, pos (150, 70) gives i
        // 2, j 1 and index 2 + 1 * 20 / 2 = 12.
        int i = (int)(pos.x / (gDefine.mPartSize * 2));
        int j = (int)(pos.y / (gDefine.mPartSize * 2));
        int index = i + j * gDefine.mPartXNum / 2;
        if (index >= 0 && index < mBlockArr.Length)
        {
            // A block whose renderer is disabled counts as empty.
            if (mBlockArr[index] != null && mBlockArr[index].obj.renderer.enabled)
            {
                if (mBlockArr[index].refdata.type ==1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when the cell under pos holds a visible block of any type; positions outside mArea
    /// count as free.
    /// </summary>
    public bool IsPointInBlock(Vector3 pos)
    {
        if (pos.x < 0 || pos.x > gDefine.mArea.width
            || pos.y < 0 || pos.y > gDefine.mArea.height)
        {
            return false;
        }
        int i = (int)(pos.x/(gDefine.mPartSize*2));
        int j = (int)(pos.y/ (gDefine.mPartSize * 2));
        int index = i + j * gDefine.mPartXNum / 2;
        if (index >= 0 && index < mBlockArr.Length)
        {
            if (mBlockArr[index] != null && mBlockArr[index].obj.renderer.enabled)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Chooses the probes by where the point's part lies inside a 2x2 cell. On even/even parts the
    /// point is blocked only if all four diagonal neighbours one part away are solid. On even x/odd
    /// y it takes both left and right, on odd x/even y both above and below, and on odd/odd only
    /// its own cell. E.g. mPartSize 32, pos (70, 100): iX 2, iY 3, so it probes (102, 100) and (38,
    /// 100), cells 1 and 0 of row 1.
    /// </summary>
    public bool IsSpriteCanMoveTo(Vector3 pos)
    {
        int iX = (int)(pos.x / gDefine.mPartSize);
        int iY = (int)(pos.y / gDefine.mPartSize);

        if (iX % 2 == 0)
        {
            if (iY % 2 == 0)
            {
                bool b1 = IsPointInBlock(new Vector3(pos.x - gDefine.mPartSize, pos.y - gDefine.mPartSize, 0));
                bool b2 = IsPointInBlock(new Vector3(pos.x + gDefine.mPartSize, pos.y - gDefine.mPartSize, 0));
                bool b3 = IsPointInBlock(new Vector3(pos.x - gDefine.mPartSize, pos.y + gDefine.mPartSize, 0));
                bool b4 = IsPointInBlock(new Vector3(pos.x + gDefine.mPartSize, pos.y + gDefine.mPartSize, 0));
                if (b1 && b2 && b3 && b4)
                {
                    return false;
                }
            }
            else
            {
                bool b1 = IsPointInBlock(new Vector3(pos.x + gDefine.mPartSize, pos.y, 0));
                bool b2 = IsPointInBlock(new Vector3(pos.x - gDefine.mPartSize, pos.y, 0));

                if (b1 && b2)
                {
                    return false;
                }
            }
        }
        else if (iY % 2 == 0)
        {
            bool b1 = IsPointInBlock(new Vector3(pos.x, pos.y + gDefine.mPartSize, 0));
            bool b2 = IsPointInBlock(new Vector3(pos.x, pos.y - gDefine.mPartSize, 0));
            if (b1 && b2)
            {
                return false;
            }
        }
        else
        {
            if (IsPointInBlock(pos))
            {
                return false;
            }
        }
        return true;

    }

    /// <summary>
    /// Writes one block element per occupied slot, holding its kind id and its gird position in
    /// part units; x and y are written as float strings, which Edit_Load parses back as float.
    /// </summary>
    public void Edit_Save(string filename)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement element = doc.CreateElement("root");
        doc.AppendChild(element);

        for (int i = 0; i < mBlockArr.Length; i++)
        {
            if (mBlockArr[i] != null)
            {
                XmlElement elementr = doc.CreateElement("block");
                elementr.SetAttribute("id", mBlockArr[i].refdata.id.ToString());
                elementr.SetAttribute("x", mBlockArr[i].gird.x.ToString());
                elementr.SetAttribute("y", mBlockArr[i].gird.y.ToString());
                element.AppendChild(elementr);
            }
        }

        // Written under Application.dataPath; Edit_Load reads the same name through Resources.Load
        // from map1.
        string str = Application.dataPath + "/resources/map1/" + filename + "_block.xml";

        doc.Save(str);

    }

    public void Edit_Load(string filename)
    {
        // Allocates the grid if needed and empties it, so the loaded blocks replace the previous
        // layout.
        ReInit();
        ClearBlock(-1);
        SecurityParser par = new SecurityParser();
        par.LoadXml(Resources.Load("map1/" + filename + "_block").ToString());
        SecurityElement root = par.ToXml();
        // A file with no block elements leaves the grid empty.
        if (root.Children != null)
        {
            foreach (SecurityElement se in root.Children)
            {
                int id = int.Parse( se.Attribute("id"));
                // Parsed as float and then truncated, because Edit_Save writes the Rect's float
                // values.
                int x = (int)float.Parse(se.Attribute("x"));
                int y = (int)float.Parse(se.Attribute("y"));

                // x and y are part coordinates; CreateBlock halves them to find the slot.
                CreateBlock(id, x, y);
            }
        }


    }

    /// <summary>
    /// Allocates the grid only on the first call; later calls keep the existing array and its
    /// blocks, so its size follows mPartXNum and mPartYNum as they were at that first call.
    /// </summary>
    public void ReInit()
    {
        if (mBlockArr == null)
        {
            int girdxcount = gDefine.mPartXNum / 2;
            int girdycount = gDefine.mPartYNum / 2;
            mBlockArr = new CBlockInst[girdxcount * girdycount];
        }
    }

    public void Edit_AddBlock(int blockid, Vector3 pos0)
    {
        ReInit();
        float x0 = pos0.x;
        float y0 = pos0.y;

        // Math.Floor keeps negative positions negative, so the range checks below reject them.
        int x = (int)Math.Floor(x0/(gDefine.mPartSize*2));
        int y = (int)Math.Floor(y0 / (gDefine.mPartSize*2));

        if (x < 0 || x >= (gDefine.mPartXNum / 2))
        {
            return ;
        }
        if (y < 0 || y >= (gDefine.mPartYNum / 2))
        {
            return;
        }
        
        // E.g. pos (200, 70) with mPartSize 32 and mPartXNum 20 gives x 3, y 1 and index 13, and
        // the block is placed at part (6, 2).
        int index = x + y * gDefine.mPartXNum / 2;

		if (mBlockArr[index] == null)
        {
            CreateBlock(x*2, y*2, index, blockid);
        }
        else
        {
            // An occupied slot is destroyed first, so its old sprite does not stay on screen under
            // the new block.
            ClearBlock(index);
            CreateBlock(x * 2, y * 2, index, blockid);
            mBlockArr[index].obj.renderer.enabled = true;
        }

    }

    /// <summary>
    /// Index -1 clears every slot; any other index outside the array is ignored, and so are empty
    /// slots.
    /// </summary>
    public void ClearBlock(int index)
    {
        ReInit();
        if (index >= 0 && index < mBlockArr.Length)
        {
            if (mBlockArr[index] != null)
            {
                mBlockArr[index].obj.renderer.enabled = false;
                GameObject.Destroy(mBlockArr[index].obj);
                mBlockArr[index] = null;
            }
        }
        else if(index == -1)
        {
            for (int i = 0; i < mBlockArr.Length; i++)
            {
                ClearBlock(i);   
            }
        }
    }

    /// <summary>
    /// Places a block of kind blockid at part coordinates (x, y) and fills the slot at (x / 2, y /
    /// 2). blockid must be in mDict, because Get returns null otherwise and data.imageid then
    /// throws. Unlike the editor overload, this one gives the sprite a random scale of 0.98 to
    /// 1.02.
    /// </summary>
    public void CreateBlock(int blockid, int x, int y)
    {
        CBlockData data = Get(blockid);
        CBlockInst inst = new CBlockInst();
        inst.gird.x = x;
        inst.gird.y = y;
        inst.gird.width = 2;
        inst.gird.height = 2;
        // area is the world rectangle: the part coordinates times mPartSize, two parts wide and
        // high.
        inst.area.x = gDefine.mPartSize * inst.gird.x;
        inst.area.y = gDefine.mPartSize * inst.gird.y;
        inst.area.width = 2 * gDefine.mPartSize;
        inst.area.height = 2 * gDefine.mPartSize;
        inst.refdata = data;

        Rect r = new Rect();
        Texture tex = gDefine.gCImage.GetTex(data.imageid, ref r);
        // The texture's hash code is the pool key for the object.
        inst.obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjXX(inst.obj, new Vector2(2 * gDefine.mPartSize, 2 * gDefine.mPartSize), r, gDefine.mPartSize * 2);
        inst.obj.renderer.sharedMaterial.mainTexture = tex;
        inst.obj.transform.position = new Vector3(inst.area.x, inst.area.y, gDefine.mBlockZLvL);
        inst.obj.renderer.enabled = true;
        inst.obj.transform.rotation = new Quaternion();

        float r1 = UnityEngine.Random.Range(0.98f, 1.02f);
        inst.obj.transform.localScale = new Vector3(r1, r1, r1);

        // E.g. part (6, 2) with mPartXNum 20 gives 3 + 1 * 20 / 2 = 13.
        int rindex = x/2 + y/2 * gDefine.mPartXNum / 2;
        mBlockArr[rindex] = inst;
    }


    /// <summary>
    /// Editor overload: the caller passes the slot index and the part coordinates separately and
    /// must keep them matching; no random scale is applied.
    /// </summary>
    public void CreateBlock(int realgirdx, int realgirdy, int index, int blockid)
    {
        CBlockData data = Get(blockid);
        CBlockInst inst = new CBlockInst();
        inst.gird.x = realgirdx;
        inst.gird.y = realgirdy;
        inst.gird.width = 2;
        inst.gird.height = 2;
        inst.area.x = gDefine.mPartSize * inst.gird.x;
        inst.area.y = gDefine.mPartSize * inst.gird.y;
        inst.area.width = 2 * gDefine.mPartSize;
        inst.area.height = 2 * gDefine.mPartSize;
        inst.refdata = data;

        Rect r = new Rect();
        Texture tex = gDefine.gCImage.GetTex(data.imageid, ref r);
        inst.obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjXX(inst.obj, new Vector2(2 * gDefine.mPartSize, 2 * gDefine.mPartSize), r, gDefine.mPartSize * 2);
        inst.obj.renderer.sharedMaterial.mainTexture = tex;
        inst.obj.transform.position = new Vector3(inst.area.x, inst.area.y, gDefine.mBlockZLvL);
        inst.obj.renderer.enabled = true;
        inst.obj.transform.rotation = new Quaternion();

        mBlockArr[index] = inst;
    }


    public void Edit_DelBlock(Vector3  pos0)
    {
        ReInit();

        float x0 = pos0.x;
        float y0 = pos0.y;

        // Same cell mapping and range checks as Edit_AddBlock, then the slot is cleared.
        int x = (int)(x0 / (gDefine.mPartSize * 2));
        int y = (int)(y0 / (gDefine.mPartSize * 2));

        if (x < 0 || x >= (gDefine.mPartXNum / 2))
        {
            return;
        }
        if (y < 0 || y >= (gDefine.mPartYNum / 2))
        {
            return;
        }

        int index = x + y * gDefine.mPartXNum / 2;
        
        ClearBlock(index);
    }

    /// <summary>
    /// Reads every child of the "block" resource into mDict; ID, pic and type must parse as int,
    /// and a second call appends duplicates.
    /// </summary>
    public void Load()
    {
        SecurityParser par = new SecurityParser();
        par.LoadXml(Resources.Load("block").ToString());
        SecurityElement root = par.ToXml();
        foreach (SecurityElement subNode in root.Children)
        {
            CBlockData pData = new CBlockData();
            pData.id = int.Parse(subNode.Attribute("ID"));
            pData.imageid = int.Parse(subNode.Attribute("pic"));
            pData.name = subNode.Attribute("name");
            pData.type = int.Parse(subNode.Attribute("type"));
            mDict.Add(pData);

        }
    }

    /// <summary>
    /// Linear search that returns the first kind with this id, or null when none matches.
    /// </summary>
    public CBlockData Get(int id)
    {
        for (int i = 0; i < mDict.Count; i ++)
        {
            if (mDict[i].id == id)
            {
                return mDict[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same effect as ClearBlock(-1) but without ReInit, so the grid must already exist.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < mBlockArr.Length; i++)
        {
            if (mBlockArr[i] != null)
            {
                mBlockArr[i].obj.renderer.enabled = false;
                GameObject.Destroy(mBlockArr[i].obj);
                mBlockArr[i] = null;
            }
        }
    }

    /// <summary>
    /// x and y are part coordinates; halving them gives the block cell that covers them.
    /// </summary>
    public void BreakBlock(int x, int y)
    {
        x = x / 2;
        y = y / 2;
        if (x < 0 || x >= (gDefine.mPartXNum / 2))
        {
            return;
        }
        if (y < 0 || y >= (gDefine.mPartYNum / 2))
        {
            return;
        }
        int index = x + y * gDefine.mPartXNum / 2;
        if (mBlockArr[index] != null)
        {
            
            mBlockArr[index].obj.renderer.enabled = false;
            GameObject.Destroy(mBlockArr[index].obj);
            mBlockArr[index] = null;
        }
    }

    /// <summary>
    /// Removes the block covering part (x, y), then starts the chain at the four parts next to it
    /// with type 2, so only blocks of type 2 or more can be drawn in.
    /// </summary>
    public void CheckBreakGird(int x, int y)
    {
        int oldx = x;
        int oldy = y;
        BreakBlock(x, y);
        CheckWaterBreakGird(oldx - 1, oldy, 2);
        CheckWaterBreakGird(oldx + 1, oldy, 2);
        CheckWaterBreakGird(oldx, oldy + 1, 2);
        CheckWaterBreakGird(oldx, oldy - 1, 2);
    }

    /// <summary>
    /// Flood fill over blocks of type 2 or more, where type carries the strength of the chain. A
    /// block whose type is lower than it stops the chain; otherwise the chain takes on the block's
    /// type, so it can only spread into equal or higher types. E.g. starting at 2, a type 3 block
    /// breaks and raises type to 3, and a type 2 block next to it is then left standing.
    /// </summary>
    public void CheckWaterBreakGird(int x, int y, int type)
    {
        // Checked in part units before halving, because C# integer division truncates toward zero
        // and part -1 would otherwise map to cell 0.
        if (x < 0 || x >= (gDefine.mPartXNum))
        {
            return;
        }
        if (y < 0 || y >= (gDefine.mPartYNum))
        {
            return;
        }
        int x0 = x / 2;
        int y0 = y / 2;

        if (x0 < 0 || x0 >= (gDefine.mPartXNum / 2))
        {
            return;
        }
        if (y0 < 0 || y0 >= (gDefine.mPartYNum / 2))
        {
            return;
        }
        int index = x0 + y0 * gDefine.mPartXNum / 2;

        if (mBlockArr[index] != null)
        {
            if (mBlockArr[index].refdata.type >= 2)
            {
                if (type > mBlockArr[index].refdata.type)
                {
                    return;
                }
                type = mBlockArr[index].refdata.type;

                // Only type 2 blocks also notify the game, once for each of the four parts they
                // cover.
                if (mBlockArr[index].refdata.type == 2)
                {

                    gDefine.mGame.BreakFrame(x0 * 2, y0 * 2);
                    gDefine.mGame.BreakFrame(x0 * 2+1, y0 * 2);
                    gDefine.mGame.BreakFrame(x0 * 2+1, y0 * 2+1);
                    gDefine.mGame.BreakFrame(x0 * 2, y0 * 2+1);
                }
                

                mBlockArr[index].obj.renderer.enabled = false;
                GameObject.Destroy(mBlockArr[index].obj);
                // The slot is nulled before recursing, which stops the fill from visiting this
                // block again.
                mBlockArr[index] = null;
                // Recurses into the eight parts that border the 2x2 block, two on each side.
                CheckWaterBreakGird(x0 * 2 - 1, y0 * 2 , type);
                CheckWaterBreakGird(x0 * 2 + 2, y0 * 2 , type);
                CheckWaterBreakGird(x0 * 2 - 1, y0 * 2 + 1, type);
                CheckWaterBreakGird(x0 * 2 + 2, y0 * 2 + 1 , type);

                CheckWaterBreakGird(x0 * 2, y0 * 2 - 1, type);
                CheckWaterBreakGird(x0 * 2, y0 * 2 + 2, type);
                CheckWaterBreakGird(x0 * 2+1, y0 * 2 - 1, type);
                CheckWaterBreakGird(x0 * 2+1, y0 * 2 + 2, type);
      
            }
        }
    }
}

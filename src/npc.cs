/*
 * Runs the map's wandering enemies: placing them, moving them each frame, their chasing and
 * skills, their deaths, and saving and loading their layout. CNpcManager owns the list of CNpc
 * instances and calls each visible one's Update with a frame time that is halved while slowed and
 * withheld while frozen. Each CNpc first animates, then moves along its heading, its assigned
 * NpcPathData or a path it found, bouncing off area edges and blocks, and only after a successful
 * move runs its AI and random bullet timer. Dying NPCs wait, drop their item and then fade and
 * sink until hidden. StageBeginPos holds snapped start points for the sprite, also saved to and
 * loaded from XML.
 */
using System;
using System.Xml;
using System.Security;
using Mono.Xml;
using System.Collections.Generic;
using UnityEngine;

//===============================================================================
//===============================================================================
public class CNpc
{
    public int			id;
    public GameObject	objse;
    public CAnim		animse;
    public GameObject	obj;
    public Vector3      pos = new Vector3();
    public Vector3      dir = new Vector3();
    public float        v;
    public CAnim        anim;
    /// <summary>
    /// Alpha kept as a float from 0 to 255 so it can fall smoothly by 255 per second while dying,
    /// which makes the fade last about one second.
    /// </summary>
    private float       mAlpha = 255;    
    public CResNpcData  refRes;
    /// <summary>
    /// Counts consecutive frames in which movement was blocked; Update resets it to 0 after any
    /// successful move and picks a random heading once it reaches 10.
    /// </summary>
    public int          count;
    public bool         mIsDie;
    /// <summary>
    /// Seconds the dead NPC stays in place before its drop is granted and the fade starts; set to
    /// 1.8 on each death path in this file.
    /// </summary>
    public float        mDieSleepT;
    /// <summary>
    /// ReadyNpc sets both drop fields to -1 before asking the drop system, so an NPC with no drop
    /// keeps non-positive values and UpdateDie and ClearNpc skip it.
    /// </summary>
    public int          dropItem;
    public int          dropItemNum;
    public bool         AIFindPc;
    /// <summary>
    /// Seconds left in the current chase or path-follow; AI sets it to 10 on detection and clears
    /// both modes once it drops below zero.
    /// </summary>
    public float        AIFindPcT;
    public bool         AIFindPath;
    public Vector3      AIFindPathPos;
    public int          AIFindPathIndex;
    public int          mNpcPathId = -1; //NPC_路径ID
    public NpcPathData  refNpcPath; //NPC_路径引用
    public int          mPathIndex; //当前的路径节点
    
    public bool         AIUseSkill;
    public float        AISkillSleepT;
    public float        mBulletCoolDownT;
    
    /// <summary>
    /// Queues a random bullet to be fired by UpdateSkill once the skill animation finishes.
    /// </summary>
    public void PlaySkillBullet()
    {
        mActiveBullet = true;
        PlaySkill();
    }
    
    /// <summary>
    /// Queues the find-target skill effects to be applied by UpdateSkill once the skill animation
    /// finishes.
    /// </summary>
    public void PlaySkillFindPc()
    {
        mActiveFindPc = true;
        PlaySkill();
    }
    
    /// <summary>
    /// Swaps the looping walk animation for the skill animation pic3 after returning the old one to
    /// the pool; it starts with Begin(false), and UpdateSkill waits for its actEnd.
    /// </summary>
    public void PlaySkill()
    {
        if(refRes.pic3 > 0)
        {
            mIsInSkill = true;
            gDefine.gAnim.Reback(anim);
            anim = gDefine.gAnim.CreateAnim(refRes.pic3, true);
            anim.Begin(false);
        }
    }
    
    /// <summary>
    /// mIsInSkill marks that the skill animation is playing; the two mActive flags record which
    /// effect to apply when it ends.
    /// </summary>
    private bool  mIsInSkill = false;
    private bool  mActiveBullet = false;
    private bool  mActiveFindPc = false;
    /// <summary>
    /// Called every frame from Update; does nothing until the skill animation ends, then restores
    /// pic1 and applies any pending effects.
    /// </summary>
    public void UpdateSkill()
    {
        if(mIsInSkill && anim.actEnd)
        {
            gDefine.gAnim.Reback(anim);
            anim = gDefine.gAnim.CreateAnim(refRes.pic1, true);
            anim.Begin(true);
            mIsInSkill = false;
            
            if(mActiveBullet)
            {
                CResSkillData skill = gDefine.gResSkill.Get( refRes.randskill );
                // The bullet leaves from the NPC's current position in a random direction whose
                // components each lie between -1 and 1.
                gDefine.gBullet.CreateBullet(skill.bulletimage, obj.transform.position, new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)), 85, refRes.randskill);
                mActiveBullet = false;
            }
            
            if(mActiveFindPc)
            {
                CResSkillData skill = gDefine.gResSkill.Get( refRes.findskill );
                // The begin image is attached to the NPC and the target image to mDingZi0Obj, the
                // same object AI treats as the target.
                if(skill.beginimage > 0) gDefine.gSE.CreateImageSe(obj, obj.transform.position, skill.beginimage, true, false, 1, 2);
                if(skill.targetimage > 0) gDefine.gSE.CreateImageSe(gDefine.mGame.mDingZi0Obj, gDefine.mGame.mDingZi0Obj.transform.position, skill.targetimage, true, false, 1, 2);
                
                float add = gDefine.GetSpeedADDFromSkill(refRes.findskill, 1);
                float last = gDefine.GetSkillLastTime(refRes.findskill, 1);
                // The speed change from findskill goes to the game sprite for the skill's
                // duration, using the values for level 1.
                gDefine.mGame.mSprite.mSpeed.AddSpeed(refRes.findskill, last, add, false);
                mActiveFindPc = false;
            }
        }
    }
    
    /// <summary>
    /// Frames arrive here only while the renderer is still enabled, because the manager skips
    /// hidden NPCs; disabling it below ends this NPC's updates.
    /// </summary>
    public void UpdateDie(float t)
    {
        if(mDieSleepT > 0)
        {
            mDieSleepT -= t;
            if(mDieSleepT <= 0)
            {
                // The drop is granted once, in the frame the sleep timer crosses zero; later
                // frames find mDieSleepT not positive and go straight to the fade.
                if(dropItem > 0 && dropItemNum > 0)
                {
                    gDefine.gGameDropUI.AddDrop(dropItem, dropItemNum, pos);
                }
                gDefine.mGame.mSprite.ActiveNpcAddTime();
            }
            else
            {
                return;
            }
        }
        
        // Sinks at three times the NPC's speed while fading; falling below y 0 hides it even
        // before the alpha reaches zero.
        pos.y -= t * v * 3; 
        mAlpha -= 255 * t;
        if(mAlpha <= 0 || pos.y < 0)
        {
            obj.renderer.enabled = false;
        }
        else
        {
            // mAlpha is above zero here, so the byte cast stays within 1 to 255.
            gDefine.SetTexColor(obj, new Color32(255,255,255,(byte)mAlpha));
        }
        
        obj.transform.position = pos;
    }
    
    /// <summary>
    /// Order matters: animation and skill handling run even in edit mode or while skill sleep holds
    /// the NPC, but movement, AI and bullets need a successful move.
    /// </summary>
    public void Update(float t)
    {
        if(mIsDie)
        {
            UpdateDie(t);
            return;
        }
        
        // The body animation advances at twice frame time and the overlay animation at eight
        // times.
        anim.Update(t * 2);
        if(animse != null)
        {
            gDefine.gAnim.UpdateAnim(animse, objse, t * 8);
            objse.transform.position = new Vector3(obj.transform.position.x, 
                                                   obj.transform.position.y + 8,
                                                   gDefine.mNpcZSeLvL);
        }
        
        // userFrame caches the last frame whose UV was applied, so the texture UV is only
        // rewritten when the animation frame changes.
        if(anim.curFrame != anim.userFrame)
        {
            anim.userFrame = anim.curFrame;
            Rect uv = anim.refImageData.uv;
            // Images without a frame table use the whole image UV; otherwise the UV of the current
            // frame is used.
            if(anim.refImageData.frame != null)
            {
                uv = anim.refImageData.frame[anim.curFrame].uv;
            }
            gDefine.SetTex2DUV(obj, uv);
        }
        
        UpdateSkill();
        
        if(gDefine.gEditMode)
            return;

        //====
        if(AIUseSkill && AISkillSleepT > 0)
        {
            AISkillSleepT -= t;
            return;
        }

        // After ten blocked frames in a row the heading is replaced by a random normalized
        // direction, which breaks out of corners where reflecting keeps failing.
        if(count >= 10)
        {
            dir.x = UnityEngine.Random.Range(-100, 100);
            dir.y = UnityEngine.Random.Range(-100, 100);
            dir.Normalize();
        }
        
        //出界??
        int gx = -1;
        int gy = -1;
        // An NPC whose current position is no longer a live cell dies in place with its death
        // image pic2 and stops moving this frame.
        if(!gDefine.mGame.CheckLivePos(pos, ref gx, ref gy))
        {
            mIsDie = true;
            gDefine.SetTex2D(obj, refRes.pic2);
            if(objse != null)
            {
                objse.renderer.enabled = false;
            }
            mDieSleepT = 1.8f;
            return; //*自动死亡了
        }
            
        // Chasing or path-following uses the faster speedh instead of speed.
        Vector3 pos1 = dir * refRes.speed * t;
        if(AIFindPc || AIFindPath)
        {
            pos1 = dir * refRes.speedh * t;
        }
        
        if(AIFindPath)
        {
            // MoveTowards returns a position, so subtracting the current position turns it into
            // this frame's step, capped at speedh times t; AIFindPathPos.z is set to the NPC depth
            // so the step stays in the plane.
            pos1 = Vector3.MoveTowards(obj.transform.position, AIFindPathPos, refRes.speedh * t); 
            pos1 -= obj.transform.position;
        }
        else if(refNpcPath != null && !AIFindPc)
        {
            // Follows the assigned path only while not chasing and not on a found path; the
            // heading is also aimed at the node so bounce checks use it.
            Vector3 nextPos = refNpcPath.GetPos(mPathIndex);
            pos1 = Vector3.MoveTowards(obj.transform.position, nextPos, refRes.speedh * t); 
            pos1 -= obj.transform.position;
            
            dir.x = nextPos.x - obj.transform.position.x;
            dir.y = nextPos.y - obj.transform.position.y;
            dir.z = 0;
            dir.Normalize();
            
            // Advances to the next node once within 0.01 units of the current one.
            if(Vector3.Distance(nextPos, obj.transform.position) < 0.01f)
            {
                mPathIndex = refNpcPath.GetNextPosIndex(mPathIndex);
            }
        }
        
        Vector3 p = pos + pos1;
        
        int px = -1;
        int py = -1;
        
        // Edge clamping and block probes are skipped while following a found path, so the step
        // toward AIFindPathPos is taken as is.
        if(!AIFindPath)
        {
            //超出边界
            if(p.x < 40)
            {
                p.x = 40;
                dir.x = Mathf.Abs(dir.x);
            }
            if(p.x > gDefine.mArea.width - 40)
            {
                p.x = gDefine.mArea.width - 40;
                dir.x = -Mathf.Abs(dir.x);
            }
            if(p.y < 40)
            {
                p.y = 40;
                dir.y = Mathf.Abs(dir.y);
            }
            if(p.y > gDefine.mArea.height - 40)
            {
                p.y = gDefine.mArea.height - 40;
                dir.y = -Mathf.Abs(dir.y);
            }
            
            // Probes 24 units ahead on the x axis alone. If dir.x is zero, the NPC does not move
            // on that axis and the probe stays at its own position.
            Vector3 px1 = pos + new Vector3(dir.x == 0 ? 0 : 24 * dir.x / Mathf.Abs(dir.x), 0);
            // A blocked x probe flips only the x heading, drops the assigned path for good, and
            // skips this frame's move, AI and bullet timer.
            if(!gDefine.mGame.CheckLivePos(px1, ref px, ref py) || gDefine.gBlock.IsPointInBlock(px1))
            {
                refNpcPath = null;
                dir.x = -dir.x;
                count++;
                return;
            }
            
            // The same 24-unit probe on the y axis alone, flipping only the y heading when
            // blocked.
            Vector3 py1 = pos + new Vector3(0, dir.y == 0 ? 0 : dir.y * 24 / Mathf.Abs(dir.y));
            if(!gDefine.mGame.CheckLivePos(py1, ref px, ref py) || gDefine.gBlock.IsPointInBlock(py1))
            {
                refNpcPath = null; 
                dir.y = -dir.y;
                count++;
                return;
            }
            
            // Finally the full target point is tested; if it alone is blocked, both heading
            // components are reversed.
            if(!gDefine.mGame.CheckLivePos(p, ref px, ref py) || gDefine.gBlock.IsPointInBlock(p)) 
            {
                refNpcPath = null;
                dir.x = -dir.x;
                dir.y = -dir.y;
                count++;
                return;
            }
        }
        
        // pos and the transform position are kept equal here, which the MoveTowards steps above
        // depend on.
        pos = p;

        obj.transform.position = pos;
        count = 0;
        
        if(animse != null)
        {
            objse.transform.position = new Vector3(obj.transform.position.x, 
                                                   obj.transform.position.y + 8,
                                                   gDefine.mNpcZSeLvL);
        }
        
        // AI and the random bullet timer only run on frames where the NPC actually moved, so their
        // timers pause while it is blocked or held by skill sleep.
        AI(t);
        AIRandomBullet(t);
    }
    
    public void AIRandomBullet(float t)
    {
        if(refRes.randskill <= 0)
        {
            return;
        }
        
        // The cooldown counts down with this NPC's frame time and is rerolled between the skill's
        // CD and add_CD each time a bullet is queued.
        mBulletCoolDownT -= t;
        if(mBulletCoolDownT < 0)
        {
            CResSkillData skill = gDefine.gResSkill.Get( refRes.randskill );
            mBulletCoolDownT = UnityEngine.Random.Range(skill.CD, skill.add_CD);
            PlaySkillBullet();
        }
    }
    
    /// <summary>
    /// Chooses between three behaviours: chasing mDingZi0Obj directly, walking a path found through
    /// gDefine.mPath, or looking for either. Only NPCs with a positive fellow value take part, and
    /// none while the game's hide flag is set.
    /// </summary>
    public void AI(float t)
    {
        if(refRes.fellow <= 0)
        {
            return;
        }
        if(gDefine.mGame.mIsHide)
        {
            return;
        }
        
        Vector3 pc = gDefine.mGame.mDingZi0Obj.transform.position;
        Vector3 p = obj.transform.position;
        // Distances are measured in the plane, so the z depth of the NPC and target never affects
        // view range checks.
        pc.z = p.z = 0;
        AIFindPcT -= t;
        // While the sprite's mIsOnEage flag is set, any chase or path-follow ends immediately.
        if(gDefine.mGame.mSprite.mIsOnEage)
        {
            AIFindPc = false; 
            AIFindPath = false;
            return;
        }
        if(AIFindPcT < 0)
        {
            AIFindPc = false; 
            AIFindPath = false;
        }
        
        // While chasing, the heading is re-aimed at the target on every call; Update then moves
        // along it at speedh.
        if(AIFindPc)
        {
            dir = pc - p;
            dir.Normalize();
            return;
        }

        //找入口
        if(AIFindPath)
        {
            // A found path is walked point by point; when a point is reached the next index is
            // requested, and the walk ends when no further point exists.
            if(Vector3.Distance(obj.transform.position, AIFindPathPos) < 0.01f)
            {
                if(!gDefine.mPath.NpcFindNextPos(++AIFindPathIndex, ref AIFindPathPos))
                {
                    AIFindPath = false;
                }
                else
                {
                    AIFindPathPos.z = gDefine.mNpcZLvL;
                }
            }
            return;
        }
        
        if(!AIFindPc)
        {
            float d = Vector3.Distance(pc, p);
            // Detection needs the target within refRes.view and a clear line between them sampled
            // by NoBlockBetween.
            if(d < refRes.view)
            {
                if(NoBlockBetween(pc, p))
                {
                    //show tan hao
                    AIFindPc = true;
                    AIFindPcT = 10;
                    refNpcPath = null;
                    {
                        // The exclamation icon is placed 50 units above the NPC and attached to
                        // it.
                        Vector3 tanhaopos = obj.transform.position;
                        tanhaopos.y += 32;
                        tanhaopos.y += 18;
                        gDefine.gSE.CreateImageSe(obj, tanhaopos, gDefine.gTanHaoIcon, false, true, 1, 0.8f);
                    }
                    
                    if(refRes.findskill > 0)
                    {
                        AIUseSkill = true;
                        AISkillSleepT = 0.5f;
                        if(refRes.findskill > 0)
                        {
                            PlaySkillFindPc();
                        }
                    }
                    
                    // Detection by either route calls ActiveScape on the sprite once, at the
                    // moment the chase or path-follow starts.
                    gDefine.mGame.mSprite.ActiveScape();
                    return; //发现目标处理
                }
            }
        }
        
        // Without direct sight of the target, asks the path system for a point within view range;
        // it is followed only if the straight line to it is clear.
        if(!AIFindPath && gDefine.mPath.NpcFindPos(obj.transform.position, ref AIFindPathPos, ref AIFindPathIndex, refRes.view))
        {
            if(NoBlockBetween(obj.transform.position, AIFindPathPos))
            {
                //show tanhao 
                {
                    Vector3 tanhaopos = obj.transform.position;
                    tanhaopos.y += 32;
                    tanhaopos.y += 18;
                    gDefine.gSE.CreateImageSe(obj, tanhaopos, gDefine.gTanHaoIcon, false, true, 1, 0.8f);
                }
                
                AIFindPath = true;
                AIFindPcT = 10;
                refNpcPath = null;
                
                AIFindPathPos.z = gDefine.mNpcZLvL;
                
                if(refRes.findskill > 0)
                {
                    AIUseSkill = true;
                    AISkillSleepT = 0.5f;
                    if(refRes.findskill > 0)
                    {
                        PlaySkillFindPc();
                    }
                }
                
                gDefine.mGame.mSprite.ActiveScape();
            }
        }
    }
    
    /// <summary>
    /// Samples points every 10 units from pos1 toward pos0, skipping both ends, and fails on the
    /// first sample inside a block or outside a live cell. For a distance of 35, m is 3 and samples
    /// lie 10 and 20 units from pos1; below 20 units nothing is sampled and the result is true.
    /// </summary>
    private bool NoBlockBetween(Vector3 pos0,Vector3 pos1)
    {
        pos0.z = pos1.z = 0;
        float dis = Vector3.Distance(pos0, pos1);
        int m = (int)(dis / 10.0f);
        int px = 0;
        int py = 0;
        for(int i = 1; i < m; i++)
        {
            Vector3 p = Vector3.MoveTowards(pos1, pos0, i * 10.0f);
            
            if(gDefine.gBlock.IsPointInBlock(p))
            {
                return false;
            }
            if(!gDefine.mGame.CheckLivePos(p, ref px, ref py))
            {
                return false;
            }
        }
        return true;
    }
};

//===============================================================================
//===============================================================================
public class CNpcManager
{
    /// <summary>
    /// Despite its name this is a list, searched linearly by Get and walked in insertion order by
    /// Update.
    /// </summary>
    public List<CNpc>   mNpcDict = new List<CNpc>();
    /// <summary>
    /// Next instance id handed out by CreateNpc; it starts at 1 and only grows, so ids are not
    /// reused after removal or ClearNpc.
    /// </summary>
    private int         mNpcId = 1;
    
    public float        mSlowTime;
    public float        mFrozeTime;
    
    //-----------------------------------
    public CNpc Get(int id)
    {
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            if(mNpcDict[i].id == id)
            {
                return mNpcDict[i];
            }
        }
        
        return null;
    }
    
    //Save and load 
    public void Edit_Save(string filename)
    {
        XmlDocument doc = new XmlDocument();
        
        XmlElement root = doc.CreateElement("root");
        doc.AppendChild(root);

        for(int i = 0; i < mNpcDict.Count; i++)
        {
            XmlElement e = doc.CreateElement("npc");
            e.SetAttribute("id", mNpcDict[i].refRes.id.ToString());
            e.SetAttribute("x",mNpcDict[i].obj.transform.position.x.ToString());
            e.SetAttribute("y",mNpcDict[i].obj.transform.position.y.ToString());
            e.SetAttribute("path",mNpcDict[i].mNpcPathId.ToString());
            
            root.AppendChild(e);
        }
            
        string path = Application.dataPath + "/resources/map1/" + filename +".xml";
        doc.Save(path);
    }
    
    public void Edit_Load(string filename)
    {
        // Loading replaces every existing NPC and clears any slow or freeze time left over.
        ClearNpc();
        
        mSlowTime = 0;
        mFrozeTime = 0;
        
        SecurityParser securityParser = new SecurityParser();
        // The asset loaded from map1 is turned into text with ToString and parsed; each child
        // element becomes one NPC.
        securityParser.LoadXml(Resources.Load("map1/" + filename).ToString());
        SecurityElement xmlNode = securityParser.ToXml();

        if (xmlNode.Children != null)
        {
            foreach (SecurityElement child in xmlNode.Children)
            {
                int id = int.Parse(child.Attribute("id"));
                float x = float.Parse(child.Attribute("x"));
                float y = float.Parse(child.Attribute("y"));
                
                int pathid = -1;
                
                // The path attribute is optional; without it the NPC moves freely with path id -1.
                if(!string.IsNullOrEmpty(child.Attribute("path")))
                    pathid = int.Parse(child.Attribute("path"));
                
                // The integer overload of Random.Range gives a starting heading from 0 to 359
                // degrees.
                CreateNpc(id, x, y, UnityEngine.Random.Range(0, 360), pathid);
            }
        }
    }
    
    //三个重要的数据编辑函数
    public int[] GetNpcList(string filename)
    {
        List<int> dict = new List<int>();
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(Resources.Load("map1/" + filename).ToString());
        SecurityElement xmlNode = parser.ToXml();

        if (xmlNode.Children != null)
        {
            foreach (SecurityElement child in xmlNode.Children)
            {
                int id = int.Parse(child.Attribute("id"));
                if(!dict.Contains(id))
                {
                    dict.Add(id);
                }
            }
        }

        return dict.ToArray();
    }
    /// <summary>
    /// Positions outside the play area are ignored without creating anything.
    /// </summary>
    public void Edit_AddNpc(int npcid,Vector3 pos)
    {
        if(pos.x <= 0 || pos.x >= gDefine.mArea.width ||
          pos.y <= 0 || pos.y > gDefine.mArea.height)
        {
            return;
        }
        
        CreateNpc(npcid, pos.x, pos.y, UnityEngine.Random.Range(0, 360), -1);
    }
    
    /// <summary>
    /// Removes only the first NPC within 32 units of the point in the plane, returning its
    /// animations to the pool and destroying its objects.
    /// </summary>
    public void Edit_ClearNpc(Vector3 pos)
    {
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            Vector3 p = mNpcDict[i].obj.transform.position;
            pos.z = p.z = 0;
            if(Vector3.Distance(p,pos) < 32)
            {
                mNpcDict[i].obj.renderer.enabled = false;
                UnityEngine.Object.Destroy(mNpcDict[i].obj);
                if(mNpcDict[i].anim != null)
                {
                    gDefine.gAnim.Reback(mNpcDict[i].anim);
                    mNpcDict[i].anim = null;
                }
                if(mNpcDict[i].objse != null)
                {
                    mNpcDict[i].objse.renderer.enabled = false;
                    UnityEngine.Object.Destroy(mNpcDict[i].objse);
                    gDefine.gAnim.Reback( mNpcDict[i].animse );
                    mNpcDict[i].animse = null;
                }
                
                mNpcDict.RemoveAt(i);
                break;
            }
        }
    }
    
    //Commen
    public CNpc CheckBallPos(Vector3 pos)
    {
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            CNpc tmp = mNpcDict[i];
            if(!tmp.obj.renderer.enabled)
            {
                continue;
            }
            pos.z = tmp.obj.transform.position.z;
            float dis = Vector3.Distance(pos, tmp.obj.transform.position);  
            if(dis <= tmp.refRes.size)
            {
                return tmp;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Keeps whichever is longer, the slow time left or the new one, so a shorter slow never cuts
    /// an active one short; every NPC gets a one-second effect and another attached for t seconds.
    /// </summary>
    public void AddSlowState(float t)
    {
        if(mSlowTime < t)
        {
            mSlowTime = t;
        }
        
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            gDefine.gSE.CreateSe(null, mNpcDict[i].obj.transform.position, 1, true, false, 1);
            Vector3 p = mNpcDict[i].obj.transform.position;
            p.y -= 10;
            gDefine.gSE.CreateSe(mNpcDict[i].obj, p, 2, true, true, t);
        }
    }
    
    /// <summary>
    /// Works like AddSlowState but for freezing, during which Update skips all NPC updates.
    /// </summary>
    public void AddFrozeState(float t)
    {
        if(mFrozeTime < t)
        {
            mFrozeTime = t;
        }
        
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            gDefine.gSE.CreateSe(null, mNpcDict[i].obj.transform.position, 1, true, false, 1);
            Vector3 p = mNpcDict[i].obj.transform.position;
            p.y -= 10;
            
            gDefine.gSE.CreateSe(mNpcDict[i].obj, p, 2, true, true, t);
        }
    }
    
    //创建NPC     -1: 自然运动
    public CNpc CreateNpc(int npcid, float x, float y, float degree, int pathid)
    {
        CResNpcData res = gDefine.gResNpc.Get(npcid);
        
        Rect uv = new Rect();
        Texture t0 = gDefine.gCImage.GetTex(res.pic1, ref uv);
        
        CNpc tmp = new CNpc();
        tmp.obj = gDefine.mObjManager.GetObj(t0, t0.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjTexUV(tmp.obj, new Vector2(48.0f * uv.width / uv.height, 48.0f), uv, 0, false, 0.5f, 0.5f);
        
        tmp.id = mNpcId++;
        
        tmp.obj.renderer.sharedMaterial.mainTexture = t0;
        tmp.obj.transform.position = new Vector3(x, y, gDefine.mNpcZLvL);
        tmp.obj.renderer.enabled = true;
        tmp.v = res.speed;
        tmp.pos = new Vector3(x,y, gDefine.mNpcZLvL);
        
        tmp.dir.x = Mathf.Sin(3.14159f * degree / 180.0f);
        tmp.dir.y = Mathf.Cos(3.14159f * degree / 180.0f);
        tmp.dir.z = 0;
        tmp.anim = gDefine.gAnim.CreateAnim(res.pic1, true);
        tmp.anim.Begin(true);
        
        tmp.refRes = res;
        
        // 100 seconds is the bullet cooldown for NPCs without a random skill; those with one get a
        // value rolled from the skill below.
        tmp.mBulletCoolDownT = 100;
        
        //NPC_路径设置
        tmp.mNpcPathId = pathid;
        // Any non-negative path id is looked up in gNpcPath; a negative id leaves the NPC moving
        // freely.
        if(pathid >= 0)
        {
            tmp.refNpcPath = gDefine.gNpcPath.Get(tmp.mNpcPathId);
        }
        else
        {
            tmp.refNpcPath = null;
        }
        
        
        if(res.randskill > 0)
        {
            CResSkillData skill = gDefine.gResSkill.Get( res.randskill );
            tmp.mBulletCoolDownT = UnityEngine.Random.Range(skill.CD, skill.add_CD);
        }
        
        // A self skill with a body image adds an overlay object at three times scale and alpha
        // 130, which Update keeps 8 units above the body.
        if(tmp.refRes.selfskill > 0)
        {
            CResSkillData skill = gDefine.gResSkill.Get( tmp.refRes.selfskill );
            if(skill != null && skill.bodyimage > 0)
            {
                t0 = gDefine.gCImage.GetTex(skill.bodyimage, ref uv);
                CImageData data = gDefine.gCImage.GetImageData(skill.bodyimage);
                tmp.objse = gDefine.mObjManager.GetSEObj(t0, t0.GetHashCode(), 0.5f, 0.5f);
                gDefine.SetObjTexUV(tmp.objse, new Vector2(48, 48), uv, 0, false, data.cx, data.cy);
                tmp.objse.transform.localScale = new Vector3(3,3,3);
                tmp.objse.renderer.enabled = true;
                tmp.objse.renderer.sharedMaterial.mainTexture = t0;
                tmp.animse = gDefine.gAnim.CreateAnim(skill.bodyimage, true);
                tmp.animse.Begin(true);
                // A random start time keeps overlays of different NPCs out of step.
                tmp.animse.curtime = UnityEngine.Random.Range(0, 100);
                
                gDefine.SetTexColor(tmp.objse, new Color32(255,255,255,130));
            }
        }
        
        mNpcDict.Add(tmp);
        return tmp;
    }
    
    /// <summary>
    /// Destroys every NPC's objects and returns its animations to the pool; with needdrop, pending
    /// drops are granted at each NPC's position first.
    /// </summary>
    public void ClearNpc(bool needdrop = false)
    {
        foreach(CNpc p in mNpcDict)
        {
            if(needdrop && p.dropItem > 0 && p.dropItemNum > 0)
            {
                gDefine.gGameDropUI.AddDrop(p.dropItem, p.dropItemNum, p.obj.transform.position);
            }
            p.obj.renderer.enabled = false;
            
            UnityEngine.Object.Destroy(p.obj);
            
            
            if(p.anim != null)
            {
                gDefine.gAnim.Reback(p.anim);
                p.anim = null;
            }
            
            if(p.objse != null)
            {
                p.objse.renderer.enabled = false;
                UnityEngine.Object.Destroy(p.objse);
                
                gDefine.gAnim.Reback( p.animse );
                
                p.animse = null;
            }
        }
        mNpcDict.Clear();
    }
    
    
    /// <summary>
    /// Ends every chase, path-follow and skill sleep at once, leaving movement and death state as
    /// they are.
    /// </summary>
    public void ClearState()
    {
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            CNpc npc = mNpcDict[i];
            npc.AIFindPath = false;
            npc.AIFindPc = false;
            npc.AIUseSkill = false;
            npc.AIFindPcT = 0;
            npc.AISkillSleepT = 0;
        }
    }
    
    /// <summary>
    /// Every NPC currently walking a found path dies the same way as one that leaves the live area.
    /// </summary>
    public void KillAllFollower()
    {
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            CNpc npc = mNpcDict[i];
            if(npc.AIFindPath)
            {
               npc.mIsDie = true;
               gDefine.SetTex2D(npc.obj, npc.refRes.pic2);
               if(npc.objse != null)
               {
                   npc.objse.renderer.enabled = false;
               }
               npc.mDieSleepT = 1.8f;
            }
        }
    }
    
    /// <summary>
    /// The drop system is prepared for the current stage, then each NPC asks for its drop with the
    /// count of NPCs not yet served: with five NPCs it passes 5, 4, 3, 2 and 1.
    /// </summary>
    public void ReadyNpc()
    {
        gDefine.gDropSys.CalcDrop(gDefine.gCurStage.id);
        for(int i = 0; i < mNpcDict.Count; i++)
        {
            CNpc npc = mNpcDict[i];
            npc.dropItem = -1;
            npc.dropItemNum = -1;
            gDefine.gDropSys.GetDrop(ref npc.dropItem, ref npc.dropItemNum, mNpcDict.Count - i);
        }
    }
    
    //更新帧
    public void Update()
    {
        // While paused, neither the slow nor the freeze timer runs down.
        if(gDefine.gGamePause)
        {
            return;
        }
        
        mSlowTime -= gDefine.gGameDeltTime;
        float t = gDefine.gGameDeltTime;
        if(mSlowTime > 0)
        {
            // Slow halves the frame time each NPC receives, so movement, animation and timers all
            // run at half speed.
            t *= 0.5f;
        }
        
        mFrozeTime -= gDefine.gGameDeltTime;
        if(mFrozeTime > 0)
        {
            return;
        }
        
        foreach(CNpc p in mNpcDict)
        {
            // Hidden NPCs, including dead ones that finished fading, are skipped.
            if(p.obj.renderer.enabled == true)
                p.Update(t);
        }
    }
};


//========================
public class StageBeginPos
{
    public List<Vector3> mPos = new List<Vector3>();
    
    //=====相关函数===============================
    public void ResetBeginPos()
    {
        // Without stored points, the start defaults to the middle of the area's bottom edge; the
        // chosen point is then moved to a nearby edge position before being given to the sprite.
        Vector3 pos = new Vector3(gDefine.mArea.width / 2, 0, gDefine.mBallZLvL);
        if(mPos.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, mPos.Count);
            pos = mPos[index];
        }
        
        pos = gDefine.gArea.GetNearEdagePos(pos);
        gDefine.mGame.mSprite.ResetBeginPos(pos);
    }
    
    //********************************
    public void Clear()
    {
        mPos.Clear();
    }
    
    /// <summary>
    /// An out-of-range index returns the zero vector instead of failing.
    /// </summary>
    public Vector3 Get(int index)
    {
        if(index < 0 || index >= mPos.Count)
        {
            return new Vector3();
        }
        return mPos[index];
    }
    
    //--edit sys.
    public void Edit_DelPoint(Vector3 p)
    {
        for(int i = 0; i < mPos.Count; i++)
        {
            p.z = mPos[i].z;
            if(Vector3.Distance(p, mPos[i]) < 16)
            {
                mPos.RemoveAt(i);
                i--;
            }
        }
    }
    
    public void Edit_DelPoint(int index)
    {
        if(index >= 0 && index < mPos.Count)
        {
            mPos.RemoveAt(index);
        }
    }
    
    /// <summary>
    /// Snaps the point to the nearest grid corner. With a part size of 32, (50, 10) gives nx 1, ny
    /// 0, remainders 18 and 10; only x is past the half, so nx becomes 2 and the point is (64, 0).
    /// </summary>
    public void Edit_AddPoint(Vector3 p)
    {
        if(p.x < 0 || p.x > gDefine.mArea.width || 
          p.y < 0 || p.y > gDefine.mArea.height)
        {
            return;
        }
        
        int nx = (int)(p.x / gDefine.mPartSize);
        int ny = (int)(p.y / gDefine.mPartSize);
        int mx = (int)(p.x % gDefine.mPartSize);
        int my = (int)(p.y % gDefine.mPartSize);
        if(mx <= gDefine.mPartSize/2 && my > gDefine.mPartSize/2)
        {
            ny++;
        }
        else if(mx > gDefine.mPartSize/2 && my <= gDefine.mPartSize/2)
        {
            nx++;
        }
        else if(mx > gDefine.mPartSize/2 && my > gDefine.mPartSize/2)
        {
            nx++;
            ny++;
        }
        p.x = nx * gDefine.mPartSize;
        p.y = ny * gDefine.mPartSize;
        // Rounding up can move a point just past the area's far edge, so bounds are checked again
        // after snapping.
        if(p.x < 0 || p.x > gDefine.mArea.width || 
          p.y < 0 || p.y > gDefine.mArea.height)
        {
            return;
        }
        mPos.Add(p);
    }
    
    public void Edit_Save(string filename)
    {
        XmlDocument doc = new XmlDocument();
        
        XmlElement root = doc.CreateElement("root");
        doc.AppendChild(root);
        
        for(int i = 0; i < mPos.Count; i++)
        {
            XmlElement e = doc.CreateElement("point");
            Vector3 p = mPos[i];
            e.SetAttribute("x", p.x.ToString());
            e.SetAttribute("y", p.y.ToString());
            root.AppendChild(e);
        }
            
        // Only x and y are stored; Edit_Load rebuilds points with z 0.
        string path = Application.dataPath + "/resources/map1/" + filename +"_BeginPos.xml";
        doc.Save(path);
    }
    
    public void Edit_Load(string filename)
    {
        mPos.Clear();
        
        SecurityParser parser = new SecurityParser();
        
        // A missing start point file leaves the list empty, so ResetBeginPos falls back to its
        // default position.
        if(Resources.Load("map1/" + filename + "_BeginPos") == null)
        {
            return;
        }
        
        parser.LoadXml(Resources.Load("map1/" + filename +"_BeginPos").ToString());
        SecurityElement xmlNode = parser.ToXml();

        if (xmlNode.Children != null)
        {
            foreach (SecurityElement child in xmlNode.Children)
            {
                Vector3 data = new Vector3();
                data.x = float.Parse(child.Attribute("x"));
                data.y = float.Parse(child.Attribute("y"));
                mPos.Add(data);
            }
        }
    }
};

//========================
public class NpcPathData
{	
    public int              id;
    public bool             isLoop;
    public List<Vector3>	path = new List<Vector3>();  

    /// <summary>
    /// Only a looping path wraps to 0; a non-looping index keeps growing and GetPos folds it back
    /// along the path.
    /// </summary>
    public int GetNextPosIndex(int index)
    {
        index++;
        if(index >= path.Count && isLoop)
        {
            index = 0;
        }
        return index;
    }
    
    public Vector3 GetPos(int index)
    {
        if(path.Count == 0 || index < 0)
        {
            return new Vector3();
        }
        
        if(isLoop)
        {    
            index %= path.Count; 
            return path[index];
        }
        else
        {
            // A non-looping path walks forward and then back, so the cycle length is 2*Count-2.
            // Example: 4 nodes give a cycle of 6, indices 0..3 forward and 4..5 back. A single
            // node is a cycle of 1 that stays on it.
            index %= Mathf.Max(path.Count + path.Count - 2, 1);
            if(index < path.Count)
            {
                return path[index];
            }
            else
            {
                // Indices past the last node count back down; with 4 nodes, index 4 maps to node 2
                // and index 5 to node 1.
                index = path.Count - 1 - (index - (path.Count-1));
                return path[index];
            }
        }
    }
    
    #region edit
    /// <summary>
    /// Removes every path node within 16 units of the point in the plane, rechecking the shifted
    /// index after each removal.
    /// </summary>
    public void Del(Vector3 p)
    {
        for(int i = 0; i < path.Count; i++)
        {
            p.z = path[i].z;
            if(Vector3.Distance(p, path[i]) < 16)
            {
                path.RemoveAt(i);
                i--;
            }
        }
    }
    
    public void Del(int index)
    {
        if(index >= 0 && index < path.Count)
        {
            path.RemoveAt(index);
        }        
    }
    #endregion
};

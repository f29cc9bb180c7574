/*
 * Moves one bouncing projectile per call: it counts down a lifetime, turns its direction around at
 * area edges and at blocked or invalid cells, and moves it to the next position. When the player
 * sprite is not on an edge and the projectile comes within 30 units of the target object, it gives
 * the sprite a timed speed change from its skill and hides itself. Hiding means the renderer is
 * turned off; the object is not destroyed.
 */
using UnityEngine;
using System.Security;
using System.Xml.Serialization;
using System.Security.Policy;

public class CBullet
{
    public GameObject obj;
    public Vector3 dir;
    public float v;
    public int skillid;
    public float lifetime = 10.0f; //发射之后存在的时间。
    public void Update(float t)
    {
        // The lifetime counts down by the global game delta, while the move below is scaled by the
        // parameter t.
        float tLift = gDefine.gGameDeltTime;
        lifetime -= tLift;
        if (lifetime <= 0)
        {
            obj.renderer.enabled = false;
            return;
        }
        Vector3 posCur = obj.transform.position;
        int z = -1;
        int x = -1;
        Vector3 d = dir * v * t;
        Vector3 pc = posCur + d;
        // Within 20 units of an area edge a direction toward that edge flips, but this frame's
        // move is still applied.
        if (pc.x < 20f && dir.x < 0)
        {
            dir.x = -dir.x;
        }
        if (pc.x > gDefine.mArea.width - 20f && dir.x > 0)
        {
            dir.x = -dir.x;
        }
        if (pc.y < 20f && dir.y < 0)
        {
            dir.y = -dir.y;
        }
        if (pc.y > gDefine.mArea.height - 20f && dir.y > 0)
        {
            dir.y = -dir.y;
        }

        // dir.x / |dir.x| is the sign of the x direction, so the probe is 24 units ahead
        // horizontally. If it is blocked, only x reverses and the bullet stays put this frame.
        Vector3 p1 = posCur + new Vector3(24f * dir.x / Mathf.Abs(dir.x), 0.0f, 0.0f);
        if (gDefine.mGame.CheckLivePos(p1, ref z, ref x) == false || gDefine.gBlock.IsBulletPointInBlock(p1))
        {
            dir.x = -dir.x;
            return;
        }
        // This is the same probe on the y axis, 24 units ahead vertically.
        Vector3 p2 = posCur + new Vector3(0.0f, dir.y * 24f / Mathf.Abs(dir.y), 0.0f);
        if (gDefine.mGame.CheckLivePos(p2, ref z, ref x) == false || gDefine.gBlock.IsBulletPointInBlock(p2))
        {
            dir.y = -dir.y;
            return;
        }
        // Both single-axis probes are clear but the diagonal target is blocked, which is a corner
        // hit, so both components reverse.
        if (gDefine.mGame.CheckLivePos(pc, ref z, ref x) == false || gDefine.gBlock.IsBulletPointInBlock(pc))
        {
            dir.x = -dir.x;
            dir.y = -dir.y;
            return;
        }
        if (gDefine.mGame.mSprite.mIsOnEage == false)
        {
            Vector3 d0 = gDefine.mGame.mDingZi0Obj.transform.position;
            // Zeroing z on both points makes the 30-unit hit test planar. pc.z is reset to the
            // bullet layer before it is used again.
            d0.z = pc.z = 0;
            if (Vector3.Distance(d0, pc) < 30f)
            {
                float addv = gDefine.GetSpeedADDFromSkill(this.skillid, 1);
                float time = gDefine.GetSkillLastTime(this.skillid, 1);
                gDefine.mGame.mSprite.mSpeed.AddSpeed(this.skillid, time, addv, false);
                obj.renderer.enabled = false;
                return;
            }
        }
        // The bullet is always drawn at the fixed bullet z layer, whatever z it had before.
        pc.z = gDefine.mBulletZLvL;
        obj.transform.position = pc;
    }
};

/*
 * Spawns and animates short-lived sprite effects: CBombSE.Begin launches a bomb particle near a
 * position and CreateSnow scatters 80 snow particles over the play area. Each particle object
 * holds a pooled GameObject plus its velocity, decaying gravity, lifetime and rotation, and its
 * own Update moves, fades and turns the sprite. CBombSE.Update steps every particle with
 * gGameDeltTime. When a particle has hidden its renderer at the end of its life, CBombSE.Update
 * returns the object to gDefine.mObjManager and drops the entry. ReInit sets the bomb texture id
 * and must come before Begin.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using UnityEngine;

/// <summary>
/// One bomb particle: dir is its velocity, g the current downward pull, livet and curt its lifetime
/// and age in the units of t, and rot and rotv its angle in degrees and the angle's rate of change.
/// </summary>
public class CBombSEData
{
    public GameObject obj;
    public int state;
    public float livet;
    public float curt;
    public Vector3 dir;//速度
    public float g;
    public float rot;
    public float rotv;
    public bool flip;

    /// <summary>
    /// Advances by t; on reaching livet it only hides the renderer and leaves CBombSE.Update to
    /// return the object to the pool.
    /// </summary>
    public void Update(float t)
    {
        curt += t;
        if (curt >= livet)
        {
            obj.renderer.enabled = false;
            return;
        }
        float v = dir.y;
        // Gravity lowers the vertical speed, while g itself shrinks by 20 per unit of t down to 0,
        // so the pull fades out.
        dir.y = dir.y - g * t;
        g -= 20 * t;
        if (g < 0)
        {
            g = 0;
        }

        float dirx = dir.x;
        // Horizontal speed is damped toward zero by 0.2 * g * t and clamped so it never changes
        // sign.
        if (dir.x > 0)
        {
            dir.x = dir.x - 0.2f * g * t;
            if (dir.x < 0)
            {
                dir.x = 0;
            }
        }
        else if(dir.x< 0)
        {
            dir.x = dir.x + 0.2f * g * t;
            if (dir.x > 0 )
            {
                dir.x = 0;
            }
        }

        Vector3 pos = obj.transform.position;
        // Moves by (old + new velocity) * t on each axis.
        pos.x = pos.x + (dirx + dir.x) * t;
        pos.y = pos.y + (v + dir.y) * t;

        obj.transform.position = pos;

        //changecolors
        float rr = 1.0f-curt / livet;
        MeshFilter objf = obj.GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this object its own mesh instance, so changing its colours does
        // not affect other sprites; the four colours must match a four-vertex quad.
        Mesh mesh = objf.mesh;
        mesh.colors = new Color[4] { 
            new Color(1, 1, 1, rr),
            new Color(1, 1, 1, rr),
            new Color(1, 1, 1, rr),
            new Color(1, 1, 1, rr)};


        rot += rotv * t;
        // Swing limits in degrees: -60 to 10 normally, mirrored to -10 to 60 for a flipped sprite.
        float rmin = 10 ;
        float rmax = -60;
        if (flip)
        {
            rmin = 60;
            rmax = -10;
        }

        // rotv decays toward zero by 30 per unit of t without changing sign.
        if (rotv > 0)
        {
            rotv -= 30 * t;
            if (rotv < 0)
            {
                rotv = 0;
            }
        }
        else if (rotv < 0)
        {
            rotv +=  30 * t;
            if (rotv > 0)
            {
                rotv = 0;
            }
        }

        // Passing a limit reverses the turn, so the sprite rocks between the limits while the
        // swing dies down.
        if (rotv > 0 && rot > rmin)
        {
            rotv = -rotv;
        }
        else if(rotv < 0 && rot < rmax)
        {
            rotv = -rotv;
        }

        // The rotation is rebuilt from identity each time, so rot is an absolute angle rather than
        // an added one.
        obj.transform.rotation = new Quaternion();
        obj.transform.Rotate(Vector3.back, rot, Space.Self);
    }

}


/// <summary>
/// Snow particle with the same fields, motion and fade as CBombSEData, except that its spin is
/// never reversed or slowed, so it keeps turning at rotv.
/// </summary>
public class CSnowWind
{
    public GameObject obj;
    public int state;
    public float livet;
    public float curt;
    public Vector3 dir;//速度
    public float g;
    public float rot;
    public float rotv;
    public bool flip;

    public void Update(float t)
    {
        curt += t;
        if (curt >= livet)
        {
            obj.renderer.enabled = false;
            return;
        }
        float v = dir.y;
        dir.y = dir.y - g*  t;
        g -= 20 * t;
        if (g < 0)
        {
            g = 0;
        }

        float dirx = dir.x;
        if (dir.x > 0)
        {
            dir.x = dir.x - 0.2f * g * t;
            if (dir.x < 0)
            {
                dir.x = 0;
            }
        }
        else if (dir.x < 0)
        {
            dir.x = dir.x + 0.2f * g * t;
            if (dir.x > 0)
            {
                dir.x = 0;
            }
        }

        Vector3 pos = obj.transform.position;
        pos.x = pos.x + (dirx + dir.x) * t;
        pos.y = pos.y + (v + dir.y) * t;

        obj.transform.position = pos;

        //changecolors
        float rr = 1.0f - curt / livet;
        MeshFilter objf = obj.GetComponent<MeshFilter>();
        Mesh mesh = objf.mesh;
        mesh.colors = new Color[4] { 
            new Color(1, 1, 1, rr), 
            new Color(1, 1, 1, rr),
            new Color(1, 1, 1, rr), 
            new Color(1, 1, 1, rr)};


        rot += rotv * t;
        float rmin = 10;
        float rmax = -60;
        if (flip)
        {
            rmin = 60;
            rmax = -10;
        }


        obj.transform.rotation = new Quaternion();
        obj.transform.Rotate(Vector3.back, rot, Space.Self);
 

    }

}

/// <summary>
/// Owns the live bomb and snow particles; mBombCount counts the bombs Begin accepted since the last
/// Update.
/// </summary>
public class CBombSE
{
    int bombTexId;
    int mBombCount;

    List<CBombSEData> mBomb = new List<CBombSEData>();
    List<CSnowWind> mSnow = new List<CSnowWind>();
    public void ReInit(int texId)
    {
        bombTexId = texId;
    }

    /// <summary>
    /// Throttles by how many bombs were already started since the last Update: the first three
    /// always go, then 20% of calls are dropped while the count is 3 to 7, 50% at 8 to 11 and 80%
    /// from 12 on. Integer Range(0, 100) yields 0 to 99, so rr &lt; 20 is a 20% chance.
    /// </summary>
    public void Begin(Vector3 pos)
    {
        if (mBombCount > 2 && mBombCount < 8)
        {
            int rr = UnityEngine.Random.Range(0, 100);
            if (rr < 20)
            {
                return;
            }
        }
        else if (mBombCount >= 8 && mBombCount < 12)
        {
            int rr = UnityEngine.Random.Range(0, 100);
            if (rr < 50)
            {
                return;
            }
        }
        else if (mBombCount >= 12)
        {
            int rr = UnityEngine.Random.Range(0, 100);
            if (rr < 80)
            {
                return;
            }
        }
        mBombCount++;
        Rect rectingame;
        rectingame = new Rect();
        Texture textextureingame = gDefine.gCImage.GetTex(bombTexId, ref rectingame);
        int bombcount = UnityEngine.Random.Range(1, 3);
        // The random count is overwritten, so each accepted call makes exactly one particle.
        bombcount = 1;
        for (int i = 0; i < bombcount; i ++)
        {
            CBombSEData pBomb = new CBombSEData();
            pBomb.obj = gDefine.mObjManager.GetObj(textextureingame, textextureingame.GetHashCode(), 0.5f, 0.5f);
            MeshFilter pMesh = pBomb.obj.GetComponent<MeshFilter>();
            Mesh mesh = pMesh.mesh;
            pBomb.flip = false;
            // Range(0, 100) > 50 holds for 51 to 99, a 49% chance of a flipped sprite.
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                pBomb.flip = true;
            }
            // Width 64 with the height keeping the image rectangle's aspect; e.g. a 32x48
            // rectangle gives 64x96.
            gDefine.SetObjTexUV(pBomb.obj, new Vector2(64, 64 * rectingame.height / rectingame.width), rectingame, -20, pBomb.flip);
            pBomb.obj.renderer.sharedMaterial.mainTexture = textextureingame;
            // Integer Range(0, 16) gives 0 to 15, so the jitter is -8 to 7 on each axis, with the
            // sprite raised 20 above pos.
            pBomb.obj.transform.position = new Vector3(pos.x + UnityEngine.Random.Range(0, 16) - 8, pos.y + UnityEngine.Random.Range(0, 16) - 8 + 20, gDefine.mBombZLvL);
            float rsc = UnityEngine.Random.Range(0.8f, 1.2f);
            pBomb.obj.transform.localScale = new Vector3(rsc, rsc, rsc);
            pBomb.obj.renderer.enabled = true;
            pBomb.livet = UnityEngine.Random.Range(1.6f, 2.0f);
            pBomb.curt = 0;
            // Integer ranges give a start angle of -240 to 239 degrees and a spin of 100 to 149; a
            // positive angle gets a negative spin, so it turns back toward zero.
            pBomb.rot = UnityEngine.Random.Range(-240, 240);
            pBomb.rotv = UnityEngine.Random.Range(100, 150);
            if (pBomb.rot > 0)
            {
                pBomb.rotv = -pBomb.rotv;
            }
            pBomb.obj.transform.Rotate(Vector3.back, pBomb.rot, Space.Self);

            // y of 0.5 to 2 keeps the direction pointing toward +y with a random sideways lean; it
            // is normalised, then scaled to a speed of 32 to 64.
            pBomb.dir.x = UnityEngine.Random.Range(-1f, 1f);
            pBomb.dir.y = UnityEngine.Random.Range(0.5f, 2);
            pBomb.dir.z = 0;
            pBomb.dir.Normalize();

            pBomb.g = gDefine.mG;
            float spd = UnityEngine.Random.Range(16f, 32f);
            pBomb.dir = pBomb.dir * spd*2;
            mBomb.Add(pBomb);
        }

    }

    /// <summary>
    /// Scatters 80 snowflakes, each using one of three icons chosen at random, over mArea extended
    /// by 60 in x and 100 in y.
    /// </summary>
    public void CreateSnow()
    {
        Rect rectingame;
        rectingame = new Rect();
        int[] iy = new int[] { gDefine.gSnowIcon0, gDefine.gSnowIcon1, gDefine.gSnowIcon2 };
        for (int i = 0; i < 80; i++)
        {
            int ii = UnityEngine.Random.Range(0, iy.Length);
            Texture textextureingame = gDefine.gCImage.GetTex(iy[ii], ref rectingame);
            CSnowWind pBomb = new CSnowWind();
            pBomb.obj = gDefine.mObjManager.GetObj(textextureingame, textextureingame.GetHashCode(), 0.5f, 0.5f);
            MeshFilter pMesh = pBomb.obj.GetComponent<MeshFilter>();
            Mesh mesh = pMesh.mesh;
            pBomb.flip = false;
            if (UnityEngine.Random.Range(0, 100) > 50)
            {
                pBomb.flip = true;
            }
            // Both bounds are ints, so the size is a whole number from 24 to 41.
            float sss = UnityEngine.Random.Range(24, 42);
            gDefine.SetObjTexUV(pBomb.obj, new Vector2(sss, sss * rectingame.height / rectingame.width), rectingame, 0, pBomb.flip);
            pBomb.obj.renderer.sharedMaterial.mainTexture = textextureingame;
            float rx = UnityEngine.Random.Range(0, gDefine.mArea.width+60);
            float ry = UnityEngine.Random.Range(0, gDefine.mArea.height+100);
            pBomb.obj.transform.position = new Vector3(rx, ry, -1);
            float rsc = UnityEngine.Random.Range(0.4f, 1.4f);
            pBomb.obj.transform.localScale = new Vector3(rsc, rsc, rsc);
            pBomb.obj.renderer.enabled = true;
            pBomb.livet = UnityEngine.Random.Range(1.6f, 4.0f);
            pBomb.curt = 0;
            pBomb.rot = UnityEngine.Random.Range(-240, 240);
            pBomb.rotv = UnityEngine.Random.Range(100, 150);
            if (pBomb.rot > 0)
            {
                pBomb.rotv = -pBomb.rotv;
            }
            pBomb.obj.transform.Rotate(Vector3.back, pBomb.rot, Space.Self);

            // Direction has negative x and y (x -3 to 0, y -4.5 to -1) and is normalised, then
            // scaled to a speed of 64 to 128.
            pBomb.dir.x = UnityEngine.Random.Range(-3f, 0f);
            pBomb.dir.y = UnityEngine.Random.Range(-4.5f, -1);
            pBomb.dir.z = 0;
            pBomb.dir.Normalize();

            // A tenth of the bomb gravity; subtracting it from a negative dir.y makes flakes speed
            // up along -y until g decays to 0.
            pBomb.g = gDefine.mG * 0.1f;
            float spd = UnityEngine.Random.Range(32f, 64f);
            pBomb.dir = pBomb.dir * spd * 2;
            mSnow.Add(pBomb);
        }
    }


    public void Update()
    {
        // Resetting here makes the Begin throttle count only the bombs started since this call.
        mBombCount = 0;
        for(int i = 0; i < mBomb.Count; i ++)
        {
            CBombSEData pbomb = mBomb[i];
            // Entries whose object is gone are dropped; i-- stops the loop from skipping the
            // element shifted into this index.
            if (pbomb.obj == null)
            {
                mBomb.RemoveAt(i);
                i--;
                continue;
            }

            if (pbomb.obj != null && pbomb.obj.renderer.enabled == false)
            {
                // Returned under the texture's hash code, the same key passed to GetObj when the
                // object was taken.
                gDefine.mObjManager.RebackObj(pbomb.obj.renderer.sharedMaterial.mainTexture.GetHashCode(), pbomb.obj);
                pbomb.obj = null;
                mBomb.RemoveAt(i);
                i--;
                continue;
            }
            pbomb.Update(gDefine.gGameDeltTime);
        }
        for (int i = 0; i < mSnow.Count; i++)
        {
            CSnowWind pbomb = mSnow[i];
            // Snow entries get no null check, so each must still hold its object here.
            if (pbomb.obj.renderer.enabled == false)
            {
                gDefine.mObjManager.RebackObj(pbomb.obj.renderer.sharedMaterial.mainTexture.GetHashCode(), pbomb.obj);
                pbomb.obj = null;
                mSnow.RemoveAt(i);
                i--;
                continue;
            }
            pbomb.Update(gDefine.gGameDeltTime);
        }
    }
}

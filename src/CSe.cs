/*
 * Creates textured sprite effects and keeps them in mSeDict until they finish. Load writes two
 * effect presets into the shared CResSE table. CreateSe looks a preset up by id and takes its
 * image and scale, while CreateImageSe takes an image id and scale directly. Both fetch the
 * texture and UV rect from gDefine.gCImage, get an object from gDefine.mObjManager, optionally
 * start an animation and register the effect. Update, run each frame, ticks every effect and
 * releases those flagged for destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSe
{
    /// <summary>
    /// Preset table; Load writes its slots directly, so preset ids must stay below 1000.
    /// </summary>
    public CResSE mResData = new CResSE();
    public List<CSeData> mSeDict = new List<CSeData>();

    public void Load()
    {
        // 银色
        CResSEData data = new CResSEData();
        data.id = 1;
        data.imageId = 97;
        data.scale = 3.0f;
        mResData.mResData[data.id] = data;

        // 红
        data = new CResSEData();
        data.id = 2;
        data.imageId = 96;
        data.scale = 3.0f;
        mResData.mResData[data.id] = data;
    }
    

    /// <summary>
    /// lastt becomes the lifetime, which only counts down for looping effects in CSeData.Update.
    /// </summary>
    public CSeData CreateImageSe(GameObject father, Vector3 pos, int imageId, bool anim = false, bool loop = false, float lastt = 1, float scale = 1.0f)
    {
        CSeData seDta = new CSeData();
        Rect uvrect;
        uvrect = new Rect();
        Texture tex = gDefine.gCImage.GetTex(imageId, ref uvrect);
        CImageData imageData = gDefine.gCImage.GetImageData(imageId);
        seDta.obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), imageData.cx, imageData.cy);
        seDta.obj.renderer.sharedMaterial.mainTexture = tex;
        seDta.obj.transform.localScale = new Vector3(scale, scale, scale);
        seDta.obj.renderer.enabled = true;
        seDta.obj.transform.rotation = new Quaternion();
        seDta.lifetime = lastt;
        seDta.loop = loop;

        if (anim)
        {
            seDta.anim = gDefine.gAnim.CreateAnim(imageId, loop);
            seDta.anim.Begin(loop);
        }
        // The Vector2 keeps the UV rect's aspect with x fixed at 48: a UV rect 0.25 wide and 0.5
        // high gives (48, 96).
        gDefine.SetObjTexUV(seDta.obj, new Vector2(48, 48 * uvrect.height / uvrect.width), uvrect, 0, false, imageData.cx, imageData.cy);
        if (father != null)
        {
            seDta.obj.transform.parent = father.transform;
            // Local x and y are pos minus the father's world position, so pos is in world space; z
            // is -1 in the father's local space.
            seDta.obj.transform.localPosition = new Vector3(pos.x - father.transform.position.x, pos.y - father.transform.position.y, -1);
        }
        else
        {
            // Without a father, z is forced to the shared effect depth gDefine.mSEZLevel whatever
            // pos.z held.
            pos.z = gDefine.mSEZLevel;
            seDta.obj.transform.position = pos;
        }
        mSeDict.Add(seDta);
        return seDta;
    }

    //bool anim - 是否需要播放
    //bool loop - 是否循环
    public CSeData CreateSe(GameObject father, Vector3 pos, int seId, bool anim = false, bool loop = false, float lastt = 1)
    {
        // An unknown seId creates nothing and returns null.
        CResSEData seData = mResData.Get(seId);
        if (seData != null)
        {
            
            CSeData seDta = new CSeData();

            Rect uvrect;
            uvrect = new Rect();
            Texture tex = gDefine.gCImage.GetTex(seData.imageId, ref uvrect);
            CImageData imageData = gDefine.gCImage.GetImageData(seData.imageId);
            seDta.obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), imageData.cx, imageData.cy);
            seDta.obj.renderer.sharedMaterial.mainTexture = tex;
            seDta.obj.transform.localScale = new Vector3(seData.scale, seData.scale, seData.scale);
            seDta.obj.renderer.enabled = true;
            seDta.lifetime = lastt;
            seDta.loop = loop;

            if (anim)
            {
                seDta.anim = gDefine.gAnim.CreateAnim(seData.imageId, loop);
                seDta.anim.Begin(loop);
            }
            // Same sizing rule as CreateImageSe, but with x fixed at 32 instead of 48.
            gDefine.SetObjTexUV(seDta.obj, new Vector2(32, 32 * uvrect.height / uvrect.width), uvrect, 0, false, imageData.cx, imageData.cy);
            if (father != null)
            {
                seDta.obj.transform.parent = father.transform;
                seDta.obj.transform.localPosition = new Vector3(pos.x - father.transform.position.x, pos.y - father.transform.position.y, -1);
            }
            else
            {
                pos.z = gDefine.mSEZLevel;
                seDta.obj.transform.position = pos;
            }
            mSeDict.Add(seDta);
            return seDta;
        }
        return null;
    }

    public void Update()
    {
        // Removing at i and then decrementing i keeps the loop from skipping the entry that slides
        // into slot i.
        for (int i = 0; i < mSeDict.Count; i++)
        {
            CSeData seData = mSeDict[i];
            seData.Update();
            if (seData.canDestory)
            {
                if (seData.anim != null)
                {
                    // The animation goes back to gDefine.gAnim before the reference is dropped.
                    gDefine.gAnim.Reback(seData.anim);
                    seData.anim = null;
                }
                if (seData.obj != null)
                {
                    seData.obj.transform.parent = null;
                    // GameObject.Destroy only takes effect after the current update, so the
                    // renderer is switched off to hide the effect at once.
                    seData.obj.renderer.enabled = false;
                    GameObject.Destroy(seData.obj);
                }
                seData.obj = null;
                mSeDict.RemoveAt(i);
                i--;
            }
        }
    }
}

/*
 * Spawns bullet sprites from atlas images, keeps them in a list and steps each one with the game
 * delta time on every Update. Objects come from gDefine.mObjManager keyed by the texture's hash
 * code, the same key Clear uses to hand them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBulletManager
{
	private List<CBullet> mBullet = new List<CBullet>();

	public CBulletManager()
	{
	}

	public void CreateBullet(int imageid, Vector3 pos, Vector3 dir, float v, int skillid)
	{
		CBullet bul = new CBullet();
		
		// Dropping z before normalizing keeps the motion in the screen plane at unit length, so v
		// alone sets the speed.
		dir.z = 0.0f;
		dir.Normalize();

		bul.dir = dir;
		bul.v = v;

		Rect recImg = new Rect();
		Texture tex = gDefine.gCImage.GetTex(imageid, ref recImg);

		bul.obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
		bul.obj.renderer.sharedMaterial.mainTexture = tex;
		gDefine.SetObjTexUV(bul.obj, new Vector2(32, 32), recImg, 0, false, 0.5f, 0.5f);
		bul.obj.renderer.enabled = true;
		pos.z = gDefine.mBulletZLvL;
		bul.obj.transform.position = pos;
		bul.obj.transform.localScale = new Vector3(Random.Range(0.95f, 1.05f), Random.Range(0.95f, 1.05f), 1);
		bul.skillid = skillid;
		mBullet.Add(bul);
	}

	public void Clear()
	{
		foreach (CBullet bul in mBullet)
		{
			gDefine.mObjManager.RebackObj(bul.obj.renderer.sharedMaterial.mainTexture.GetHashCode(), bul.obj);
		}

		mBullet.Clear();
	}

	public void Update()
	{
		for (int i = 0; i < mBullet.Count; i++)
		{
			if (mBullet[i].obj.renderer.enabled == false)
			{
				Object.Destroy(mBullet[i].obj);
				mBullet.RemoveAt(i);
				// Stepping back keeps the element that shifted into slot i from being skipped.
				i--;
				continue;
			}
			mBullet[i].Update(gDefine.gGameDeltTime);
		}
	}
}

/*
 * Hands out pooled CAnim instances bound to image data from the shared CImage, and takes them back
 * through Reback. UpdateAnim advances an animation and, when its frame index changes, writes that
 * frame's UV rectangle onto the four vertices of a GameObject's mesh.
 */
using UnityEngine;
using System.Collections;

public class CAnimManager
{
	public CImage mImage;
	ArrayList mAnimDict = new ArrayList ();
	public CAnimManager ()
	{
		
	}

	public CAnim CreateAnim (int imageId, bool loop = true)
	{
		if (mImage == null) {
			mImage = gDefine.gCImage;
		}
		CImageData img = mImage.GetImageData (imageId);
		if (img != null) {
			CAnim anim = GetAnim ();
			anim.refImageData = img;
			anim.Begin (loop);
			Rect uv = new Rect ();
			// The result is discarded; the call makes GetTex load the texture and convert the
			// stored pixel rectangles to normalized UVs before UpdateAnim copies them to a mesh.
			mImage.GetTex (imageId, ref uv); 
			return anim;
		}
		return null;
	}

	/// <summary>
	/// Reuses the most recently returned instance when the pool is non-empty, otherwise allocates
	/// one.
	/// </summary>
	CAnim GetAnim ()
	{
		if (mAnimDict.Count == 0) {
			return new CAnim ();
		}
		CAnim ret = (CAnim)mAnimDict [mAnimDict.Count - 1];
		mAnimDict.RemoveAt (mAnimDict.Count - 1);
		return ret;
	}

	public void Reback (CAnim a)
	{
		mAnimDict.Add (a);
	}

	public void UpdateAnim (CAnim a)
	{
		a.Update (Time.deltaTime);
	}

	public void UpdateAnim (CAnim a, GameObject obj, float t = -1)
	{
		if (t > 0) {
			a.Update (t);
		} else {
			a.Update (Time.deltaTime);
		}
			
		// Begin sets userFrame to -1, so the first update after CreateAnim always writes UVs.
		// After that the mesh is touched only when the frame index changes.
		if (a.curFrame != a.userFrame) {
			a.userFrame = a.curFrame;
			Rect uv = a.refImageData.uv;
			if (a.refImageData.frame != null)
				uv = a.refImageData.frame [a.curFrame].uv;
			MeshFilter filter = obj.GetComponent <MeshFilter> ();
			Mesh mesh = filter.mesh;
			// Corner order is bottom-left, bottom-right, top-left, top-right of the rectangle.
			mesh.uv = new Vector2[]{
				new Vector2 (uv.x, uv.y),
				new Vector2 (uv.x + uv.width, uv.y),
				new Vector2 (uv.x, uv.y + uv.height),
				new Vector2 (uv.x + uv.width, uv.y + uv.height)
			};
		}
	}
}

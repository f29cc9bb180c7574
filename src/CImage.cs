/*
 * Loads sprite descriptions from the "ImageData" XML resource into an array indexed by id. Each
 * entry holds a name, optional sheet size, pivot, pixel region and per-frame regions. LoadData
 * parses once. GetTex lazily loads the named texture and, on its first successful load, rescales
 * the pivot and converts the pixel rectangles to normalized, bottom-up UVs. GetImageData and
 * GetTexFrameUV return whatever the entry currently holds, so their rectangles are in pixels until
 * GetTex has run for that id.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class CImage
{
	CImageData[] mData;
	bool init = false;
	public CImage ()
	{
	}

	public void LoadData ()
	{
		// Parsing runs once; later calls return immediately even if the first call failed partway.
		if (init)
			return;
		init = true;

		XmlDocument xmlDoc = new XmlDocument ();
		TextAsset bytes = (TextAsset)Resources.Load ("ImageData");
		xmlDoc.LoadXml (bytes.text);
		
		XmlNodeList obs = xmlDoc.SelectSingleNode ("Root").ChildNodes;

		// The array length comes from the id of the last child, and every node's id is used
		// directly as an index into it.
		XmlElement last = (XmlElement)xmlDoc.FirstChild.LastChild;
		int sz = XmlConvert.ToInt32 (last.GetAttribute ("id"));
		mData = new CImageData[sz + 1];
		foreach (XmlElement node in obs) {
			int id = XmlConvert.ToInt32 (node.GetAttribute ("id"));
			if (mData [id] == null) {
				mData [id] = new CImageData ();
			}
			mData [id].id = id;
			mData [id].name = node.GetAttribute ("name");
			// A uv.x of -1 marks "no region given"; GetTex later treats this as the whole texture.
			mData [id].uv.x = mData [id].uv.y = -1;
			mData [id].uv.width = mData [id].uv.height = 1;
			mData [id].isLoad = false;
			if (node.HasAttribute ("width"))
				mData [id].width = int.Parse (node.GetAttribute ("width"));
			else
				mData [id].width = -1;
			if (node.HasAttribute ("height"))
				mData [id].height = int.Parse (node.GetAttribute ("height"));
			else
				mData [id].height = -1;
			if (node.HasAttribute ("cx"))
				mData [id].cx = float.Parse (node.GetAttribute ("cx"), CultureInfo.InvariantCulture);
			else
				mData [id].cx = 0;
			if (node.HasAttribute ("cy"))
				mData [id].cy = float.Parse (node.GetAttribute ("cy"), CultureInfo.InvariantCulture);
			else
				mData [id].cy = 0;

			if (node.HasAttribute ("uvx")) {
				mData [id].uv.x = XmlConvert.ToInt32 (node.GetAttribute ("uvx"));
				mData [id].uv.width = XmlConvert.ToInt32 (node.GetAttribute ("uvw"));
				mData [id].uv.height = XmlConvert.ToInt32 (node.GetAttribute ("uvh"));
				mData [id].uv.y = XmlConvert.ToInt32 (node.GetAttribute ("uvy"));
			}
			if (node.HasAttribute ("frameT")) {
				mData [id].frameT = float.Parse (node.GetAttribute ("frameT"), CultureInfo.InvariantCulture);
			}

			XmlNodeList list = node.ChildNodes;
			// Child elements are animation frames, and the first frame's rectangle also becomes
			// the entry's own rectangle.
			if (list != null && list.Count > 0) {
				mData [id].frame = new CFrame[list.Count];
				int index = 0;
				foreach (XmlElement child in list) {
					CFrame frame = new CFrame ();
					frame.uv.x = float.Parse (child.GetAttribute ("uvx"), CultureInfo.InvariantCulture);
					frame.uv.width = float.Parse (child.GetAttribute ("uvw"), CultureInfo.InvariantCulture);
					frame.uv.height = float.Parse (child.GetAttribute ("uvh"), CultureInfo.InvariantCulture);
					frame.uv.y = float.Parse (child.GetAttribute ("uvy"), CultureInfo.InvariantCulture);
					if (index == 0) {
						mData [id].uv = frame.uv;
					}
					mData [id].frame [index++] = frame;
				}
			} else {
				list = null;
			}
		}
		Resources.UnloadAsset (bytes);
	}

	void LoadTex (int id)
	{
		mData [id].tex = (Texture)Resources.Load (mData [id].name, typeof(Texture));
	}

	public CImageData GetImageData (int id)
	{
		// Ids 54 and 52 are always reported as absent by this method and the two below.
		if (id == 54 || id == 52)
			return null;
		if (mData != null && id >= 0 && id < mData.Length && mData [id] != null) {
			return mData [id];
		}
		return null;
	}

	public Rect GetTexFrameUV (int id, int frameIndex)
	{
		if (id == 54 || id == 52)
			return new Rect ();
		if (mData != null && id >= 0 && id < mData.Length && mData [id] != null) {
			if (mData [id].frame == null)
				return mData [id].uv;
			return mData [id].frame [frameIndex].uv;
		}
		return new Rect ();
	}

	public Texture GetTex (int id, ref Rect uv)
	{
		if (id == 54 || id == 52)
			return null;
		// Makes the getter usable before any explicit LoadData call.
		LoadData ();
		if (mData != null && id >= 0 && id < mData.Length && mData [id] != null) {
			if (mData [id].tex) {
				uv = mData [id].uv;
				return mData [id].tex;
			} else {
				LoadTex (id);
				if (mData [id].tex) {
					// isLoad guards the one-time conversion, so rectangles and pivot are not
					// divided twice.
					if (!mData [id].isLoad) {
						if (mData [id].frame != null)
							mData [id].uv = mData [id].frame [0].uv;
						
						// With a declared sheet size the pivot is divided by the region size;
						// without one by the pixel region, or by the loaded texture's own size
						// when no region is given.
						if (mData [id].width > 0 && mData [id].height > 0) {
							mData [id].cx = mData [id].cx / mData [id].uv.width;
							mData [id].cy = mData [id].cy / mData [id].uv.height;
						} else {
							mData [id].cx = mData [id].cx / (mData [id].uv.x < 0 ? mData [id].tex.width : mData [id].uv.width);
							mData [id].cy = mData [id].cy / (mData [id].uv.x < 0 ? mData [id].tex.height : mData [id].uv.height);
						}
						
						// With no region, the UV becomes the full texture 0..1.
						if (mData [id].uv.x < 0) {
							mData [id].uv.x = 0;
							mData [id].uv.width = 1;
							mData [id].uv.height = 1;
							mData [id].uv.y = 0;
						} else if (mData [id].width > 0 && mData [id].height > 0) {
							// Example with a 512 by 256 sheet and region x 128, w 64, y 32, h 64:
							// x becomes 0.25, w 0.125, h 0.25, and y becomes 1 - (0.125 + 0.25) =
							// 0.625. This flips the top-down pixel origin into Unity's bottom-up
							// UV space.
							mData [id].uv.x /= (mData [id].width);
							mData [id].uv.width /= (mData [id].width);
							
							mData [id].uv.height /= (mData [id].height);
							mData [id].uv.y = 1 - (mData [id].uv.y / (mData [id].height) + mData [id].uv.height);
						} else {
							mData [id].uv.x /= (mData [id].tex.width);
							mData [id].uv.width /= (mData [id].tex.width);
							
							mData [id].uv.height /= (float)(mData [id].tex.height);
							mData [id].uv.y = 1 - (mData [id].uv.y / (float)(mData [id].tex.height) + mData [id].uv.height);
						}
						
						// Frame rectangles get the same conversion, using the sheet size when
						// given and the texture size otherwise.
						if (mData [id].frame != null) {
							foreach (CFrame frame in mData[id].frame) {
								if (mData [id].width > 0 && mData [id].height > 0) {
									frame.uv.x /= (mData [id].width);
									frame.uv.width /= (mData [id].width);
									
									frame.uv.height /= (mData [id].height);
									frame.uv.y = 1 - (frame.uv.y / (mData [id].height) + frame.uv.height);
								} else {
									frame.uv.x /= (mData [id].tex.width);
									frame.uv.width /= (mData [id].tex.width);
									
									frame.uv.height /= (float)(mData [id].tex.height);
									frame.uv.y = 1 - (frame.uv.y / (float)(mData [id].tex.height) + frame.uv.height);
								}
							}
						}
					}
					mData [id].isLoad = true;
					uv = mData [id].uv;
					return mData [id].tex;
				}
			}
		}
		return null;
	}
}

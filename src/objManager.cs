/*
 * Pools textured quad GameObjects keyed by a hash code the caller supplies, with one dictionary
 * per shader. The first request for a code builds a template object with a new material, plus an
 * ObjArr pool. Later requests for that code reuse the pool and ignore the texture and pivot passed
 * in. Objects handed back through the Reback methods are reused before new copies are made.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjArr
{
	public GameObject selfObj;
	public float keyx = 0;
	public float keyy = 0;
	public ArrayList mDict = new ArrayList(); 
	public ObjArr()
	{
	}
	
	/// <summary>
	/// Pops the most recently returned object, or copies the template when the pool is empty. It
	/// then rebuilds a 128 by 128 quad whose origin sits at fractions keyx and keyy of its size.
	/// Example: keyx and keyy of 0.5 give x and y from -64 to 64, so the quad is centred; both at 0
	/// put the origin at the top-left corner.
	/// </summary>
	public GameObject GetObj()
	{
		GameObject retObj = null;
		if(mDict.Count > 0)
		{
			retObj = (GameObject)mDict[mDict.Count - 1];
			mDict.RemoveAt(mDict.Count - 1);
		}
		else
		{
			retObj = Camera.main.GetComponent<main>().CreateObjByObj(selfObj);	
		}
		MeshFilter mf = retObj.GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		mesh.Clear();
		float x = 128 * keyx;
		float y = 128 * keyy;
		mesh.vertices = new Vector3[]{
			new Vector3(-x, y - 128, 0), 
			new Vector3(128 - x, y - 128, 0), 
			new Vector3(-x, y, 0), 
			new Vector3(128 - x, y, 0)
		};
		mesh.triangles = new int[]{0,2,1,1,2,3};
		return retObj;
	}
	
	public void ReBack(GameObject obj)
	{
		mDict.Add(obj);
	}
}

public class ObjManager
{
	public Shader shader;
	public Shader shaderSE;
	public Dictionary<int, ObjArr> objDict = new Dictionary<int, ObjArr>();
	public Dictionary<int, ObjArr> objSEDict = new Dictionary<int, ObjArr>();
	public ObjManager()
	{
	}
	
	/// <summary>
	/// Same as GetObj, but uses shaderSE and the objSEDict pools.
	/// </summary>
	public GameObject GetSEObj(Texture tex , int hashcode, float keyx, float keyy)
	{
		ObjArr objarr = null;
		if(objSEDict.TryGetValue(hashcode, out objarr))
		{
			GameObject retObj = objarr.GetObj();
			return retObj;
		}
		GameObject selfobj = new GameObject();
		selfobj.AddComponent<MeshFilter>();
		selfobj.AddComponent<MeshRenderer>();
		Material uiMat = new Material(shaderSE);
		uiMat.mainTexture = tex;
		uiMat.color = new Color(1 , 1 , 1);
		selfobj.GetComponent<Renderer>().sharedMaterial = uiMat;
		
		objarr = new ObjArr();
		objarr.selfObj = selfobj;
		objarr.keyx = keyx;
		objarr.keyy = keyy;
		
		objSEDict.Add(hashcode, objarr);
		selfobj = objarr.GetObj();
		return selfobj;
	}
	
	/// <summary>
	/// The hash code must already have a pool created by GetSEObj.
	/// </summary>
	public void RebackObjSE(int hashcode, GameObject obj)
	{
		ObjArr objarr = null;
		objSEDict.TryGetValue(hashcode, out objarr);
		objarr.mDict.Add(obj);
	}
	
	/// <summary>
	/// The first call for a hash code needs shader to be set, since the new material is built from
	/// it.
	/// </summary>
	public GameObject GetObj(Texture tex , int hashcode, float keyx, float keyy)
	{
		ObjArr objarr = null;
		if(objDict.TryGetValue(hashcode, out objarr))
		{
			GameObject retObj = objarr.GetObj();
			return retObj;
		}
		GameObject selfobj = new GameObject();
		selfobj.AddComponent<MeshFilter>();
		selfobj.AddComponent<MeshRenderer>();
		Material uiMat = new Material(shader);
		uiMat.mainTexture = tex;
		uiMat.color = new Color(1 , 1 , 1);
		selfobj.GetComponent<Renderer>().sharedMaterial = uiMat;
		
		objarr = new ObjArr();
		objarr.selfObj = selfobj;
		objarr.keyx = keyx;
		objarr.keyy = keyy;
		
		objDict.Add(hashcode, objarr);
		selfobj = objarr.GetObj();
		return selfobj;
	}
	
	/// <summary>
	/// The hash code must already have a pool created by GetObj.
	/// </summary>
	public void RebackObj(int hashcode, GameObject obj)
	{
		ObjArr objarr = null;
		objDict.TryGetValue(hashcode, out objarr);
		objarr.mDict.Add(obj);
	}
}

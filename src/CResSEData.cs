/*
 * Effect preset: the image id and uniform scale that CSe.CreateSe applies.
 */
using UnityEngine;

public class CResSEData  {
	public int id;
    public int imageId;
    public float scale;
	public CResSEData()
	{
	}
}

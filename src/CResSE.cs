/*
 * Fixed table of 1000 effect presets indexed by id; Get gives null outside 0 to 999 or for an
 * empty slot.
 */
using UnityEngine;

public class CResSE {
    public CResSEData[] mResData = new CResSEData[1000];
	public CResSE() 	{        
	}
    public CResSEData  Get(int id)
    {
        if(id >= 0 && id < mResData.Length)
            return mResData[id];
        return null;
    }

	public void Load()
	{
    }


};

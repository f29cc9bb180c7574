/*
 * Keeps level records in a list and finds one by id with a linear scan.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLevelManager  {
    List<CLevelData>    mLvLDict = new List<CLevelData>();
    
    public CLevelData GetById(int lvlId)
    {
        for(int i=0;i<mLvLDict.Count;i++)
        {
            if(mLvLDict[i].id == lvlId)
                return mLvLDict[i];
        }
        // Null when no record matches; with repeated ids the first match wins.
        return null;
    }

    public void Init()  
    {        
    }
}

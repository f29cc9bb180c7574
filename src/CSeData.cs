/*
 * One live effect with its object, optional animation and lifetime; Update sets canDestory when
 * the animation ends or a looping effect's lifetime falls below zero, and CSe.Update then releases
 * it.
 */
using UnityEngine;

public class CSeData {
    public GameObject obj;
    public bool loop;
    public CAnim anim;
    public bool canDestory;
    public float lifetime;
    
    public void Update()
    {
		if(anim != null)
		{
			 gDefine.mAnim.UpdateAnim(anim,obj,-1);
			 // 播放结束
			 if(anim.actEnd)
			 {
			 	canDestory = true;
			 }
		}

       if(loop)
       {
           lifetime -= Time.deltaTime;
           if(lifetime < 0)
           {
               canDestory = true;
           }
       }
    }
}

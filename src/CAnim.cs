/*
 * Plays a frame list from a CImageData. Begin resets the clock, and each Update turns elapsed time
 * into a frame index. Looping animations wrap around; other animations hold the last frame and set
 * actEnd.
 */
using UnityEngine;


public class CAnim
{
	public int userFrame = -1;
	public CImageData refImageData;

	public int curFrame;
	public bool loop;
	public float curtime = 0;
	float sleepTime = 0;
	public bool actEnd = false;
	public float sleepLastTime = 0.2f;
	public CAnim ()
	{
		
	}
	public void Begin (bool loop = true)
	{
		actEnd = false;
		curtime = 0;
		curFrame = 0;
		userFrame = -1;
		sleepTime = 0;
		this.loop = loop;
	}


	public void Update (float t)
	{	
		if (refImageData != null && refImageData.frame != null) {
			curtime += t;
		sleepTime-=t;
		// Frame selection is throttled. Once every sleepLastTime seconds is the most often
		// curFrame is recomputed, but curtime keeps accumulating, so frames are never lagged
		// behind real time.
		if(sleepTime>0)
			return;
		sleepTime=sleepLastTime;

			if (refImageData.frameT <= 0)
				refImageData.frameT = 0.2f;
			// Example: with frameT 0.2 and curtime 0.5, curFrame = 2.
			curFrame = (int)(curtime / refImageData.frameT);
			
			if (loop) {
					curFrame %= (refImageData.frame.Length);
			} else if (curFrame >= refImageData.frame.Length) {
				curFrame = refImageData.frame.Length - 1;
				actEnd = true;
			}
		}
	}
}

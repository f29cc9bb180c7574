/*
 * Computes a ball speed as gDefine.mBallV, plus passive-card bonuses from slots 1 to 3, plus timed
 * additive entries in two lists, one for skills and one for cards. AddSpeed and expiry in Update
 * change the lists and call RecalcSpeed, which caches the sum; GetCurSpeed reads that cache unless
 * mForce0 forces zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSpeedNode
{
	public int id;
	public float t;
	public float addv;
}

public class CSpeed
{
	/// <summary>
	/// Cleared by Update on release of the left mouse button, outside edit mode.
	/// </summary>
	public bool mForce0;

	private float mCurSpeed = 0;

	private List<CSpeedNode> mSkill = new List<CSpeedNode> ();
	private List<CSpeedNode> mCard = new List<CSpeedNode> ();

	public CSpeed ()
	{
	}

	public float GetCurSpeed ()
	{
		if (mForce0) {
			return 0;
		}
		return mCurSpeed;
	}

	public void Clear ()
	{
		mCurSpeed = 0;
		mSkill.Clear ();
		mCard.Clear ();
		RecalcSpeed ();
	}

	/// <summary>
	/// Every entry counts down each call, and all that expire are removed together.
	/// </summary>
	public void Update (float t)
	{
		if (gDefine.gEditMode)
			return;

		if (Input.GetMouseButtonUp (0)) {
			mForce0 = false;
		}
		bool anyExpired = false;
		for (int i = 0; i < mSkill.Count; i++) {
			mSkill [i].t -= t;
			if (mSkill [i].t < 0) {
				mSkill.RemoveAt (i);
				i--;
				anyExpired = true;
			}
		}
		for (int i = 0; i < mCard.Count; i++) {
			mCard [i].t -= t;
			if (mCard [i].t < 0) {
				mCard.RemoveAt (i);
				i--;
				anyExpired = true;
			}
		}
		if (anyExpired) {
			RecalcSpeed ();
		}
	}

	public void AddSpeed (int id, float t, float addv, bool isCard)
	{
		List<CSpeedNode> speedList = null;
		if (isCard) {
			speedList = mCard;
		} else {
			speedList = mSkill;
		}
		// A skill value at -10000 or below loses duration equal to the slot cards' summed
		// GetElecDefFromPassiveCard; t 3 with a sum of 1.5 keeps 1.5, and a result of 0 or less
		// drops the entry without a recalc.
		if (!isCard && addv < 0 && addv <= -10000) {//是球毒
			float addTime = 0;
			for (int j = 0; j < 3; j++) {
				var slot = gDefine.gPlayerData.GetSlot (j + 1);
				if (slot != null && slot.used && slot.cardid > 0) {
					addTime += gDefine.GetElecDefFromPassiveCard (slot.cardid);
				}
			}
			t -= addTime;
			if (t <= 0) {
				return;
			}
		}
		// A skill value between -10000 and 0 is raised by the summed GetSpeedDefFromConditionCard;
		// -4 with a sum of 5 becomes 1 and is dropped.
		if (!isCard && addv < 0 && addv > -10000) {//是球减速
			float addSpeed = 0;
			for (int j = 0; j < 3; j++) {
				var slot = gDefine.gPlayerData.GetSlot (j + 1);
				if (slot != null && slot.used && slot.cardid > 0) {
					addSpeed += gDefine.GetSpeedDefFromConditionCard (slot.cardid);
				}
			}
			addv += addSpeed;
			if (addv >= 0) {
				return;
			}
		}
		// A repeated id keeps the longer duration but takes the new value; id -1 then blocks the
		// append, so ids at zero or below are never stored.
		for (int i = 0; i < speedList.Count; i++) {
			if (speedList [i].id == id) {
				if (speedList [i].t < t) {
					speedList [i].t = t;
				}
				speedList [i].addv = addv;
				id = -1;
				break;
			}
		}
		if (id > 0) {
			CSpeedNode node = new CSpeedNode ();
			node.id = id;
			node.t = t;
			node.addv = addv;
			speedList.Add (node);
		}
		RecalcSpeed ();
	}

	public void RecalcSpeed ()
	{
		mCurSpeed = gDefine.mBallV;
		for (int j = 0; j < 3; j++) {
			var slot = gDefine.gPlayerData.GetSlot (j + 1);
			if (slot != null && slot.used && slot.cardid > 0) {
				mCurSpeed += gDefine.GetSpeedFromPassiveCard (slot.cardid);
			}
		}
		for (int i = 0; i < mSkill.Count; i++) {
			mCurSpeed += mSkill [i].addv;
		}

		for (int i = 0; i < mCard.Count; i++) {
			mCurSpeed += mCard [i].addv;
		}
		// Example: base 5, passive +1, skill -2, card -6 gives -2, held at 0.
		if (mCurSpeed < 0) {
			mCurSpeed = 0;
		}
	}
}

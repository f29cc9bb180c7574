/*
 * Builds a random drop list for a stage and hands its entries out one at a time. CalcDrop rolls
 * experience, coin and ticket amounts from the stage's ranges. It breaks experience and coin into
 * counts of large, medium and small items, using the value2 of those item ids as denominations.
 * GetDrop then pulls a random remaining entry with a chance tied to how many are left.
 */
using System.Collections.Generic;	
using System;

public class GameDropSysData
{
	public int itemid;
	public int itemNum;
}

public class GameDropSys
{
	public List<GameDropSysData> mDrop = new List<GameDropSysData> ();

	public GameDropSys ()
	{
	
	}

	public void CalcDrop (int stageId)
	{
		mDrop.Clear ();

		CStageData cs = gDefine.gStage.Get (stageId);
		// UnityEngine.Random.Range with int bounds excludes the maximum, so exp lies in
		// exp0..exp1-1. Each ticket roll lies in 0..ticket, and the +1 makes the top value
		// reachable.
		int exp = UnityEngine.Random.Range (cs.exp0, cs.exp1);
		int coin = UnityEngine.Random.Range (cs.coin0, cs.coin1);
		int ticket0 = UnityEngine.Random.Range (0, cs.ticket0 + 1);
		int ticket1 = UnityEngine.Random.Range (0, cs.ticket1 + 1);

		int exp1 = gDefine.gItem.Get (201).value2;
		int exp5 = gDefine.gItem.Get (202).value2;
		int exp10 = gDefine.gItem.Get (203).value2;
		
		// Greedy split, for example denominations 10, 5 and 1 with exp 27: 2 large, (27 % 10) / 5
		// = 1 medium, 2 % 5 / 1 = 2 small.
		int exp10num = exp / exp10;
		int exp5num = (exp % exp10) / exp5;
		int exp1num = (exp % exp10) % exp5 / exp1;
		for (int i=0; i<exp10num; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 203;
			data.itemNum = 1;
			mDrop.Add (data);
		}
		for (int i=0; i<exp5num; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 202;
			data.itemNum = UnityEngine.Random.Range (1, 2);
			mDrop.Add (data);
		}
		for (int i=0; i<exp1num; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 201;
			// Small experience entries each carry 1 to 3 units.
			data.itemNum = UnityEngine.Random.Range (1, 4);
			mDrop.Add (data);
		}
		
		exp1 = gDefine.gItem.Get (251).value2;
		exp5 = gDefine.gItem.Get (252).value2;
		exp10 = gDefine.gItem.Get (253).value2;
		
		// Coins use the same split, but each coin entry's itemNum is its denomination value
		// instead of a unit count.
		int exp10coinnum = coin / exp10;
		int exp5coinnum = (coin % exp10) / exp5;
		int exp1coinnum = (coin % exp10) % exp5 / exp1;
		for (int i=0; i<exp10coinnum; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 253;
			data.itemNum = exp10;
			mDrop.Add (data);
		}
		for (int i=0; i<exp5coinnum; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 252;
			data.itemNum = exp5;
			mDrop.Add (data);
		}
		for (int i=0; i<exp1coinnum; i++) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 251;
			data.itemNum = exp1;
			mDrop.Add (data);
		}
		
		// Each ticket kind drops at most once, whenever its roll is non-zero.
		if (ticket0 > 0) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 301;
			data.itemNum = 1;
			mDrop.Add (data);
		}
		if (ticket1 > 0) {
			GameDropSysData data = new GameDropSysData ();
			data.itemid = 302;
			data.itemNum = 1;
			mDrop.Add (data);
		}
	}

	public bool GetDrop (ref int itemid, ref int itemnum, int sumnum)
	{
		// The roll succeeds when Range(0, sumnum) is at most the remaining count. For example,
		// sumnum 10 with 3 entries left succeeds on 0..3, which is 4 in 10. Whenever sumnum is at
		// most count + 1 it always succeeds. The chosen entry is removed, so it is never given
		// twice.
		if (mDrop.Count > 0 && UnityEngine.Random.Range (0, sumnum) <= mDrop.Count) {
			int index=UnityEngine.Random.Range (0, mDrop.Count);
			itemid = mDrop [index].itemid;
			itemnum = mDrop [index].itemNum;
			mDrop.RemoveAt (index);
			return true;
		}
		return false;
	}
}

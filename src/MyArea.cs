/*
 * Keeps a grid of cells, where -1 marks a removed cell and 0 or above a remaining one, along with
 * mOldPath, the closed axis-aligned polygon around the remaining cells. CalcResult closes a cut:
 * it splices the path from gDefine.mPath into the boundary, sorts remaining cells against one
 * side, removes the side with fewer cells and adopts the other side's polygon. ReCalcAll groups
 * connected remaining cells, breaks every group but the largest, and retraces mOldPath from the
 * mask. The movement and route queries read mOldPath, so they reflect the last cut or retrace.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security;

public class MyArea
{
	/// <summary>
	/// Indexed x + y * mSizex. During CalcResult remaining cells hold 0 (inside the candidate
	/// polygon) or 1 (outside); during ReCalcAll they hold group labels from 1 up; ReadyCalc
	/// returns them all to 0.
	/// </summary>
	private int[] mMask = null;//内部-1，外部0
	private int mSizex =0;
	private int mSizey =0;

	/// <summary>
	/// Closed: the last point joins the first, so every edge loop wraps with % Count.
	/// </summary>
	private List<Vector3> mOldPath = new List<Vector3>();
	/// <summary>
	/// Copy of mOldPath with the cut's endpoints inserted, used while CalcResult builds a side.
	/// </summary>
	private List<Vector3> mNewPath = new List<Vector3>();
	/// <summary>
	/// Scratch polygon: the candidate side from CalcNewArea or CalcNewAreaRever, or the vertices
	/// traced by FindNextPos.
	/// </summary>
	private List<Vector3> mTmpPath = new List<Vector3>();
	private int mValueIndex = 3;
	private int mResultId = -1;

	public MyArea(){
	}

	/// <summary>
	/// Marks every cell as remaining and retraces, so mOldPath becomes the outline of the whole
	/// grid.
	/// </summary>
	public void ReInitMask() {
		mMask = new int[gDefine.mPartXNum * gDefine.mPartYNum];
		mSizex = gDefine.mPartXNum;
		mSizey = gDefine.mPartYNum;
		mResultId = -1;
		for (int i = 0; i < mSizex * mSizey; i++) {
			mMask [i] = 0;
		}
		RebuildAreaWithMask ();
	}

	public void test_1(){
		mOldPath.Clear ();
		mOldPath.Add (new Vector3(0,0,0));
		mOldPath.Add (new Vector3(gDefine.mArea.width,0,0));
		mOldPath.Add (new Vector3(gDefine.mArea.width,gDefine.mArea.height,0));
		mOldPath.Add (new Vector3(0,gDefine.mArea.height,0));
		gDefine.mPath.ReInit ();
		CalcResult ();
		gDefine.mGame.ReCalcBodyEX ();
	}

	public void AddOriPoint(Vector3 p){//Debug用
		mOldPath.Add (p);
	}

	public int[] GetMask(){
		return mMask;
	}

	/// <summary>
	/// Unlike ReInitMask this does not retrace, so both paths stay empty and edge queries find
	/// nothing until a boundary is set.
	/// </summary>
	public void ReInit(int sizex, int sizey) {
		mMask = new int[sizex * sizey];
		mSizex = sizex;
		mSizey = sizey;
		mResultId = -1;
		for (int i = 0; i < sizex * sizey; i++) {
			mMask [i] = 0;
		}
		mOldPath.Clear ();
		mNewPath.Clear ();
	}

	/// <summary>
	/// Needs gDefine.mPath to start (ep) and end (sp) on edges of mOldPath. Cells are tested at
	/// their centres against the forward side in mTmpPath: with mPartSize 10, cell (2,3) is tested
	/// at (25,35).
	/// </summary>
	public void CalcResult() {
		ReadyCalc ();
		PerCalcPathEX ();
		for (int y = 0; y < mSizey; y++) {
			for (int x = 0; x < mSizex; x++) {
				if (mMask [x + y * mSizex] == -1) {
					continue;
				}
				float px = gDefine.mPartSize * (x + 0.5f);
				float py = gDefine.mPartSize * (y + 0.5f);
				if (IsInArea (px, py, false)) {
					mMask [x + y * mSizex] = 0;
				} else {
					mMask [x + y * mSizex] = 1;
				}
			}
		}

		// Example: 30 cells inside and 20 outside gives out ≤ in, so the 20 outside cells become
		// -1 and the forward polygon stays; with 20 inside and 30 outside the inside cells go and
		// the reverse polygon is built.
		if (IsOutSmallThanIn ()) {
			ChangeMaskId (1, -1);
			ResetAreaWithFlip(false);
		} else {
			ChangeMaskId (0, -1);
			ResetAreaWithFlip(true);
		}
	}

	/// <summary>
	/// Shifts p half a cell in the command's direction; if that point lies on a boundary edge the
	/// move works with isOnEage true. Otherwise vertical moves probe half a cell left then right,
	/// horizontal moves below then above; from a grid corner these hit the centres of the two cells
	/// flanking the step. Example, mPartSize 10, p (20,30), MoveDown: (20,25) is checked on edges,
	/// then (15,25) and (25,25) inside mOldPath. A probe inside sets isOnEage false; with no
	/// success isOnEage keeps its incoming value.
	/// </summary>
	public bool IsCommandWork(Vector3 p, Command.eCommand cmd, ref bool isOnEage){
		bool work = false;
		bool onedage = isOnEage;
		Vector3 movepos = p;
		if (cmd == Command.eCommand.eCommand_MoveDown) {
			movepos.y -= gDefine.mPartSize * 0.5f;
		} else if (cmd == Command.eCommand.eCommand_MoveUp) {
			movepos.y += gDefine.mPartSize * 0.5f;
		} else if (cmd == Command.eCommand.eCommand_MoveLeft) {
			movepos.x -= gDefine.mPartSize * 0.5f;
		} else if (cmd == Command.eCommand.eCommand_MoveRight) {
			movepos.x += gDefine.mPartSize * 0.5f;
		}
		for (int i = 0; i < mOldPath.Count; i++) {
			var p0 = mOldPath [i];
			var index1 = (i + 1) % mOldPath.Count;
			var p1 = mOldPath [index1];
			if (PointIsBetween (movepos, p0, p1)) {
				onedage = true; 
				work = true;
				isOnEage = true;
				return true;
			}
		}
		// Commands other than the four moves skip the probes and return false here.
		if (cmd == Command.eCommand.eCommand_MoveDown || cmd == Command.eCommand.eCommand_MoveUp) {
			movepos.x -= gDefine.mPartSize * 0.5f;
			if (IsInArea (movepos.x, movepos.y, true)) {
				onedage = false; 
				work = true;
			} else {
				movepos.x += gDefine.mPartSize ;
				if (IsInArea (movepos.x, movepos.y, true)) {
					onedage = false; 
					work = true;
				}
			}
		} else if (cmd == Command.eCommand.eCommand_MoveLeft || cmd == Command.eCommand.eCommand_MoveRight) {
			movepos.y -= gDefine.mPartSize * 0.5f;
			if (IsInArea (movepos.x, movepos.y, true)) {
				onedage = false; 
				work = true;
			} else {
				movepos.y += gDefine.mPartSize ;
				if (IsInArea (movepos.x, movepos.y, true)) {
					onedage = false; 
					work = true;
				}
			}
		}
		isOnEage = onedage;
		return work;
	}

	/// <summary>
	/// Both branches end with mOldPath replaced by mTmpPath; flip first overwrites mTmpPath with
	/// the reverse-walk side.
	/// </summary>
	private void ResetAreaWithFlip(bool flip){
		if (!flip) {
			mOldPath.Clear ();
			foreach (var value in mTmpPath) {
				mOldPath.Add (value);
			}
		} else {
			//如果最终需要翻转，那么我们就++翻转计算一次，目的产出与之前的mPath是一致的点序的路线，但是该路线已经是包括了外边界，并且进入和退出的路线是不计算的路线
			var listold = gDefine.mPath.GetData ();
			var sp = listold [listold.Count - 1];
			var ep = listold [0];
			for (int i = 0; i < mNewPath.Count; i++) {
				var p0 = mNewPath [i];
				var index1 = (i + 1) % mNewPath.Count;
				var p1 = mNewPath [index1];
				// If no edge contains sp, the reverse walk is not run and mTmpPath still holds the
				// forward side.
				if (PointIsBetween (sp, p0, p1)) {
					CalcNewAreaRever (i, sp,ep);
					break;
				}
			}

			mOldPath.Clear ();
			foreach (var value in mTmpPath) {
				mOldPath.Add (value);
			}
		}

	}

	/// <summary>
	/// Removed cells are not counted; a tie returns true.
	/// </summary>
	private bool IsOutSmallThanIn(){
		int out1 = 0, in1 = 0;
		for (int i = 0; i < mMask.Length; i++) {
			if (mMask [i] == 0) {
				in1++;
			} else if (mMask [i] == 1) {
				out1++;
			}
		}
		if (out1 <= in1) {
			return true;
		}
		return false;
	}

	private void ReadyCalc() {
		for (int i = 0; i < mMask.Length; i++) {
			if(mMask [i] != -1){
				mMask [i] = 0;
			}
		}
		mValueIndex = 3;
	}

	private void ChangeMaskId(int oldid, int newid) {
		for (int i = 0; i < mMask.Length; i++) {
			if (mMask [i] == oldid) {
				mMask [i] = newid;
			}
		}
	}

	private void PerCalcPathEX(){
		//这个函数是为了解决刚刚完成一个路径后，站在某个点，上下左右都满足条件的话，要怎么确定计算完成与不断计算的问题
		//解决办法，就是将第一个点和最后一个点插入到计算轨迹中
		//对最后一个点进行插入，插入到有最后一个合法的点的附近，for循环判断是否有点在附近，有则插入，没有则不插入
		//对第一个点进行插入，插入到有第一个合法的点的附近，for循环判断是否有点在附近，有则插入，没有则不插入
		var listold = gDefine.mPath.GetData ();
		// sp is the cut's last point and ep its first; GetData must return at least one point.
		var sp = listold [listold.Count - 1];
		var ep = listold [0];
		mNewPath.Clear ();
		foreach (var value in mOldPath) {
			mNewPath.Add (value);
		}
		//插入首点
		for (int i = 0; i < mNewPath.Count; i++) {
			var p0 = mNewPath [i];
			var p1 = mNewPath [0];
			if(i < mNewPath.Count -1){
				p1 = mNewPath [i + 1];
			}

			if (PointIsBetween (ep, p0, p1)) {
				mNewPath.Insert (i + 1, ep);
				break;
			}
		}
		//插入尾点
		for (int i = 0; i < mNewPath.Count; i++) {
			var p0 = mNewPath [i];
			var index1 = (i + 1) % mNewPath.Count;
			var p1 = mNewPath [index1];
			if (PointIsBetween (sp, p0, p1)) {
				CalcNewArea (i + 1, sp, ep);
				break;
			}
		}
	}

	/// <summary>
	/// Builds sp, then mNewPath vertices forward from index with wrap through ep, then the cut's
	/// inner points from the ep end toward sp; closing back to sp completes the loop. Example:
	/// square A(0,0) B(100,0) C(100,100) D(0,100), cut ep (50,0), (50,50), sp (50,100): mNewPath
	/// A,ep,B,C,D, sp lies on C-D, so the result is sp, D, A, ep, (50,50), the left half.
	/// </summary>
	private void CalcNewArea(int index, Vector3 pend, Vector3 pbegin){//1在新列表中，依次添加后面的点到末尾
		mTmpPath.Clear ();
		mTmpPath.Add (pend);

		for (int i = 0; i < mNewPath.Count; i++) {
			int newid = index + i;
			newid = newid % mNewPath.Count;
			mTmpPath.Add (mNewPath[newid]);
			if (mNewPath[newid] == pbegin) {
				break;
			}
		}

		var listold = gDefine.mPath.GetData ();
		for (int i = 1; i < listold.Count-1; i++) {//从第一个animal碰撞点的下一个已知位置添加到末尾
			mTmpPath.Add (listold[i]);
		}
	}

	/// <summary>
	/// Same build walking backward from index, the start of sp's edge: for the square above, sp, C,
	/// B, ep, (50,50), the right half.
	/// </summary>
	private void CalcNewAreaRever(int index, Vector3 pend, Vector3 pbegin){//1在新列表中，依次添加后面的点到末尾
		mTmpPath.Clear ();
		mTmpPath.Add (pend);
		for (int i = 0; i < mNewPath.Count; i++) {
			int newid = index - i;
			if (newid < 0) {
				newid +=  mNewPath.Count;
			}
			mTmpPath.Add (mNewPath[newid]);
			if (mNewPath[newid] == pbegin) {
				break;
			}
		}

		var listold = gDefine.mPath.GetData ();
		for (int i = 1; i < listold.Count-1; i++) {//从第一个animal碰撞点的下一个已知位置添加到末尾
			mTmpPath.Add (listold[i]);
		}
	}

	/// <summary>
	/// True only for a vertical or horizontal segment when p lies exactly on its line within its
	/// span, ends included; a diagonal segment always gives false.
	/// </summary>
	private bool PointIsBetween(Vector3 p,Vector3 p0, Vector3 p1){
		if (p0.x == p1.x && p.x == p0.x) {
			if ((p.y >= p0.y && p.y <= p1.y) || (p.y <= p0.y && p.y >= p1.y)) {
				return true;
			}
		} else if (p0.y == p1.y && p.y == p0.y) {
			if ((p.x >= p0.x && p.x <= p1.x) || (p.x <= p0.x && p.x >= p1.x)) {
				return true;
			}
		}
		return false;
	}

	public bool IsPointOnEdage(Vector3 p){
		for (int i = 0; i < mOldPath.Count; i++) {
			var p0 = mOldPath [i];
			var index1 = (i + 1) % mOldPath.Count;
			var p1 = mOldPath [index1];
			if (PointIsBetween (p, p0, p1)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// useold false tests against mTmpPath, the candidate side used by CalcResult.
	/// </summary>
	public bool IsInArea(float x, float y, bool useold = true) {
		if (useold) {
			return IsInArea (mOldPath, x, y);
		} else {
			return IsInArea (mTmpPath, x, y);
		}
	}

	/// <summary>
	/// Starts at 6000, so an empty boundary or no edge that close returns the zero vector.
	/// </summary>
	public Vector3 GetNearEdagePos(Vector3 pos){//用于计算最近的边缘的点，誉安如寻路到某个封闭边界
		float distance = 6000;
		Vector3 destPos = new Vector3 ();
		for (int i = 0; i < mOldPath.Count; i++) {
			var p0 = mOldPath [i];
			var index1 = (i + 1) % mOldPath.Count;
			var p1 = mOldPath [index1];
			var temp = CalcNearestPointBetweenTwoPoint (p0, p1, pos);
			// Zeroing z measures distance in the plane; pos is a struct copy, so the caller's
			// vector is unchanged.
			temp.z = pos.z = 0;
			if (Vector3.Distance (temp, pos) < distance) {
				distance = Vector3.Distance (temp, pos);
				destPos = temp;
			}
		}
		return destPos;
	}

	public Vector3[] GetEdagepath(Vector3 spos, Vector3 dpos){//由边缘寻路到点，返回成功的边缘线路，返回null就没有
		//首先找自找上的点，用于结束路径
		var destPos = GetNearEdagePos (dpos);
		//查看此点在那两个边缘之上，并且使用该边缘计算一次路径，和另外一个边缘的路径，哪个比较短，就用哪个
		List<Vector3> newpath = new List<Vector3>();
		int startIndex = -1;
		int endIndex = -1;
		//加入起点
		newpath.Add(spos);
		bool foundstart = false;
		//加入边缘路径
		for (int i = 0; i < mOldPath.Count*2; i++) {
			int newstart = i % mOldPath.Count;
			var p0 = mOldPath[newstart];
			int newend = (i + 1) % mOldPath.Count;
			var p1 = mOldPath[newend];
			if (!foundstart) {
				if (PointIsBetween (spos, p0, p1)) {
					startIndex = newstart;
					foundstart = true;
					// When spos and the target share an edge, the route is just those two points.
					if (PointIsBetween (destPos, p0, p1)) {
						endIndex = newstart;
						newpath.Add (destPos);
						break;
					}
					newpath.Add (p1);
				}
			} else {
				if (PointIsBetween (destPos, p0, p1)) {
					endIndex = newstart;
					newpath.Add (destPos);
					break;
				}
				newpath.Add (p1);
			}
		}




		if (endIndex >= 0) {//当找到结束坐标点在边缘上，才是符合要求的边缘路径坐标
			float distance = 0;
			for (int i = 0; i < newpath.Count - 1; i++) {
				distance += Vector3.Distance (newpath [i], newpath [i + 1]);
			}
			float olddistance = 0;
			// The perimeter sum takes in the closing edge from the last point back to the first.
			for (int i = 0; i < mOldPath.Count; i++) {
				olddistance += Vector3.Distance (mOldPath[i], mOldPath[(i + 1) % mOldPath.Count]);
			}
			// Example: a 100 by 100 square has perimeter 400, so a forward route of 250 exceeds
			// 200 and is rebuilt walking vertex indices downward.
			if(distance > olddistance/2){
				newpath.Clear ();
				//如果新的路径已经超越了旧的路径的一半，那么我们就反方向建立新的寻路路径
				newpath.Add(spos);
				// The vertex behind spos comes first; negative indices wrap by adding Count, and
				// reaching endIndex means the next step lands on the target's edge, whose lower
				// vertex is skipped.
				for (int i = startIndex; i > -100; i--) {
					if (i == endIndex) {
						newpath.Add (destPos);
						break;
					} else if (i < 0 && i+mOldPath.Count == endIndex) {
						newpath.Add (destPos);
						break;
					}
					if (i >= 0) {
						newpath.Add (mOldPath[i]);
					} else if (i < 0) {
						newpath.Add (mOldPath[i+ mOldPath.Count]);
					}
				}
				newpath.Add(destPos);
			}
			return newpath.ToArray ();
		}
		return null;
	}

	/// <summary>
	/// Success only when the nearest snapped boundary point is under 18 units away; only then is
	/// mEdgeDestPoint written.
	/// </summary>
	public bool GetEdagePos(Vector3 pos, ref Vector3 mEdgeDestPoint, ref bool mMoveClockWise){//沿边缘寻路，查找沿边缘寻路的次近点
		float distance = 600;
		Vector3 destPos = new Vector3 ();
		for (int i = 0; i < mOldPath.Count; i++) {
			var p0 = mOldPath [i];
			var index1 = (i + 1) % mOldPath.Count;
			var p1 = mOldPath [index1];
			var temp = CalcNearestPointBetweenTwoPoint (p0, p1, pos);
			temp.z = pos.z = 0;
			if (Vector3.Distance (temp, pos) < distance) {
				distance = Vector3.Distance (temp, pos);
				destPos = temp;
			}
		}
		if (distance < 18f) {
			mEdgeDestPoint = destPos;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Projects p onto the edge's line: vertical edges fix x, any other edge fixes y. Within the
	/// span, the coordinate along the edge is cut down to whole cells from the lower end: mPartSize
	/// 10, edge (0,0)-(0,50), p (7,23) gives (0,23), then (0,20). Outside the span the nearer
	/// endpoint is returned.
	/// </summary>
	private Vector3 CalcNearestPointBetweenTwoPoint(Vector3 p0, Vector3 p1, Vector3 p){//用于沿着边缘寻路的计算，返回一条边上与点p最近的坐标点
		if (p0.x == p1.x) {
			p.x = p0.x;
		} else {
			p.y = p0.y;
		}
		if (PointIsBetween (p, p0, p1)) {
			if (p0.x == p1.x) {
				if (p0.y > p1.y) {
					p.y = (int)((p.y - p1.y) / gDefine.mPartSize) * gDefine.mPartSize + p1.y;
				} else {
					p.y = (int)((p.y - p0.y) / gDefine.mPartSize) * gDefine.mPartSize + p0.y;
				}
			} else {
				if (p0.x > p1.x) {
					p.x = (int)((p.x - p1.x) / gDefine.mPartSize) * gDefine.mPartSize + p1.x;
				} else {
					p.x = (int)((p.x - p0.x) / gDefine.mPartSize) * gDefine.mPartSize + p0.x;
				}
			}
			return p;
		}
		if (p0.x == p1.x) {
			if (p.y > p0.y && p.y > p1.y) {
				if (p0.y > p1.y) {
					p = p0;
				} else {
					p = p1;
				}
			} else if (p0.y < p1.y) {
				p = p0;
			} else {
				p = p1;
			}
		} else {
			if (p.x > p0.x && p.x > p1.x) {
				if (p0.x > p1.x) {
					p = p0;
				} else {
					p = p1;
				}
			} else if (p0.x < p1.x) {
				p = p0;
			} else {
				p = p1;
			}
		}
		return p;
	}

	public bool IsInArea(List<Vector3> tmpPath, float x, float y) {//传入坐标，判断该坐标是否在某个封闭区域内
		if (tmpPath.Count > 1) {
			int onLR = 0, offLR = 0;
			int onUD = 0, offUD = 0;
			for (int i = 0; i < tmpPath.Count; i++) {
				Vector3 temp = tmpPath [i];
				Vector3 temp2 = tmpPath[0];
				if (i != tmpPath.Count - 1) {
					temp2 = tmpPath[i+1];
				}
				// Vertical edges count rays to the right (onLR) and left (offLR); any other edge
				// is taken as horizontal and counts rays up (onUD) and down (offUD). Strict
				// inequalities leave out edge ends, so a ray through a vertex is not counted.
				if (temp.x == temp2.x) {
					if (temp.x > x) {
						if (y > temp.y && y < temp2.y) {
							onLR++;
						} else if (y > temp2.y && y < temp.y) {
							onLR++;
						}
					} else {
						if (y > temp.y && y < temp2.y) {
							offLR++;
						} else if (y > temp2.y && y < temp.y) {
							offLR++;
						}
					}
				} else {
					if (temp.y > y) {
						if (x > temp.x && x < temp2.x) {
							onUD++;
						} else if (x > temp2.x && x < temp.x) {
							onUD++;
						}
					} else {
						if (x > temp.x && x < temp2.x) {
							offUD++;
						} else if (x > temp2.x && x < temp.x) {
							offUD++;
						}
					}
				}
			}
			// One odd count of the four suffices. Example: square (0,0),(100,0),(100,100),(0,100):
			// (50,50) has onLR 1, inside; (150,50) has offLR 2 and zero elsewhere, outside.
			if (onUD > 0 && onUD % 2 == 1) {
				return true;
			}
			if (offUD > 0 && offUD % 2 == 1) {
				return true;
			}
			if (onLR > 0 && onLR % 2 == 1) {
				return true;
			}
			if (offLR > 0 && offLR % 2 == 1) {
				return true;
			}
		}
		return false;
	}

	public void ReCalcAll(){//前端的所有判断环节，用来计算最大面积切割
		ReadyCalc ();
		int newid = 1;
		for (int y = 0; y < gDefine.mPartYNum; y++) {
			for (int x = 0; x < gDefine.mPartXNum; x++) {
				int index0 = x + y * gDefine.mPartXNum;
				if (mMask[index0] == -1) {
					continue;
				}
				if (x > 0) {
					int index1 = (x - 1) + y * gDefine.mPartXNum;
					// The left neighbour is copied first, so a label flows along the row before
					// the merge with the row above; a cell with no left label takes the one above.
					if (mMask [index1] > 0) {
						mMask [index0] = mMask [index1];
					}
				}
				// Example: row 0 free, -1, free gets labels 1, -1, 2; in row 1 the third cell
				// takes 1 from its left, then meets 2 above, so every 1 becomes 2.
				if (y > 0) {
					int index1 = x + (y - 1) * gDefine.mPartXNum;
					if (mMask [index1] > 0 && mMask [index0] <= 0) {
						mMask [index0] = mMask [index1];
					}
					if (mMask [index1] > 0 && mMask [index0] > 0 && mMask [index0] != mMask [index1]) {
						ChangeAllValue (mMask [index0], mMask [index1]);//这个是真正需要合并的面积
					}
				}
				if (mMask [index0] <= 0) {
					mMask [index0] = newid++;
				}
			}
		}

		// newid above 1 means some cell remains. Merged-away labels count zero; on a tie the
		// lowest label wins, since only a larger count replaces it.
		if (newid > 1) {
			int maxCount = 0;
			int maxid = -1;
			for (int j = 1; j < newid; j++) {
				int tmpCount = 0;
				for (int i = 0; i < mMask.Length; i++) {
					if (j == mMask [i]) {
						tmpCount++;
					}
				}
				if (tmpCount > maxCount) {
					maxCount = tmpCount;
					maxid = j;
				}
			}
			if (maxid > 0) {
				KillOtherExceptId (maxid);
			}
			RebuildAreaWithMask ();
		}
	}

	public void ChangeAllValue(int oldid, int newid){
		for (int i = 0; i < mMask.Length; i++) {
			if (oldid == mMask [i]) {
				mMask [i] = newid;
			}
		}
	}

	/// <summary>
	/// Labels are left as they are; each cell of another group is passed by grid x, y to BreakFrame
	/// and BreakBlock.
	/// </summary>
	private void KillOtherExceptId(int maxid){
		for (int y = 0; y < gDefine.mPartYNum; y++) {
			for (int x = 0; x < gDefine.mPartXNum; x++) {
				int index0 = x + y * gDefine.mPartXNum;
				if (mMask[index0] > 0 && mMask[index0] != maxid) {
					gDefine.mGame.BreakFrame (x, y);
					gDefine.gBlock.BreakBlock(x, y);
				}
			}
		}
	}

	/// <summary>
	/// Traces from the lower-left corner of the first remaining cell, rows from 0 upward. Only a
	/// closed trace replaces mOldPath, with every z set to mBallZLvL; otherwise mOldPath stays.
	/// </summary>
	private void RebuildAreaWithMask() {
		mTmpPath.Clear ();
		ReadyCalc ();

		int index = -1;
		var p = new Vector3();
		bool found = false;
		for (int i = 0; i < gDefine.mPartYNum && !found; i++) {
			for (int j = 0; j < gDefine.mPartXNum; j++) {
				index = j + i * gDefine.mPartXNum;
				if (mMask [index] >= 0) {
					p.x = j * gDefine.mPartSize;
					p.y = i * gDefine.mPartSize;
					p.z = gDefine.mBallZLvL;
					found = true;
					break;
				}
			}
		}
		if (index >= 0) {
			mTmpPath.Add (p);
			if (FindNextPos (p)) {
				SimpleTmpPath ();
				mOldPath.Clear ();
				for (int i = 0; i < mTmpPath.Count; i++) {
					var tmp = mTmpPath [i];
					tmp.z = gDefine.mBallZLvL;
					mOldPath.Add (tmp);
				}
				mTmpPath.Clear ();
			}
		}
	}

	/// <summary>
	/// From grid corner bpos tries left, up, right, down in that order, each checked by the two
	/// cell centres flanking the step. A step ending at the first point closes the loop; one back
	/// to the previous point is skipped for the next direction. Example, mPartSize 10, one cell at
	/// (0,0): (0,0), (0,10), (10,10), (10,0), then back to start.
	/// </summary>
	private bool FindNextPos(Vector3 bpos) {
		var p0 = bpos;
		p0.x -= gDefine.mPartSize * 0.5f;
		p0.y += gDefine.mPartSize * 0.5f;
		var p1 = bpos;
		p1.x -= gDefine.mPartSize * 0.5f;
		p1.y -= gDefine.mPartSize * 0.5f;
		if (IsCoditionCanGo (p0, p1)) {
			Vector3 newpos = bpos;
			newpos.x -= gDefine.mPartSize;
			if (newpos == mTmpPath [0]) {
				return true;
			} else if (mTmpPath.Count <= 1 || newpos != mTmpPath [mTmpPath.Count - 2]) {
				mTmpPath.Add (newpos);
				return FindNextPos (newpos);
			}
		}

		p0 = bpos;
		p0.x -= gDefine.mPartSize * 0.5f;
		p0.y += gDefine.mPartSize * 0.5f;
		p1 = bpos;
		p1.x += gDefine.mPartSize * 0.5f;
		p1.y += gDefine.mPartSize * 0.5f;
		if (IsCoditionCanGo (p0, p1)) {
			Vector3 newpos = bpos;
			newpos.y += gDefine.mPartSize;
			if (newpos == mTmpPath [0]) {
				return true;
			} else if (mTmpPath.Count <= 1 || newpos != mTmpPath [mTmpPath.Count - 2]) {
				mTmpPath.Add (newpos);
				return FindNextPos (newpos);
			}
		}

		p0 = bpos;
		p0.x += gDefine.mPartSize * 0.5f;
		p0.y += gDefine.mPartSize * 0.5f;
		p1 = bpos;
		p1.x += gDefine.mPartSize * 0.5f;
		p1.y -= gDefine.mPartSize * 0.5f;
		if (IsCoditionCanGo (p0, p1)) {
			Vector3 newpos = bpos;
			newpos.x += gDefine.mPartSize;
			if (newpos == mTmpPath [0]) {
				return true;
			} else if (mTmpPath.Count <= 1 || newpos != mTmpPath [mTmpPath.Count - 2]) {
				mTmpPath.Add (newpos);
				return FindNextPos (newpos);
			}
		}

		p0 = bpos;
		p0.x -= gDefine.mPartSize * 0.5f;
		p0.y -= gDefine.mPartSize * 0.5f;
		p1 = bpos;
		p1.x += gDefine.mPartSize * 0.5f;
		p1.y -= gDefine.mPartSize * 0.5f;
		if (IsCoditionCanGo (p0, p1)) {
			Vector3 newpos = bpos;
			newpos.y -= gDefine.mPartSize;
			if (newpos == mTmpPath [0]) {
				return true;
			} else if (mTmpPath.Count <= 1 || newpos != mTmpPath [mTmpPath.Count - 2]) {
				mTmpPath.Add (newpos);
				return FindNextPos (newpos);
			}
		}
		return false;
	}

	/// <summary>
	/// A sample outside gDefine.mArea counts as not remaining, so the grid's outer sides act as
	/// boundary; true only when exactly one flanking cell remains.
	/// </summary>
	private bool IsCoditionCanGo(Vector3 p0, Vector3 p1){
		int s0 = 0, s1 = 0;
		if (p0.x < 0 || p0.x > gDefine.mArea.width || p0.y < 0 || p0.y > gDefine.mArea.height) {
			s0 = 0;
		} else {
			int index = (int)(p0.x / gDefine.mPartSize) + (int)(p0.y / gDefine.mPartSize) * gDefine.mPartXNum;
			if (mMask [index] >= 0) {
				s0 = 1;
			} else {
				s0 = 0;
			}
		}
		if (p1.x < 0 || p1.x > gDefine.mArea.width || p1.y < 0 || p1.y > gDefine.mArea.height) {
			s1 = 0;
		} else {
			int index = (int)(p1.x / gDefine.mPartSize) + (int)(p1.y / gDefine.mPartSize) * gDefine.mPartXNum;
			if (mMask [index] >= 0) {
				s1 = 1;
			} else {
				s1 = 0;
			}
		}
		if (s0 != s1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Drops a vertex lying on the segment between its neighbours: (0,0),(0,10),(0,20),(10,20)
	/// loses (0,10). Only triples in list order are checked, not across the end.
	/// </summary>
	private void SimpleTmpPath(){//最后是对当前计算得到的路径进行简化
		for (int i = 0; i < mTmpPath.Count - 2; i++) {
			var p0 = mTmpPath [i];
			var p1 = mTmpPath [i+1];
			var p2 = mTmpPath [i+2];
			if (PointIsBetween (p1, p0, p2)) {
				mTmpPath.RemoveAt (i + 1);
				i--;
			}
		}
	}

	/// <summary>
	/// Counts cells at 0 or above, whatever label they hold.
	/// </summary>
	public int GetCurMaskNum(){//获取当前面积计算值，当前完成计算处理的位置点数量
		int count = 0;
		for (int i = 0; i < mMask.Length; i++) {
			if (mMask [i] >= 0) {
				count ++;
			}
		}
		return count;
	}
}

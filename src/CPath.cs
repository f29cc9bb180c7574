/*
 * Keeps an ordered list of points forming a path of vertical and horizontal segments and answers
 * geometric questions about it: the direction of the last segment, whether a point touches the
 * path or lies inside it, and whether a vertical or horizontal segment would cross it. Add appends
 * points and ReInit clears them. Update trims the end of the path when the object in
 * gDefine.mGame.mDingZi0Obj moves back along the last segment. The NPC helpers pick a target point
 * by index or by nearness to a segment, and past the end they use that object's position.
 */
using UnityEngine;
using System.Collections.Generic;


public class CPath
{
	private List<Vector3> mPath = new List<Vector3>();
	public CPath()
	{
	}
	
	/// <summary>
	/// Only runs with three or more points. When the object's position p0 lies on the same vertical
	/// or horizontal line as the last two points, and is more than 0.5 closer to the second-last
	/// point than the last point is, the last point is dropped and the game rebuilds its path
	/// objects. Example: p2 (0,0), p1 (0,5) and p0 (0,3) give 3 + 0.5 &lt; 5, so p1 is removed.
	/// </summary>
	public void Update()
	{
		bool recalc = false;

		if(mPath.Count > 2)
		{
			Vector3 p2 = mPath[mPath.Count - 2];
			Vector3 p1 = mPath[mPath.Count - 1];
			// A repeated end point is removed first so the line test sees two distinct points;
			// Count was above 2, so two points remain to re-read.
			if(p2 == p1)
			{
				mPath.RemoveAt(mPath.Count - 1);
				p2 = mPath[mPath.Count - 2];
				p1 = mPath[mPath.Count - 1];
			}
			Vector3 p0 = gDefine.mGame.mDingZi0Obj.transform.position;
			// z is zeroed so that the equality tests and distances use only x and y.
			p2.z = p1.z = p0.z = 0;
			if(p0.x == p1.x && p1.x == p2.x)
			{
				if(Mathf.Abs(Vector3.Distance(p0, p2)) + 0.5f < Mathf.Abs(Vector3.Distance(p1, p2)))
				{
					mPath.RemoveAt(mPath.Count - 1);
					recalc = true;
				}
			}
			else
			if(p0.y == p1.y && p1.y == p2.y)
			{
				if(Mathf.Abs(Vector3.Distance(p0, p2)) + 0.5f < Mathf.Abs(Vector3.Distance(p1, p2)))
				{
					mPath.RemoveAt(mPath.Count - 1);
					recalc = true;
				}
			}
			if(recalc)
			{
				gDefine.mGame.ReClcPathObj();	
			}
		}
	}

	/// <summary>
	/// Checks p against every segment except the last two, so the segments at the growing end of
	/// the path never count as a touch. With three or fewer points it returns false.
	/// </summary>
	public bool IsTouchSelf(Vector3 p)
	{
		for(int i = 0; i < mPath.Count - 3; i ++)
		{
			Vector3 v1 = mPath[i];
			Vector3 v2 = mPath[i + 1];
			if(gDefine.PointIsBetween(p, v1, v2))
			{
				return true;	
			}
		}
		return false;
	}

	public Vector3 GetFirstPos()
	{
		if(mPath.Count > 0)
		{
			return mPath[0];	
		}
		// Sentinel for an empty path.
		return new Vector3(-1 , -1 , -1);
	}
	
	public void ReInit()
	{
		mPath.Clear();
	}
	
	public void Add(Vector3 pos)
	{
		mPath.Add(pos);
	}
	
	/// <summary>
	/// Returns the list itself, so any change the caller makes alters this path.
	/// </summary>
	public List<Vector3> GetData()
	{
		return mPath;	
	}
	
	/// <summary>
	/// An index past the end yields the object's current position, so an NPC that follows points by
	/// index finishes at that object.
	/// </summary>
	public bool NpcFindNextPos(int index, ref Vector3 pos)
	{
		if(mPath.Count <= 0 || index < 0)
		{
			return false;	
		}
		if(index < mPath.Count)
		{
			pos = mPath[index];
		}
		else
		{
			pos = gDefine.mGame.mDingZi0Obj.transform.position;
		}
		return true;	
	}
	
	/// <summary>
	/// Finds the first segment whose band contains pos, where the band is widened by view on each
	/// side and at both ends. It then sets index to that segment's end point and aimpos to the
	/// point there. Segments with equal x are treated as vertical and all others as horizontal.
	/// Example: segment (0,0)-(0,10), view 1 and pos (0.5,10.5) give index 1 and aimpos (0,10).
	/// </summary>
	public bool NpcFindPos(Vector3 pos, ref Vector3 aimpos, ref int index, float view)
	{
		if(mPath.Count <= 1)
		{
			return false;	
		}
		index = -1;
		for(int i = 0; i < mPath.Count - 1; i ++)
		{
			Vector3 p1 = mPath[i];
			Vector3 p2 = mPath[i + 1];
			if(p1.x == p2.x)
			{
				if(Mathf.Abs(p1.x - pos.x) < view)
				{
					if(p1.y < p2.y && pos.y < p2.y + view && pos.y > p1.y - view)
					{
						index = i + 1;
						break;
					}	
					else if(p1.y > p2.y && pos.y < p1.y + view && pos.y > p2.y - view)
					{
						index = i + 1;
						break;										
					}
				}
			}
			else
			if(Mathf.Abs(p1.y - pos.y) < view)
			{
				if(p1.x < p2.x && pos.x < p2.x + view && pos.x > p1.x - view)
				{
					index = i + 1;
					break;
				}
				else if(p1.x > p2.x && pos.x < p1.x + view && pos.x > p2.x - view)
				{
					index = i + 1;
					break;										
				}
			}
		}
		// A match always sets index to at least 1, so this test means a segment was found.
		if(index > 0)
		{
			aimpos = mPath[index];
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the path has at least two points and does not end where it started.
	/// </summary>
	public bool CheckPathBeginEnd()
	{
		if(mPath.Count >= 2 && mPath[0] != mPath[mPath.Count - 1])
		{
			return true;	
		}
		return false;
	}
	
	public gDefine.eDir GetDirByPath()
	{
		if(mPath.Count > 1)
		{
			Vector3 p0 = mPath[mPath.Count - 2];
			Vector3 p1 = mPath[mPath.Count - 1];	
			// A near-equal y means the last segment is horizontal; if x is also equal, the result
			// is left.
			if(Mathf.Abs(p1.y - p0.y) < 0.001f)
			{
				if(p1.x > p0.x )
				{
					return gDefine.eDir.eDir_right;
				}
				else
				{
					return gDefine.eDir.eDir_left;	
				}
			}
			else
			{
				if(p1.y > p0.y)
				{
					return gDefine.eDir.eDir_up;	
				}
				else
				{
					return gDefine.eDir.eDir_down;	
				}	
			}
		}
		return gDefine.eDir.eDir_null;
	}
	
	/// <summary>
	/// Tests the vertical or horizontal segment from (bx,by) to (ex,ey) against each path segment
	/// at right angles to it, skipping parallel ones. Both products must be strictly negative, so
	/// meeting at an end does not count. Example: (5,0)-(5,10) against (0,3)-(8,3) gives 5*-3 and
	/// 3*-7, both negative, so it crosses. A diagonal input never matches.
	/// </summary>
	public bool IsCross(float bx, float by, float ex, float ey)
	{
		if(mPath.Count > 1)
		{
			for(int i = 0; i < mPath.Count - 1; i ++)
			{
				Vector3 p1 = mPath[i];
				Vector3 p2 = mPath[i + 1];
				if(bx == ex)
				{
					if(p1.x == p2.x)
					{
						continue;	
					}
					if((bx - p1.x) * (bx - p2.x) < 0 && (p1.y - by) * (p1.y - ey) < 0)
					{
						return true;	
					}
				}
				else
				if(by == ey)
				{
					if(p1.y == p2.y)
					{
						continue;	
					}
					if((by - p1.y) * (by - p2.y) < 0 && (p1.x - bx) * (p1.x - ex) < 0)
					{
						return true;		
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same test as IsCross, but the segment starts at the last point of the path. The last path
	/// segment shares that point and gives a zero product, so it is never reported.
	/// </summary>
	public bool IsNewPointCross(float ex, float ey)
	{
		if(mPath.Count > 1)
		{
			float bx, by;
			Vector3 newp = mPath[mPath.Count - 1];
			bx = newp.x;
			by = mPath[mPath.Count - 1].y;
			for(int i = 0; i < mPath.Count - 1; i ++)
			{
				Vector3 p1 = mPath[i];
				Vector3 p2 = mPath[i + 1];
				if(bx == ex)
				{
					if(p1.x == p2.x)
					{
						continue;	
					}
					if((bx - p1.x) * (bx - p2.x) < 0 && (p1.y - by) * (p1.y - ey) < 0)
					{
						return true;	
					}
				}
				else
				if(by == ey)
				{
					
					if(p1.y == p2.y)
					{
						continue;	
					}
					if((by - p1.y) * (by - p2.y) < 0 && (p1.x - bx) * (p1.x - ex) < 0)
					{
						return true;		
					}
				}
			}
		}
		return false;	
	}
	
	/// <summary>
	/// Sorts the segments whose span includes the point, bounds included, into four counts:
	/// vertical segments right of x or not, and horizontal segments above y or not. Any odd count
	/// means the point is inside. Example: the square (0,0),(10,0),(10,10),(0,10),(0,0) with point
	/// (5,5) puts one segment in each count, so the result is true.
	/// </summary>
	public bool IsInArea(float x, float y)
	{
		if(mPath.Count > 1)
		{
			int leftcount = 0;
			int rightcount = 0;
			int topcount = 0;
			int bottomcount = 0;
			for(int i = 0; i < mPath.Count - 1; i ++)
			{
				Vector3 p1 = mPath[i];
				Vector3 p2 = mPath[i + 1];
				if(p1.x == p2.x)
				{
					if(p1.x > x)
					{
						if(y >= p1.y && y <= p2.y)
						{
							topcount ++;
						}	
						else if(y >= p2.y && y <= p1.y)
						{
							topcount ++;
						}
					}
					else
					{
						if(y >= p1.y && y <= p2.y)
						{
							bottomcount ++;
						}	
						else if(y >= p2.y && y <= p1.y)
						{
							bottomcount ++;
						}
					}	
				}
				else
				{
					if(p1.y > y)
					{
						if(x >= p1.x && x <= p2.x)
						{
							leftcount ++;
						}	
						else if(x >= p2.x && x <= p1.x)
						{
							leftcount ++;
						}
					}
					else
					{
						if(x >= p1.x && x <= p2.x)
						{
							rightcount ++;
						}	
						else if(x >= p2.x && x <= p1.x)
						{
							rightcount ++;
						}
					}	
				}	
			}
			if(leftcount > 0 && leftcount % 2 == 1)
			{
				return true;	
			}
			if(rightcount > 0 && rightcount % 2 == 1)
			{
				return true;	
			}
			if(topcount > 0 && topcount % 2 == 1)
			{
				return true;	
			}
			if(bottomcount > 0 && bottomcount % 2 == 1)
			{
				return true;	
			}
		}
		return false;	
	}
}

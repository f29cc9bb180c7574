/*
 * Drives the player's sprite each frame. Update reads clicks from gDefine.mShouShi and the Command
 * queue, then does one of three things: it follows an edge path in UpdateMoveOnEdge, takes a new
 * direction in CalcCommand, or steps one grid cell at a time in mCurMoveDir. Steps are measured
 * from mLastBeginX/Y through GetNextPos, so every direct change of position also resets that
 * anchor. While off the edge, the sprite records corners in gDefine.mPath. Returning to the edge
 * closes the path and can recalculate the area, while touching an NPC or its own path starts the
 * 0.8 s effect in UpdateDieSE.
 */
using UnityEngine;

public class MySprite
{
	private GameObject mSpriteObj = null;
	
	/// <summary>
	/// eDir_null means idle; any other value makes Update step the sprite that way each frame.
	/// </summary>
	private gDefine.eDir mCurMoveDir = gDefine.eDir.eDir_null;  // 当前移动方向 
	
	private Vector3 mPosBeforeMove;     // 这次移动之前的位置
	
	/// <summary>
	/// False while the sprite is off the edge drawing a path; NPC and own-path collisions are only
	/// checked then.
	/// </summary>
	public bool mIsOnEage = true;      // 是否沿边走 
	
	/// <summary>
	/// GetNextPos reads these, not the transform, which is why each teleport, snap or arrival below
	/// rewrites them.
	/// </summary>
	private float mLastBeginX;
	private float mLastBeginY;    // 上一次移动到的正确坐标 以免过沿边走过了头
	
	
	/// <summary>
	/// Tilt in degrees, swing rate in degrees per second, and seconds until the swing limits reset;
	/// all used by UpdateSprite.
	/// </summary>
	float mSpriteRot = 0;
	float mSpriteRotv = 80;
	float mSpriteRotSleept = 0;
	
	public CSpeed mSpeed = new CSpeed();
	
	//////////////////////////////////////////////////////////
	// 沿边走
	bool mMoveToEdgeDest = false;
	/// <summary>
	/// Filled by gArea.GetEdagePos for the instant jump in Update.
	/// </summary>
	Vector3 mEdgeDestPoint;
	bool mMoveClockWise = false;
	/// <summary>
	/// Followed by UpdateMoveOnEdge from index 1; reaching the last point ends the edge walk.
	/// </summary>
	Vector3[] mMoveToEdgeDestPath;
	int mMoveToEdgedestIndex;
	
	
	/// <summary>
	/// Swing limits for the idle rocking; each shrinks by 15% on every reversal on its side.
	/// </summary>
	float rotrightmax = 5f;
	float rotleftmax = -8f;
	
	
	public MySprite()
	{
		
	}
	
	public void ActiveNpcAddTime()
	{
		gDefine.gFightUpUI.ActiveAddTime();
	}
	
	public void ActiveScape()
	{
		gDefine.gFightUpUI.ActiveScape();
	}
	
	/// <summary>
	/// If off the edge, the sprite goes back to the path's first point, and the drawn path and
	/// speed are cleared; in every case it ends idle on the edge with NPC state cleared.
	/// </summary>
	public void Relive()
	{
		if (mIsOnEage == false)
		{
			Vector3 path00 = gDefine.mPath.GetFirstPos();
			// Negative coordinates from GetFirstPos are treated as no first point, so the position
			// is kept.
			if (path00.x >= 0 && path00.y >= 0 &&
			    mIsOnEage == false)
		    {
			    mSpriteObj.transform.position = path00;
			}
			
			gDefine.mPath.ReInit();
		
			gDefine.mGame.ClearPathLine();
		
			mLastBeginX = mSpriteObj.transform.position.x;
			mLastBeginY = mSpriteObj.transform.position.y;
			
			mSpeed.Clear();
		}
		
		gDefine.mShouShi.ReInit(30.0f);

		gDefine.gGamePad.Close();
		
		mCurMoveDir = gDefine.eDir.eDir_null;
		gDefine.gFightUpUI.SetFace(true);
		
		mIsOnEage = true;
		
		
		gDefine.gNpc.ClearState();
		mSpeed.Clear();
	}
	
	/// <summary>
	/// Only one bad state is kept; a new one replaces the old and the speed modifier is recomputed
	/// at once.
	/// </summary>
	public void AddBadState(gDefine.eState s, float t)
	{
		mBadState = s;
		mBadStateTime = t;
		RecalcBadState();
	}
	
	public void AddGoodState(gDefine.eState s, float t)
	{
		mGoodState = s;
		mGoodStateTime = t;
	}
	
	public bool IsOut()
	{
		return false;
	}
	
	/// <summary>
	/// Must run before Update, since every method here reads mSpriteObj's transform; it also
	/// cancels a pending death effect.
	/// </summary>
	public void ReInit(GameObject obj)
    {
     	mSpriteObj = obj;
		
		mSpriteRot = 0;
		mSpriteRotv = 80;
		
		mDieSEDelay = false;
	}
	float mBadStateTime = 0; 		// 负面状态时间
	gDefine.eState mBadState = gDefine.eState.eState_Null;					// 负面状态值
	
	float mGoodStateTime = 0; 		// 正面状态时间
	gDefine.eState mGoodState = gDefine.eState.eState_Null;					// 正面状态值
	
	float mStateAddV = 0;
	
	// 根据状态来重新计算移动速度
	void RecalcBadState()
	{
		// Example: with mBallV 100, slow gives -50, which each movement step adds to
		// mSpeed.GetCurSpeed().
		mStateAddV = 0;
		if (mBadState == gDefine.eState.eState_Bad_Slow)
		{
			mStateAddV = -0.5f * gDefine.mBallV;
		}
	}
	
	void UpdateState()
	{
		// Once the time is negative the state clears, and this repeats every frame until
		// AddBadState sets a new time.
		mBadStateTime -= Time.deltaTime;
		if (mBadStateTime < 0)
		{
			mBadState = gDefine.eState.eState_Null;
			RecalcBadState();
		}
	}
	
	/// <summary>
	/// The defence of the cards in the used slots 1 to 3, added up.
	/// </summary>
	public float GetSpriteAtkDef()				// 获取球的防御力
	{
		float v = 0;
		// Slots are numbered from 1, hence i+1; card ids of 0 or below add nothing even in a used
		// slot.
		for(int i = 0; i < 3; i++)
		{
			CSaveSolt solt = gDefine.gPlayerData.GetSlot(i+1);
			if (solt.used == true && solt.cardid > 0)
			{
				v += gDefine.GetAtkDefFromPassiveCard(solt.cardid);
			}
		}
		
		return v;
	}
	
	void UpdateMoveOnEdge(Command command)
	{
		// Any pending command, such as the Stop queued on mouse release, cancels the walk: the
		// sprite snaps to a grid point and commands sleep 0.5 s.
		if (command.GetCurCommand() != Command.eCommand.eCommand_Null)
		{
			command.ClearCommand();
			
			command.Sleep(0.5f);
			// 使其对准整十数字 
			int cx, cy;
			// Rounds to the nearest grid point. With mPartSize 10 and x 27.8, cx is 2 and the
			// integer remainder 7 exceeds 5, so cx becomes 3 and x snaps to 30; x 25 gives
			// remainder 5 and rounds down to 20.
			cx = (int)(mSpriteObj.transform.position.x/gDefine.mPartSize);
			int cv = (int)mSpriteObj.transform.position.x % (int)gDefine.mPartSize;
			if (cv > gDefine.mPartSize/2)
				cx++;
				
			cy = (int)(mSpriteObj.transform.position.y/gDefine.mPartSize);
			cv = (int)mSpriteObj.transform.position.y % (int)gDefine.mPartSize;
			if (cv > gDefine.mPartSize/2)
				cy++;
			 
		 	// Only the upper bound is clamped, to mPartXNum and mPartYNum cells.
		 	if (cx > gDefine.mPartXNum)
		 		cx = gDefine.mPartXNum;
		 	if (cy > gDefine.mPartYNum)
		 		cy = gDefine.mPartYNum;
			{
				Vector3 newpos = new Vector3(cx*gDefine.mPartSize, cy*gDefine.mPartSize, gDefine.mBallZLvL);
				mSpriteObj.transform.position = newpos;
				
				mLastBeginX = mSpriteObj.transform.position.x;
				mLastBeginY = mSpriteObj.transform.position.y;
				
				mMoveToEdgeDest = false;
			}
			
			return;
		}
		
		// The edge walk runs at three times the speed, and addx is this frame's distance budget.
		// Example: speed 100 at 0.02 s gives 6 units.
		float addx = (mSpeed.GetCurSpeed() + mStateAddV) * Time.deltaTime*3;
		Vector3 curpos = mSpriteObj.transform.position;
	
		// With a budget of 6 and the next point 4 away, the sprite lands on that point and moves
		// the remaining 2 toward the following one.
		while(addx > 0.01f)
		{
			Vector3 nextpos = mMoveToEdgeDestPath[mMoveToEdgedestIndex];
			nextpos.z = gDefine.mBallZLvL;
			float curdist = Vector3.Distance(nextpos, curpos); 
			if (addx < curdist)
			{
				curpos = Vector3.MoveTowards(curpos, nextpos, addx);
				break;
			}
			else
			{
				curpos = nextpos;
				addx -= curdist;
				mMoveToEdgedestIndex ++;
				// Reaching the final point ends the walk and anchors grid stepping there.
				if (mMoveToEdgedestIndex == mMoveToEdgeDestPath.Length)
				{
					mCurMoveDir = gDefine.eDir.eDir_null;
					mMoveToEdgeDest = false;
					
					mLastBeginX = curpos.x;
					mLastBeginY = curpos.y;
					break;
				}
			}
		}
		
		mSpriteObj.transform.position = curpos;
	}
	
	
	public void Update(Command cmd)
	{
		if (gDefine.gGamePause == true)			// 暂停游戏 
			return;
		
		mSpriteObj.transform.position = new Vector3(mSpriteObj.transform.position.x, mSpriteObj.transform.position.y, gDefine.mBallZLvL);
		
		// Speed advances even in edit mode, which returns right after.
		mSpeed.Update(Time.deltaTime);
			
		if (gDefine.gEditMode == true)		// 增加编辑模式
			return;
			
		// While the death effect runs, input and movement are skipped.
		if (mDieSEDelay == true)
		{
			UpdateDieSE();
			return;
		}
	
		// Releasing the mouse during an edge walk queues a Stop, which UpdateMoveOnEdge turns into
		// a grid snap.
		if (mMoveToEdgeDest == true && Input.GetMouseButtonUp(0) == true)
		{
			if (cmd.GetCurCommand() == Command.eCommand.eCommand_Null)
				cmd.AddCommand(Command.eCommand.eCommand_Stop);
		}
		
		// 处理负面状态
		UpdateState();
		UpdateSprite();
		
		
		if (gDefine.mShouShi.IsClick() == true && 
		    cmd.IsSleep() == false &&
		    mIsOnEage == true)			// 点击了屏幕
		{
			// A click while moving on the edge replaces any queued command with Stop; while idle,
			// it starts a jump or an edge walk toward the click.
			if (mCurMoveDir != gDefine.eDir.eDir_null)
			{
				cmd.ClearCommand();
				cmd.AddCommand(Command.eCommand.eCommand_Stop);
			}
			else
			{
				// When IsCanShunYI is true, the sprite jumps to the edge point GetEdagePos
				// returns, but only if that point is at least 20 units away in x and y; the jump
				// then starts the cooldown.
				if (gDefine.gFightUpUI.IsCanShunYI() == true)
				{
					Vector3 clickpos = gDefine.mShouShi.GetClickPos();
					Vector3 worldpos = Camera.main.ScreenToWorldPoint(clickpos);
					if (gDefine.gArea.GetEdagePos(worldpos, ref mEdgeDestPoint, ref mMoveClockWise) == true)
					{
						Vector3 edgePos = mEdgeDestPoint;
						Vector3 csPos = mSpriteObj.transform.position;
						edgePos.z = 0;
						csPos.z = 0;
						if (Vector3.Distance(edgePos, csPos) >= 20f)
						{
							mSpriteObj.transform.position = new Vector3(edgePos.x, edgePos.y, gDefine.mBallZLvL);
							mIsOnEage = true;
							
							mLastBeginX = mSpriteObj.transform.position.x;
							mLastBeginY = mSpriteObj.transform.position.y;
							
							gDefine.gFightUpUI.BeginShunYICoolDown();
						}
						
					}
				}
				else
				{
					// 沿边走
					Vector3 clickpos = gDefine.mShouShi.GetClickPos();
					Vector3 worldpos = Camera.main.ScreenToWorldPoint(clickpos);
					
					Vector3[] path = gDefine.gArea.GetEdagepath(mSpriteObj.transform.position, worldpos);
					if (path != null)
					{
						mMoveToEdgeDest = true;
						mMoveToEdgeDestPath = path;
						mMoveToEdgedestIndex = 1;
					}
				}
			}
		}
		
		
		// NPC collision is checked only off the edge and outside an edge walk.
		if (mMoveToEdgeDest == false && mIsOnEage == false)
		{
			CNpc teststate = gDefine.gNpc.CheckBallPos(mSpriteObj.transform.position);
			if (teststate != null)
			{
				// The sprite will reappear at the path's first point, which CalcCommand records
				// where it left the edge.
				Vector3 path00 = gDefine.mPath.GetFirstPos();
				if (path00.x >= 0 && path00.y >= 0)
			    {
					mDieSEPos = path00;
				}
				else
				{
					mDieSEPos = mSpriteObj.transform.position;
				}
				
				mDieSEDelay = true;
				mDieSETime = 0.8f;
				
				Vector3 showPos = mSpriteObj.transform.position;
				showPos.y += 16;
				gDefine.gSE.CreateImageSe(null, showPos, gDefine.gDiedSEImage, true, false, 1, 4);
				
				
				gDefine.mPath.ReInit();				// 撞上怪物 重制绘制的线的路径 
		
				gDefine.mGame.ClearPathLine();		// 隐藏绘制的线
				
				mCurMoveDir = gDefine.eDir.eDir_null;			// 球也停掉
				
				
				// The time lost is the NPC's atk minus the card defence, but never below 1.
				// Example: atk 5 against defence 2 costs 3, and atk 2 against defence 4 is raised
				// to 1.
				float v = teststate.refRes.atk;
				v -= GetSpriteAtkDef();
				if (v < 1)
					v = 1;
				
				gDefine.gFightUpUI.AddTimeAdd(-v);
				
				mCurMoveDir = gDefine.eDir.eDir_null;
				gDefine.gFightUpUI.SetFace(false);
				
				
				gDefine.gNpc.ClearState();
				
				mIsOnEage = true;			// 防止触发沿边走
				
				// 显示扣了多少时间
				Vector3 topos = gDefine.GetDingZi00UIPos();
				
				// The shown number is truncated, so 2.7 appears as 2.
				gDefine.gUIManager.AddTipEX("-"+((int)v).ToString()+"秒", topos.x, topos.y, 1, 0.5f,0.5f,0.5f);
				
				gDefine.mShouShi.ReInit(30.0f);					// 撞上怪之后短时间不接受命令 
				
				gDefine.gGamePad.Close();
			
				return;
			}
		}
		
		// Only one movement mode runs per frame: following an edge path, handling a command while
		// idle, or stepping by grid.
		if (mMoveToEdgeDest == true)
		{
			UpdateMoveOnEdge(cmd);
		}
		else if (mCurMoveDir == gDefine.eDir.eDir_null)
		{
			CalcCommand(cmd);
		}
		else		// 也不是转动的状态 
		{
			// On the edge, Stop snaps to the grid as UpdateMoveOnEdge does; off the edge, Stop
			// waits in the stepping loop until the next grid point.
			if (mIsOnEage == true && mCurMoveDir != gDefine.eDir.eDir_null)			// 沿边放弃 （伪命令）
			{
				if (cmd.GetCurCommand() == Command.eCommand.eCommand_Stop)
				{
					cmd.ClearCommand();
					cmd.Sleep(0.5f);
					// 使其对准整十数字 
					int cx, cy;
					cx = (int)(mSpriteObj.transform.position.x/gDefine.mPartSize);
					int cv = (int)mSpriteObj.transform.position.x % (int)gDefine.mPartSize;
					if (cv > gDefine.mPartSize/2)
						cx++;
						
					cy = (int)(mSpriteObj.transform.position.y/gDefine.mPartSize);
					cv = (int)mSpriteObj.transform.position.y % (int)gDefine.mPartSize;
					if (cv > gDefine.mPartSize/2)
						cy++;
					
					if (cx > gDefine.mPartXNum)
						cx = gDefine.mPartXNum;
					if (cy > gDefine.mPartYNum)
						cy = gDefine.mPartYNum;
					{
						Vector3 newpos = new Vector3(cx*gDefine.mPartSize, cy*gDefine.mPartSize, gDefine.mBallZLvL);
						mSpriteObj.transform.position = newpos;
						
						mLastBeginX = mSpriteObj.transform.position.x;
						mLastBeginY = mSpriteObj.transform.position.y;
						
						mMoveToEdgeDest = false;
						
						mCurMoveDir = gDefine.eDir.eDir_null;
					}
					
					return;
				}
			}
			
			// Off the edge the sprite moves at base speed, and on the edge at 2.5 times that.
			float addx = (mSpeed.GetCurSpeed() + mStateAddV) * Time.deltaTime;
			
			// 点击沿边走之后提高沿边走速度
			if (mMoveToEdgeDest == true || mIsOnEage == true)
			{
				addx = (mSpeed.GetCurSpeed() + mStateAddV) * Time.deltaTime * 2.5f;
			}
			
			Vector3 topos = new Vector3();
			float curdist = 1;
			
			// Spends the budget one grid cell at a time. On reaching the target point, the checks
			// below run and re-anchor there, so the next pass aims one cell further.
			while(addx > 0.01f)
			{
				GetNextPos(ref topos);
				// When the next cell is blocked, the sprite stays put this frame and only a
				// pending command can change its direction.
				if (gDefine.gBlock.IsSpriteCanMoveTo(topos) == false)
				{
					CalcCommand(cmd);
					return;
				}
				
				Vector3 curpos = mSpriteObj.transform.position;
				curpos.z = gDefine.mBallZLvL;
				if (Vector3.Distance(topos, curpos) < 0.0001f)
				{
					{
						// Crossing its own line is handled like an NPC hit but costs no time;
						// gNpc.KillAllFollower also runs.
						if (gDefine.mPath.IsTouchSelf(curpos) == true)		// 碰撞到自己的线 
						{
							Vector3 path00 = gDefine.mPath.GetFirstPos();
							if (path00.x >= 0 && path00.y >= 0)
							{
								mDieSEPos = path00;
							}
							else
							{
								mDieSEPos = curpos;
							}
							
							mDieSEDelay = true;
							mDieSETime = 0.8f;
							
							Vector3 showPos = curpos;
							showPos.y += 16;
							gDefine.gSE.CreateImageSe(null, showPos, gDefine.gDiedSEImage, true, false, 1, 4);
							
							gDefine.mPath.ReInit();				// 重制绘制的线的路径 
		
							gDefine.mGame.ClearPathLine();		// 隐藏绘制的线
							mCurMoveDir = gDefine.eDir.eDir_null;
							gDefine.gFightUpUI.SetFace(false);
							
							mIsOnEage = true;
							
							gDefine.gNpc.KillAllFollower();
							
							gDefine.gNpc.ClearState();
							
							Vector3 topos00 = gDefine.GetDingZi00UIPos();
				
							gDefine.gUIManager.AddTipEX("碰撞自身轨迹", topos00.x, topos00.y, 1, 0.5f,0.5f,0.5f);
							
							gDefine.mShouShi.ReInit(30.0f);					// 碰撞之后短时间不接受命令 
							
							gDefine.gGamePad.Close();
							
							break;
						}
						else if (mIsOnEage == false)
						{
							// Off the edge, Stop only takes effect at a grid point, and it also
							// sets mSpeed.mForce0.
							if (cmd.GetCurCommand() == Command.eCommand.eCommand_Stop)
							{
								cmd.ClearCommand();
								mSpeed.mForce0 = true;
								mCurMoveDir = gDefine.eDir.eDir_null;
							}
							
							// Touching the edge closes the path. If CheckPathBeginEnd reports an
							// enclosure, the area is recalculated, and the sprite moves to a near
							// edge point if its spot is no longer on the edge.
							if (gDefine.gArea.IsPointOnEdage(topos) == true)
							{
								mSpriteObj.transform.position = topos;
								
								gDefine.mPath.Add(topos);
								gDefine.mGame.ReClcPathObj();
							
								// 判断是不是包围了怪
								if (gDefine.mPath.CheckPathBeginEnd() == true)
								{
									gDefine.gArea.CalcResult();
									gDefine.mGame.ReCalcBodyEX();
									gDefine.gArea.ReCalcAll();
									
									gDefine.mGame.CheckFrame();
									
									if (gDefine.gArea.IsPointOnEdage(topos) == false)
									{
										Vector3 nearpos = gDefine.gArea.GetNearEdagePos(topos);
										topos = nearpos;
										mSpriteObj.transform.position = nearpos;
									}
								}
								
								
								gDefine.mPath.ReInit();
		
								gDefine.mGame.ClearPathLine();
								mIsOnEage = true;
								mCurMoveDir = gDefine.eDir.eDir_null;
								
								mLastBeginX = topos.x;
								mLastBeginY = topos.y;
						
								gDefine.gFightUpUI.SetFace(true);
								
								gDefine.gNpc.ClearState();
								
								gDefine.mShouShi.ReInit(30.0f);					// 回到沿边走状态之后短时间不接受命令 
								
								gDefine.gGamePad.Close();
					
								break;
							}
							
							// Still off the edge: the sprite takes any queued turn at this grid
							// point and anchors its next step here.
							CalcCommand(cmd);
							
							mLastBeginX = topos.x;
							mLastBeginY = topos.y;
						}
						else if (mIsOnEage == true)
						{
							// On the edge, the sprite stops at a grid point whose next cell would
							// leave the edge.
							CalcCommand(cmd);
							
							mLastBeginX = topos.x;
							mLastBeginY = topos.y;
							
							if (IsCanMoveOn() == false)
							{
								mCurMoveDir = gDefine.eDir.eDir_null;
								break;
							}
						}
					}
					
					// A death, a stop or a blocked edge cleared the direction, so no more steps
					// run this frame.
					if (mCurMoveDir == gDefine.eDir.eDir_null)
						break;
				}
				
				// addx shrinks by the distance actually covered; it stays unchanged on the pass
				// that only re-anchors.
				Vector3 newPos = Vector3.MoveTowards(curpos, topos, addx);
				curdist = Vector3.Distance(curpos, newPos);
				mSpriteObj.transform.position = newPos;
				addx -= curdist;
			}
			
			gDefine.mGame.ChangePathLineCurPos();
		}
	}
	
	
	bool mDieSEDelay = false;
	float mDieSETime = 0.8f;							// 死亡效果中
	Vector3 mDieSEPos;
	
	/// <summary>
	/// Until the 0.8 s runs out, the sprite only rocks with forced rotation. Afterwards the game is
	/// unpaused and the sprite is placed at mDieSEPos and re-anchored, with speed, direction and
	/// queued commands cleared.
	/// </summary>
	public void UpdateDieSE()
	{
		mDieSETime -= Time.deltaTime;
		if (mDieSETime < 0)
		{
			gDefine.gGamePause = false;
			
			// 恢复位置
			mDieSEDelay = false;
			mSpriteObj.transform.position = mDieSEPos;
			Vector3 showPos = mSpriteObj.transform.position;
			showPos.y += 16;
			gDefine.gSE.CreateImageSe(null, showPos, gDefine.gBrowSEImage, true, false, 1, 4);
		
			mLastBeginX = mSpriteObj.transform.position.x;
			mLastBeginY = mSpriteObj.transform.position.y;
			
			mSpeed.Clear();
			
			mCurMoveDir = gDefine.eDir.eDir_null;
			
			gDefine.mShouShi.ReInit(30.0f);					// 回到沿边走状态之后短时间不接受命令 
			
			gDefine.mGame.mCommand.ClearCommand();
	
			return;
		}
			
		UpdateSprite(true);
	}
	
	/// <summary>
	/// True only on the edge, and only when the next grid point in the current direction is still
	/// on the edge.
	/// </summary>
	public bool IsCanMoveOn()
	{
		if (mIsOnEage == true)
		{
			Vector3 topos = new Vector3();
			GetNextPos(ref topos);
			
			if (gDefine.gArea.IsPointOnEdage(topos) == true)
			{
				return true;
			}
			
			return false;
		}
		
		return false;
	}
	
	/// <summary>
	/// Places the sprite at p, idle on the edge, with grid stepping anchored there.
	/// </summary>
	public void ResetBeginPos(Vector3 p)
	{
		p.z = gDefine.mBallZLvL;
		mSpriteObj.transform.position = p;
		mCurMoveDir = gDefine.eDir.eDir_null;
		
		mIsOnEage = true;
		mLastBeginX = mSpriteObj.transform.position.x;
		mLastBeginY = mSpriteObj.transform.position.y;
	}

	/// <summary>
	/// One cell from the anchor in mCurMoveDir; eDir_null returns the anchor itself. Example:
	/// anchor (30,40) with size 10 moving up gives (30,50).
	/// </summary>
	void GetNextPos(ref Vector3 nextpos)
	{
		nextpos.x = mLastBeginX;
		nextpos.y = mLastBeginY;
		nextpos.z = gDefine.mBallZLvL;
		
		// 计算path的第二个点的位置 
		if (mCurMoveDir == gDefine.eDir.eDir_down)
		{
			nextpos.y -= gDefine.mPartSize;
		}
		else if (mCurMoveDir == gDefine.eDir.eDir_up)
		{
			nextpos.y += gDefine.mPartSize;
		}
		else if (mCurMoveDir == gDefine.eDir.eDir_left)
		{
			nextpos.x -= gDefine.mPartSize;
		}
		else if (mCurMoveDir == gDefine.eDir.eDir_right)
		{
			nextpos.x += gDefine.mPartSize;
		}
	}
	
	void CalcCommand(Command cmd)
	{
		// With a command pending, every path below ends by clearing it.
		if (cmd.GetCurCommand() == Command.eCommand.eCommand_Null)
			return;
		
		{
			if (mIsOnEage == true)
			{
				if (cmd.GetCurCommand() == Command.eCommand.eCommand_Stop)
				{
					mCurMoveDir = gDefine.eDir.eDir_null;
				}
				else
				{
					// IsCommandWork decides whether the move is allowed and can set mIsOnEage to
					// false; leaving the edge starts a new path at the current position.
					if (gDefine.gArea.IsCommandWork(mSpriteObj.transform.position, cmd.GetCurCommand(), ref mIsOnEage) == true)
					{
						if (mIsOnEage == false)
						{
							gDefine.mPath.ReInit();

							gDefine.mPath.Add(mSpriteObj.transform.position);
							gDefine.mGame.ReClcPathObj();
						}
						
					
						if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveDown)
						{
							mCurMoveDir = gDefine.eDir.eDir_down;
						}
						else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveUp)
						{
							mCurMoveDir = gDefine.eDir.eDir_up;
						}
						else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveLeft)
						{
							mCurMoveDir = gDefine.eDir.eDir_left;
						}
						else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveRight)
						{
							mCurMoveDir = gDefine.eDir.eDir_right;
						}
						
						
						// 测试前方有墙体则不允许再移动
						Vector3 topos = new Vector3();
						GetNextPos(ref topos);
							
						// If the first cell off the edge is blocked, leaving is cancelled and the
						// sprite stays on the edge, idle.
						if (mIsOnEage == false && gDefine.gBlock.IsSpriteCanMoveTo(topos) == false)
						{
							mIsOnEage = true;
							gDefine.mGame.ClearPathLine();
							mCurMoveDir = gDefine.eDir.eDir_null;
						} 
				     }
				     else
				     {
				     	mCurMoveDir = gDefine.eDir.eDir_null;
				     }
				}
			}
			else if (cmd.GetCurCommand() != Command.eCommand.eCommand_Null)
			{
				// Off the edge, a right-angle turn records the current position as a path corner;
				// reversing or keeping the axis records none. Example: moving right then up adds a
				// corner, while moving right then left does not.
				bool notdraw00 = false;
				if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveDown)
				{
					if (mCurMoveDir != gDefine.eDir.eDir_down && mCurMoveDir != gDefine.eDir.eDir_up)
					{
						notdraw00 = true;
					}
					mCurMoveDir = gDefine.eDir.eDir_down;
				}
				else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveUp)
				{
					if (mCurMoveDir != gDefine.eDir.eDir_down && mCurMoveDir != gDefine.eDir.eDir_up)
					{
						notdraw00 = true;
					}
					mCurMoveDir = gDefine.eDir.eDir_up;
				}
				else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveLeft)
				{
					if (mCurMoveDir != gDefine.eDir.eDir_right && mCurMoveDir != gDefine.eDir.eDir_left)
					{
						notdraw00 = true;
					}
					mCurMoveDir = gDefine.eDir.eDir_left;
				}
				else if (cmd.GetCurCommand() == Command.eCommand.eCommand_MoveRight)
				{
					if (mCurMoveDir != gDefine.eDir.eDir_right && mCurMoveDir != gDefine.eDir.eDir_left)
					{
						notdraw00 = true;
					}
					mCurMoveDir = gDefine.eDir.eDir_right;
				}
				
				
				if (notdraw00 == true)
				{
					gDefine.mPath.Add(mSpriteObj.transform.position);
					gDefine.mGame.ReClcPathObj();
				}
			}
		}
		
		cmd.ClearCommand();
	}
	
	/// <summary>
	/// Holds the tilt at 14 degrees while moving. Otherwise it swings between the limits until one
	/// comes within 3 degrees of zero, then settles at 0. Example: the right limit goes 5, 4.25,
	/// 3.61, 3.07, 2.61.
	/// </summary>
	void UpdateSprite(bool forcerot = false)
	{
		mSpriteRotSleept -= Time.deltaTime;
		if (mSpriteRotSleept <= 0)
		{
			// Random.Range with ints excludes the maximum, so the limits reset every 6 to 9
			// seconds and the rocking restarts.
			mSpriteRotSleept = Random.Range(6, 10);
			rotrightmax = 5f;
			rotleftmax = -8f;
		}
		
		// During the death effect, a settled swing restarts at once.
		if (forcerot == true)
		{
			if (rotrightmax < 3 || rotleftmax > -3)
			{
				if (mSpriteRot < 0.5f)
				{
					rotrightmax = 5f;
					rotleftmax = -8f;
				}
			}
		}
	
		if (mCurMoveDir != gDefine.eDir.eDir_null || mMoveToEdgeDest == true)
		{
			mSpriteRot = 14f;
		}
		else if ((rotrightmax < 3 || rotleftmax > -3) && mSpriteRot < 0.5f)
		{
			mSpriteRot = 0;
		}
		else
		{
			if (mSpriteRotv > 0 && mSpriteRot > rotrightmax)
			{
				mSpriteRotv = -mSpriteRotv;
				rotrightmax *= 0.85f;
			}
			else if (mSpriteRotv < 0 && mSpriteRot < rotleftmax)
			{
				mSpriteRotv = -mSpriteRotv;
				rotleftmax *= 0.85f;
			}
			
			
			mSpriteRot += mSpriteRotv * Time.deltaTime;
		}
		
		mSpriteObj.transform.rotation = new Quaternion(0,0,0,0);
		mSpriteObj.transform.Rotate(Vector3.back,mSpriteRot,Space.Self);  
	}
}

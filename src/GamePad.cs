/*
 * Shows an on-screen directional pad and turns the pointer position into movement commands. Init
 * creates the pad and handle objects on first use. Begin places the pad near a touch point and
 * shows it, and Close hides both objects. Update measures the pointer's distance and angle from
 * the pad center in world space, issues Stop, Up, Down, Left or Right to a Command, and rotates
 * the pad to match.
 */
using UnityEngine;

public class GamePad
{

	GameObject padObj;
	GameObject handleObj;
	Vector3 mCenterPos = new Vector3 ();
	gDefine.eDir mCurDir;

	public GamePad ()
	{
	
	}

	public void Init ()
	{
		if (padObj == null) {
			Vector3 v = new Vector3 (0, 0, 0);
			// s is the world-space width covered by 256 screen pixels, so the pad's size follows
			// the camera's scale.
			Vector3 lp1 = Camera.main.ScreenToWorldPoint (v);
			Vector3 v2 = new Vector3(256, 256, 0); 
			Vector3 lp2 = Camera.main.ScreenToWorldPoint (v2);
            float s=Mathf.Abs (lp2.x-lp1.x);

			Texture tex = (Texture)Resources.Load ("tex/ui_pb_key_002", typeof(Texture));
			// The pad is sized s by s here and then scaled by 1.5, while the handle is half that
			// base size.
			padObj = gDefine.mObjManager.GetObj (tex, tex.GetHashCode (), 0.5f, 0.5f);
			gDefine.SetObjTexUV (padObj, new Vector2 (s, s), new Rect (0, 0, 1, 1), 0, false, 0.5f, 0.5f);
			padObj.renderer.sharedMaterial.mainTexture = tex;
			padObj.renderer.enabled = false;
			padObj.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
			
			tex = (Texture)Resources.Load ("tex/ui_pb_key_003", typeof(Texture));
            handleObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
            gDefine.SetObjTexUV(handleObj, new Vector2(s *0.5f,s *0.5f), new Rect(0, 0, 1, 1), 0, false, 0.5f, 0.5f);
			handleObj.renderer.sharedMaterial.mainTexture = tex;
			handleObj.renderer.enabled = false;		
		}
	}

	public void Begin (gDefine.eDir dir, Vector3 pos)
	{
		Init ();
		gDefine.eDir fixdir = dir;	
		Vector3 v = new Vector3 (0, 0, 0);
		Vector3 lp1 = Camera.main.ScreenToWorldPoint (v);
		Vector3 v2 = new Vector3(256, 256, 0); 
		Vector3 lp2 = Camera.main.ScreenToWorldPoint (v2);
        // The 1.5 factor matches the pad's local scale, so the offsets below are fractions of the
        // pad's visible size.
        float s=Mathf.Abs (lp2.x-lp1.x)*1.5f;

		Vector3 lp = Camera.main.ScreenToWorldPoint (pos);
		// The pad center is shifted 0.3 of its size away from the given direction, so the touch
		// point already lies on that direction's side of the pad.
		if (dir == gDefine.eDir.eDir_up) {
			Vector3 mp = lp;
			mp.y -= s*0.3f;
			mp.z = gDefine.mPadZLvL;
			padObj.transform.position = mp;
			padObj.renderer.enabled = true;			
			mCenterPos = mp;
		} else if (dir == gDefine.eDir.eDir_down) {
			Vector3 mp = lp;
			mp.y += s*0.3f;
			mp.z = gDefine.mPadZLvL;
			padObj.transform.position = mp;
			padObj.renderer.enabled = true;
			mCenterPos = mp;
		} else if (dir == gDefine.eDir.eDir_left) {
			Vector3 mp = lp;
			mp.x += s*0.3f;
			mp.z = gDefine.mPadZLvL;
			padObj.transform.position = mp;
			padObj.renderer.enabled = true;			
			mCenterPos = mp;
		} else if (dir == gDefine.eDir.eDir_right) {
			Vector3 mp = lp;
			mp.x -= s*0.3f;
			mp.z = gDefine.mPadZLvL;
			padObj.transform.position = mp;
			padObj.renderer.enabled = true;
			mCenterPos = mp;
		} else {
			Vector3 mp = lp;
			mp.z = gDefine.mPadZLvL;
			padObj.transform.position = mp;
			padObj.renderer.enabled = true;
			mCenterPos = mp;
		}
	}

	public void Close ()
	{
		// The handle exists only when the pad does, since Init creates them together.
		if (padObj != null) {
			padObj.renderer.enabled = false;
			handleObj.renderer.enabled = false;
		}
	}

	public void Update (Command cmd)
	{
		if (cmd == null)
			return;
		Vector3 v = Input.mousePosition;
		Vector3 p = Camera.main.ScreenToWorldPoint (v);
		// Using the pad's z makes the distance checks planar.
		p.z = mCenterPos.z;
		// Within 30 units of the center the result is Stop; between 30 and 192 units it is a
		// direction; beyond 192 no command is added.
		if (Vector3.Distance (p, mCenterPos) <= 30) {
			cmd.AddCommand (Command.eCommand.eCommand_Stop);
		} else if (Vector3.Distance (p, mCenterPos) <= 192) {
			Vector3 d0 = new Vector3 (0, 1, 0);
			Vector3 d1 = p - mCenterPos;
			d1.Normalize ();
			// The angle is measured from straight up. Up covers 0 to 45 degrees and Down covers
			// 135 to 180; the remaining sides are split by the sign of x. For example, d1 = (0.8,
			// 0.6) gives about 53 degrees and therefore Right.
			float angle = Vector3.Angle (d0, d1);
			if (angle <= 45) {
				cmd.AddCommand (Command.eCommand.eCommand_MoveUp);
                // Resetting the rotation before Rotate keeps the turn absolute rather than
                // accumulated across frames. Every direction also clears the player sprite's
                // mForce0 flag.
                padObj.transform.rotation = new Quaternion();
				padObj.transform.Rotate (Vector3.back, 0, Space.World);
                gDefine.mGame.mSprite.mSpeed.mForce0 = false;
			} else if (angle >= 135) {
				cmd.AddCommand (Command.eCommand.eCommand_MoveDown);
                padObj.transform.rotation = new Quaternion();
				padObj.transform.Rotate (Vector3.back, 180, Space.World);
                gDefine.mGame.mSprite.mSpeed.mForce0 = false;
			}
			else if (d1.x < 0) {
				cmd.AddCommand (Command.eCommand.eCommand_MoveLeft);
                padObj.transform.rotation = new Quaternion();
				padObj.transform.Rotate (Vector3.back, 270, Space.World);
                gDefine.mGame.mSprite.mSpeed.mForce0 = false;
			} else {
				cmd.AddCommand (Command.eCommand.eCommand_MoveRight);
                padObj.transform.rotation = new Quaternion();
				padObj.transform.Rotate (Vector3.back, 90, Space.World);
                gDefine.mGame.mSprite.mSpeed.mForce0 = false;
			}
		}
	}

}

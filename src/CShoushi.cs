/*
 * Turns left-button mouse or touch input into swipe directions, taps and a long-press gamepad
 * mode. Update must be called once per frame. After an optional sleep, it either forwards
 * everything to the shared gamepad while that mode is on, or tracks a press. While a press is
 * held, CheckShouShi measures how far the pointer has moved from its start point, and Update adds
 * a move command for the detected direction every frame. Holding longer than one second starts
 * gamepad mode in the last direction. A short, nearly still release is recorded as a click that
 * lasts until the next processed Update.
 */
using Mono.Xml;
using UnityEngine;
using System;
using System.Security;
using System.Runtime.Versioning;
using System.Configuration.Assemblies;
/// <summary>
/// 手势类
/// </summary>
public class CShoushi
{
    // ------------------ PUBLIC METHODS ------------------
    public string GetLastShouShiStr()
    {
        if (mLastShouShi == eShouShi.eShouShi_Left)
        {
            return "Left";
        }
        if (mLastShouShi == eShouShi.eShouShi_Right)
        {
            return "Right";
        }
        if (mLastShouShi == eShouShi.eShouShi_Up)
        {
            return "Up";
        }
        if (mLastShouShi == eShouShi.eShouShi_Down)
        {
            return "Down";
        }
        return "Null";
    }
    /// <summary>
    /// Update ignores all input until t seconds of frame time have passed. No other state is reset.
    /// </summary>
    public void Sleep(float t = 1)
    {
        sleep = t;
    }
    public Vector3 GetClickPos()
    {
        return mClickPos;
    }

    public bool IsClick()
    {
        return mIsClick;
    }

    public void ClearClick()
    {
        mIsClick = false;
    }

    /// <summary>
    /// The default swipe threshold is 30 pixels. Gesture and press state are cleared, but sleep and
    /// the forbidden area are kept.
    /// </summary>
    public void ReInit(float l = 30)
    {
        mCurShouShi = eShouShi.eShouShi_Null;
        mLastShouShi = eShouShi.eShouShi_Null;
        mIsClick = false;
        mMouseDown = false;
        len = l;
        mAdvOper = false;
        mMouseDownLasttime = 0;
    }

    public eShouShi GetShouShi()
    {
        return mCurShouShi;
    }

    public eShouShi GetLastShouShi()
    {
        return mLastShouShi;
    }

    public void Close()
    {
    }
    public void Update(Command command)
    {
        // sleep keeps decreasing below zero, and a later Sleep call replaces it.
        sleep -= Time.deltaTime;
        if (sleep > 0)
        {
            return;
        }
        // The click flag is cleared at the start of every processed frame, so it can be read only
        // until the next Update.
        mIsClick = false;
        // In gamepad mode the gamepad gets all input. Releasing the button closes it, and ReInit
        // restores the default threshold and forgets the last direction.
        if (mAdvOper)
        {
            gDefine.gGamePad.Update(command);
            if (Input.GetMouseButtonUp(0))
            {
                gDefine.gGamePad.Close();
                ReInit();
            }
            return;
        }



        if (mMouseDown)
        {
            mMouseDownLasttime += Time.deltaTime;
        }
        if (Input.GetMouseButtonDown(0))
        {
            if (gDefine.mGame.mIsInGame)
            {
                // Input.mousePosition counts y from the bottom. This converts it to distance from
                // the top, so presses inside 1.68 times the height of the top fight UI are ignored
                // during a game.
                float h = Screen.height - Input.mousePosition.y;
                if (h < (gDefine.gFightUpUI.mNode.mCurRect.height * 1.68f))
                {
                    return;
                }
            }
            // The forbidden area uses the same top-origin coordinates. Its default is a 1×1 rect
            // at the corner.
            float y = Screen.height - Input.mousePosition.y;
            if (mForbidArea.Contains(new Vector3(Input.mousePosition.x, y, 0)))
            {
                return;
            }
            mMouseDown = true;
            mMouseDownBeginPos = Input.mousePosition;
            mMouseDownLasttime = 0;
            mShouShiMouseBeginPos = Input.mousePosition;
        }

        if (mMouseDown)
        {
            // The hold time was already added above, so a press held past one second switches to
            // gamepad mode once. The gamepad starts in the last swipe direction, or null if there
            // was none.
            if (mMouseDownLasttime > 1 && !mAdvOper)
            {
                mAdvOper = true;
                mAdvClearT = 0;
                mShouShiMouseBeginPos = Input.mousePosition;
                gDefine.eDir dir;
                if (mLastShouShi == eShouShi.eShouShi_Down)
                {
                    dir = gDefine.eDir.eDir_down;
                }
                else if (mLastShouShi == eShouShi.eShouShi_Up)
                {
                    dir = gDefine.eDir.eDir_up;
                }
                else if (mLastShouShi == eShouShi.eShouShi_Left)
                {
                    dir = gDefine.eDir.eDir_left;
                }
                else if (mLastShouShi == eShouShi.eShouShi_Right)
                {
                    dir = gDefine.eDir.eDir_right;
                }
                else
                {
                    dir = gDefine.eDir.eDir_null;
                }
                gDefine.gGamePad.Begin(dir, Input.mousePosition);
            }
            CheckShouShi();
            // This runs every frame the button is held, so the command repeats while the pointer
            // stays past the threshold. CheckShouShi sets the direction back to null once the
            // drift drops below it.
            if (command != null)
            {
                if (mLastShouShi == eShouShi.eShouShi_Down)
                {
                    command.AddCommand(Command.eCommand.eCommand_MoveDown);
                }
                else if (mLastShouShi == eShouShi.eShouShi_Up)
                {
                    command.AddCommand(Command.eCommand.eCommand_MoveUp);
                }
                else if (mLastShouShi == eShouShi.eShouShi_Left)
                {
                    command.AddCommand(Command.eCommand.eCommand_MoveLeft);
                }
                else if (mLastShouShi == eShouShi.eShouShi_Right)
                {
                    command.AddCommand(Command.eCommand.eCommand_MoveRight);
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (mMouseDown)
            {
                mMouseDown = false;
                Vector3 mousePos = Input.mousePosition;
                // A click needs under 16 pixels of movement on each axis and a release within 0.55
                // seconds. A press at (100,100) released at (110,95) after 0.3 s counts.
                if (Mathf.Abs(mousePos.x - mMouseDownBeginPos.x) < mClickMaxSize &&
                    Mathf.Abs(mousePos.y - mMouseDownBeginPos.y) < mClickMaxSize && mMouseDownLasttime < mClickLasttime)
                {
                    mIsClick = true;
                    mClickPos = Input.mousePosition;
                }
            }
            mAdvOper = false;

        }
    }

    //-------------------- PRIVATE  -----------------------
    private bool mIsClick;
    private Vector3 mClickPos;
    /// <summary>
    /// This is the longest press, in seconds, that still counts as a click.
    /// </summary>
    public float mClickLasttime = 0.55f;
    /// <summary>
    /// This is the largest movement, in pixels on each axis, that still counts as a click.
    /// </summary>
    public float mClickMaxSize = 16f;
    public Rect mForbidArea = new Rect(0, 0, 1, 1);
    private Vector3 mMouseDownBeginPos = new Vector3();
    private Vector3 mCurMousePos = new Vector3();
    /// <summary>
    /// The swipe threshold in pixels. It stays 0 until ReInit runs, so until then any movement
    /// along a dominant axis counts as a swipe.
    /// </summary>
    public float len = 0.0f;
    public float sleep = 0.0f;
    private eShouShi mCurShouShi = eShouShi.eShouShi_Null;
    private eShouShi mLastShouShi = eShouShi.eShouShi_Null;
    private Vector3 mShouShiMouseBeginPos = new Vector3();
    private float mShouShiLastTime = 0.0f;
    private bool mMouseDown = false;
    /// <summary>
    /// Seconds the current press has been held. It is reset on each new press.
    /// </summary>
    private float mMouseDownLasttime = 0;
    public bool mAdvOper = false;
    private float mAdvClearT = 0;
    public bool mIsUseAdv;

    /// <summary>
    /// 手势方向
    /// </summary>
    public enum eShouShi
    {
        eShouShi_Null,
        eShouShi_Left,
        eShouShi_Right,
        eShouShi_Up,
        eShouShi_Down,
    };

    void CheckShouShi()
    {
        // The dominant axis must exceed the threshold and be more than 1.1 times the other axis.
        // With threshold 30, dx=40 and dy=20 gives Left or Right, while dx=32 and dy=30 gives null
        // because 32 is under 33. In gamepad mode the threshold is 4 and the start point moves to
        // the pointer after each detection, so each further step is measured from there.
        Vector3 curMousePos = Input.mousePosition;
        float x = Mathf.Abs(curMousePos.x - mShouShiMouseBeginPos.x);
        float y = Mathf.Abs(curMousePos.y - mShouShiMouseBeginPos.y);
        eShouShi shou = eShouShi.eShouShi_Null;
        float lenNow = len;
        if (mAdvOper)
        {
            lenNow = 4;
        }
        if (x > lenNow && x > y * 1.1f)
        {
            if (curMousePos.x < mShouShiMouseBeginPos.x)
            {
                shou = eShouShi.eShouShi_Left;
                if (mAdvOper)
                {
                    mShouShiMouseBeginPos = curMousePos;
                }
            }
            else if (curMousePos.x > mShouShiMouseBeginPos.x)
            {
                shou = eShouShi.eShouShi_Right;
                if (mAdvOper)
                {
                    mShouShiMouseBeginPos = curMousePos;
                }
            }
        }
        else if (y > lenNow && y > x * 1.1f)
        {
            if (curMousePos.y > mShouShiMouseBeginPos.y)
            {
                shou = eShouShi.eShouShi_Up;
                if (mAdvOper)
                {
                    mShouShiMouseBeginPos = curMousePos;
                }
            }
            else if (curMousePos.y < mShouShiMouseBeginPos.y)
            {
                shou = eShouShi.eShouShi_Down;
                if (mAdvOper)
                {
                    mShouShiMouseBeginPos = curMousePos;
                }
            }
        }
        if (mLastShouShi != shou)
        {
            mLastShouShi = shou;
        }
    }
}

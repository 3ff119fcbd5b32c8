/*
 * Decides which touch, mouse or keyboard pointer steers the character and which steers the camera.
 * InputManager asks a TouchLogic to judge a new point's usage, claim a finger for that usage, look
 * up a finger's usage each frame, and free it on release; usages and finger IDs are plain ints
 * from the constant classes. Each mode keeps its own finger slots, and on a mode change the old
 * slots pass through GetUsageList to the new mode's Initial, which keeps those it accepts and
 * hands the rest to ReleaseFingerFunc.
 */
using UnityEngine;
/// <summary>
/// 多點操作的應用，記錄此次使用操作的功能
/// </summary>
public class TouchUsageFlag
{
	/// <summary>
	/// NONE also serves as the rejected or not-tracked result of every TouchLogic query.
	/// </summary>
	public const int NONE = 0;
	public const int ROLE_CTRL = 1;	//控制角色移動方向之用途
	public const int CAMERA_CTRL = 2;   //控制攝影機方向的用途
}
/// <summary>
/// 多點操作的應用，記錄手指ID的內容
/// </summary>
public class TouchFingerData
{
	/// <summary>
	/// Negative IDs for the editor mouse and keyboard pointers; UNUSED marks an empty slot.
	/// </summary>
	public const int MOUSE = -1;
	public const int KEY = -2;
	public const int UNUSED = -3;
}

public class TouchUsageData
{
	public int FingerID { get; set; }
	public int Usage { get; set; }
}
/// <summary>
/// 有關多點操作的邏輯執行
/// </summary>
public class TouchLogic
{
	/// <summary>
	/// InputManager sets both callbacks before calling Initial; with CheckUiTouchFunc null,
	/// Standard and Sniper reject every claim.
	/// </summary>
	public delegate bool CheckUiTouchMethod(int _fingerID);
	public CheckUiTouchMethod CheckUiTouchFunc;

	public delegate void ReleaseFingerMethod(int _usage, int _fingerID);
	public ReleaseFingerMethod ReleaseFingerFunc;

	/// <summary>
	/// Base behaviour: every query reports NONE and nothing is tracked.
	/// </summary>
	public virtual void Initial(TouchUsageData[] _usageList) { }
	public virtual int JudgeUsage(Vector2 _mousePt) { return TouchUsageFlag.NONE; }
	public virtual int SetTouchFingerID(int _usage, int _fingerID) { return TouchUsageFlag.NONE; }
	public virtual int GetTouchUsage(int _fingerID) { return TouchUsageFlag.NONE; }
	public virtual void ReleaseTouchUsage(int _fingerID) { }
	public virtual TouchUsageData[] GetUsageList(){ return null; }
}

public class TouchLogic_MovePath : TouchLogic
{
	/// <summary>
	/// Tracks no fingers, so each inherited finger is passed to ReleaseFingerFunc and later input
	/// is ignored.
	/// </summary>
	public override void Initial(TouchUsageData[] _usageList)
	{
		//傳入的所有內容全部放棄
		if (_usageList != null)
		{
			for (int i = 0; i < _usageList.Length; i++)
			{
				if(ReleaseFingerFunc != null)
				{
					ReleaseFingerFunc(_usageList[i].Usage, _usageList[i].FingerID);
				}
			}
		}
	}
	public override int JudgeUsage(UnityEngine.Vector2 _mousePt)
	{
		return TouchUsageFlag.NONE;
	}
	public override int SetTouchFingerID(int _usage, int _fingerID)
	{
		return TouchUsageFlag.NONE;
	}
	public override int GetTouchUsage(int _fingerID)
	{
		return TouchUsageFlag.NONE;
	}
	public override void ReleaseTouchUsage(int _fingerID)
	{
	}
	public override TouchUsageData[] GetUsageList()
	{
		return null;
	}
}
/// <summary>
/// 狙擊模式的觸控邏輯。
/// 將所有觸碰到的點都視為相機操控點，並且兩點為限;如果超過2點以上,就會只記錄最初的兩點
/// 預設狀態下移動方向由搖桿提供
/// </summary>
public class TouchLogic_Sniper : TouchLogic
{
	private int mCameraTouchFinger1ST = TouchFingerData.UNUSED;
	private int mCameraTouchFinger2ND = TouchFingerData.UNUSED;

	public override void Initial(TouchUsageData[] _usageList)
	{
		// Slots are emptied first, then each inherited finger is claimed again; any that fails,
		// such as a ROLE_CTRL entry, is released.
		mCameraTouchFinger1ST = TouchFingerData.UNUSED;
		mCameraTouchFinger2ND = TouchFingerData.UNUSED;
		if (_usageList != null)
		{
			for (int i = 0; i < _usageList.Length; i++)
			{
				//嘗試
				if (SetTouchFingerID(_usageList[i].Usage, _usageList[i].FingerID) == TouchUsageFlag.NONE)
				{
					if(ReleaseFingerFunc != null)
					{
						ReleaseFingerFunc(_usageList[i].Usage, _usageList[i].FingerID);
					}
				}
			}
		}
	}
	public override int JudgeUsage(Vector2 _mousePt)
	{
		return TouchUsageFlag.CAMERA_CTRL;
	}
	/// <summary>
	/// A claim succeeds only for CAMERA_CTRL on a pointer not over UI and while a slot is free; a
	/// third finger gets NONE while two are held.
	/// </summary>
	public override int SetTouchFingerID(int _usage, int _fingerID)
	{
		int mOut = TouchUsageFlag.NONE;
		if (_usage == TouchUsageFlag.CAMERA_CTRL)
		{
			if(CheckUiTouchFunc == null)
			{
				return mOut;
			}
			if (CheckUiTouchFunc(_fingerID))
			{
				return mOut;
			}
			if (mCameraTouchFinger1ST == TouchFingerData.UNUSED)
			{
				mCameraTouchFinger1ST = _fingerID;
				mOut = _usage;
			}
			else if (mCameraTouchFinger2ND == TouchFingerData.UNUSED)
			{
				mCameraTouchFinger2ND = _fingerID;
				mOut = _usage;
			}
		}

		return mOut;
	}
	public override int GetTouchUsage(int _fingerID)
	{
		if (mCameraTouchFinger1ST == _fingerID)
		{
			return TouchUsageFlag.CAMERA_CTRL;
		}
		else if (mCameraTouchFinger2ND == _fingerID)
		{
			return TouchUsageFlag.CAMERA_CTRL;
		}
		return TouchUsageFlag.NONE;
	}
	public override void ReleaseTouchUsage(int _fingerID)
	{
		// Freeing one slot leaves the other; the next new finger fills the first empty slot.
		if (mCameraTouchFinger1ST == _fingerID)
		{
			mCameraTouchFinger1ST = TouchFingerData.UNUSED;
		}
		else if (mCameraTouchFinger2ND == _fingerID)
		{
			mCameraTouchFinger2ND = TouchFingerData.UNUSED;
		}
	}

	public override TouchUsageData[] GetUsageList()
	{
		// Always two entries, one per slot, even when a slot holds UNUSED;
		// InputManager.ReleaseTouch skips those.
		TouchUsageData[] arr = new TouchUsageData[2];
		arr[0] = new TouchUsageData();
		arr[0].FingerID = mCameraTouchFinger1ST;
		arr[0].Usage = TouchUsageFlag.CAMERA_CTRL;

		arr[1] = new TouchUsageData();
		arr[1].FingerID = mCameraTouchFinger2ND;
		arr[1].Usage = TouchUsageFlag.CAMERA_CTRL;
		return arr;
	}
}
/// <summary>
/// 標準模式的觸控方式
/// 將畫面分成左方與右方,左側的點為控制人物移動(搖桿),右側的點為控制射角(相機)
/// </summary>
public class TouchLogic_Standard : TouchLogic
{
	private int mRoleTouchFinger = TouchFingerData.UNUSED;
	private int mCameraTouchFinger = TouchFingerData.UNUSED;

	public override void Initial(TouchUsageData[] _usageList)
	{
		mRoleTouchFinger = TouchFingerData.UNUSED;
		mCameraTouchFinger = TouchFingerData.UNUSED;
		if (_usageList != null)
		{
			for (int i = 0; i < _usageList.Length; i++)
			{
				//嘗試
				if (SetTouchFingerID(_usageList[i].Usage, _usageList[i].FingerID) == TouchUsageFlag.NONE)
				{
					if(ReleaseFingerFunc != null)
					{
						ReleaseFingerFunc(_usageList[i].Usage, _usageList[i].FingerID);
					}
				}
			}
		}
	}
	public override int JudgeUsage(Vector2 _mousePt)
	{
		//以Xpos來判斷即可
		return _mousePt.x < (Screen.width >> 1) ? TouchUsageFlag.ROLE_CTRL : TouchUsageFlag.CAMERA_CTRL;
	}
	public override int SetTouchFingerID(int _usage, int _fingerID)
	{
		int mOut = TouchUsageFlag.NONE;
		if(CheckUiTouchFunc == null)
		{
			return mOut;
		}
		if (CheckUiTouchFunc(_fingerID))
		{
			return mOut;
		}

		switch (_usage)
		{
			case TouchUsageFlag.ROLE_CTRL:
				// One finger per usage; a second left-side press while the first is held gets
				// NONE, so its touch produces no events.
				if (mRoleTouchFinger == TouchFingerData.UNUSED)
				{
					mRoleTouchFinger = _fingerID;
					mOut = _usage;
				}
				break;
			case TouchUsageFlag.CAMERA_CTRL:
				if (mCameraTouchFinger == TouchFingerData.UNUSED)
				{
					mCameraTouchFinger = _fingerID;
					mOut = _usage;
				}
				break;
		}

		return mOut;
	}
	public override int GetTouchUsage(int _fingerID)
	{

		if (mRoleTouchFinger == _fingerID)
		{
			return TouchUsageFlag.ROLE_CTRL;
		}
		else if (mCameraTouchFinger == _fingerID)
		{
			return TouchUsageFlag.CAMERA_CTRL;
		}
		return TouchUsageFlag.NONE;
	}
	public override void ReleaseTouchUsage(int _fingerID)
	{
		// Looks up which slot holds the finger so only that slot is cleared; an untracked finger
		// changes nothing.
		int mUsage = GetTouchUsage(_fingerID);

		switch (mUsage)
		{
			case TouchUsageFlag.ROLE_CTRL: mRoleTouchFinger = TouchFingerData.UNUSED; break;
			case TouchUsageFlag.CAMERA_CTRL: mCameraTouchFinger = TouchFingerData.UNUSED; break;
		}
	}
	public override TouchUsageData[] GetUsageList()
	{
		TouchUsageData[] arr = new TouchUsageData[2];
		arr[0] = new TouchUsageData();
		arr[0].FingerID = mRoleTouchFinger;
		arr[0].Usage = TouchUsageFlag.ROLE_CTRL;
		
		arr[1] = new TouchUsageData();
		arr[1].FingerID = mCameraTouchFinger;
		arr[1].Usage = TouchUsageFlag.CAMERA_CTRL;
		return arr;
	}
}

public partial class InputManager : MonoBehaviour
{
	/// <summary>
	/// Chooses the TouchLogic subclass SetTouchLogic creates; None leaves no logic and releases
	/// every held finger.
	/// </summary>
	public enum TouchLogicType
	{
		None,
		Standard,
		Sniper,
		MovePath,
	}
}

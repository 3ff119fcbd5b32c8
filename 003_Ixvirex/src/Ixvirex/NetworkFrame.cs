using UnityEngine;
using System.Collections;

namespace Ixvirex
{
 /// <summary>
 /// Implements GSObservable so the networking layer can call OnObserve; SetNetworkMonitor registers
 /// the instance both as the RPC target and as an observer.
 /// </summary>
 public class NetworkFrame : MonoBehaviour, GSObservable
{
#region Constants

    /// <summary>
    /// Scales the signed camera angle into the Angle parameter: 90 degrees becomes 1.8, and 350
    /// (treated as -10) becomes -0.2.
    /// </summary>
    private const float CAMERA_ANGLE_RATIO    = 0.02F;
    /// <summary>
    /// Distance at or beyond which vPosLerp stops easing and snaps straight to the target; it is
    /// also the divisor for its lerp ratio.
    /// </summary>
    private const float SYNC_DISTANCE_MAX     = 6F;

#endregion

#region Fields

    /// <summary>
    /// Last applied states. Recv* compares against them to ignore repeats, and InitialAnimator
    /// writes them onto a newly attached Animator.
    /// </summary>
    private Role.AttackType mAttackType;
    private Role.ActionState mActionState;
    private Role.RolePose mRolePose;
    /// <summary>
    /// Lazily filled caches of state machine behaviours from mAnimator. ClearAnimator detaches
    /// their callbacks and resets them to null, so the getters fetch again from the next model.
    /// </summary>
    protected WeaponState[] mWeaponEffect;
    protected FireState[] mFireWeapon;
    protected MonitorState[] mActionMonitor;
    protected ShootState[] mShootStyle;
    private CharacterStatus.PlayerStatus.AliveState mAliveState;
    protected CharacterStatus.PlayerStatus mPlayerStatus;

    /// <summary>
    /// int.MinValue marks an unassigned player; SetNetworkMonitor registers nothing while the ID is
    /// negative.
    /// </summary>
    protected int mPlayerID = int.MinValue;
    protected bool mIsEventInitialed;
    /// <summary>
    /// Set by SetAnimationLength and divided by weapon timings to derive playback speeds.
    /// </summary>
    protected float mAttackAnimationLength;
    protected float mReloadAnimationLength;
    /// <summary>
    /// Becomes true once an end position or rotation has been set; for remote players it gates
    /// LerpRolePosAndDir.
    /// </summary>
    protected bool mIsSync;
    /// <summary>
    /// Multiplies the local direction in SetDirection before each axis is clamped to -1..1.
    /// </summary>
    protected float mMoveDirectionScaleValue = 1.0F;
    /// <summary>
    /// Stays -1 until PullingTrigger copies the weapon's FireCD into it.
    /// </summary>
    protected float mAttackDuration = -1F;    

#endregion

#region Events

    /// <summary>
    /// Initialised with empty handlers so they can be raised with no subscribers;
    /// Event_PlayerSpeaking is raised without a null check and relies on this.
    /// </summary>
    public static event System.Action<int, Role.ActionState> Event_RoleActionChange = (a, b) => { };
    public static event System.Action<int, Role.RolePose> Event_RolePoseChange = (a, b) => { };
    public static event System.Action<int> Event_PlayerSpeaking = a => { };

#endregion

#region Properties

    // 現在攻擊模式
    public Role.AttackType CurrentAttackType { get { return mAttackType; } }
    // 現在角色行為
    public Role.ActionState CurrentActionState { get { return mActionState; } }
    // 現在角色站姿
    public Role.RolePose CurRolePose { get { return mRolePose; } }
    // 是否側身
    public bool IsAgainst { get { return (mRolePose == Role.RolePose.AgainstL || mRolePose == Role.RolePose.AgainstR); } }
    // 是否蹲下
    public bool IsCrouch
    {
        get { return (mRolePose == Role.RolePose.CrouchL || mRolePose == Role.RolePose.CrouchR); }
    }

    /// <summary>
    /// Animator of the current model; it is null before SetModel and after ClearAnimator.
    /// </summary>
    private Animator mAnimator { get; set; }

    public int PlayerID { get { return mPlayerID; } }

    /// <summary>
    /// Fetched from mAnimator on first read and reused until ClearAnimator resets the cache.
    /// </summary>
    public WeaponState[] WeaponEffect { 
        get
        {
            if (mWeaponEffect == null)
            {
                mWeaponEffect = mAnimator.GetBehaviours<WeaponState>();
            }
            return mWeaponEffect;
        }
    }

    /// <summary>
    /// Returns null while no Animator is attached; once one is, the fetched array is cached until
    /// ClearAnimator.
    /// </summary>
    public FireState[] FireWeapon
    {
        get
        {
            if (mFireWeapon == null && mAnimator != null)
            {
                mFireWeapon = mAnimator.GetBehaviours<FireState>();
            }
            return mFireWeapon;
        }
    }

    public MonitorState[] ActionMonitor
    {
        get
        {
            if (mActionMonitor == null && mAnimator != null)
            {
                mActionMonitor = mAnimator.GetBehaviours<MonitorState>();
            }
            return mActionMonitor;
        }
    }

    public ShootState[] ShootStyle
    {
        get
        {
            if (mShootStyle == null && mAnimator != null)
            {
                mShootStyle = mAnimator.GetBehaviours<ShootState>();
            }
            return mShootStyle;
        }
    }

    /// <summary>
    /// False whenever the network layer is not initialised, so offline every frame counts as remote
    /// here; IsSync treats single mode separately.
    /// </summary>
    public bool IsMine
    {
        get
        {
            if (GameNetwork.Inited == false)
            {
                return false;
            }

            return (mPlayerID == GameNetwork.MyRid);
        }
    }

    public CharacterStatus.PlayerStatus.AliveState AliveState
    {
        get { return mAliveState; }
    }

    /// <summary>
    /// Shortcuts into the player status; each yields null while mPlayerStatus is unset.
    /// </summary>
    protected CharacterController mCharacterCtrl { get { return mPlayerStatus == null ? null : mPlayerStatus.CharacterCtrl; } }
    protected CharacterOperator mCharacterOper { get { return mPlayerStatus == null ? null : mPlayerStatus.CharacterOper; } }
    protected WeaponOperator mWeaponOper { get { return mPlayerStatus == null ? null : mPlayerStatus.WeaponOper; } }

#endregion

#region Methods(Private)

    /// <summary>
    /// 設置建構該角色物件的事件(需初始化一次)
    /// </summary>
    protected virtual void InitialCommonEvent()
    {
        // The flag makes repeat calls no-ops until ReleaseCommonEvent clears it.
        if (mIsEventInitialed)
        {
            return;
        }

        mIsEventInitialed = true;        
	}

    /// <summary>
    /// 清空建構該角色物件的事件(需清空一次)
    /// </summary>
    protected virtual void ReleaseCommonEvent()
    {
        if (mIsEventInitialed)
        {
            mIsEventInitialed = false;            
        }        
	}

    /// <summary>
    /// Sets ReloadSpeed so the reload clip fits the reload time of the weapon in slot 0: a 2 s clip
    /// with ReloadTime 4 plays at 0.5. The speed falls back to 1 when there is no attack manager or
    /// no weapon data.
    /// </summary>
    protected virtual void RegisterPlayerCompleted()
    {
        float reloadSpeed = 1.0F;
        var atkManager = AttackManager.Instance;
        if (atkManager != null)
        {
            var iWeapon = atkManager.GetPlayerWeapon(mPlayerID, 0);
            if (iWeapon != null && iWeapon.WData != null)
            {
                reloadSpeed = mReloadAnimationLength / iWeapon.WData.ReloadTime;
            }
        }

        if (mAnimator != null)
        {
            mAnimator.SetFloat("ReloadSpeed", reloadSpeed);
        }
    }

    /// <summary>
    /// ClearAnimator must run first so the old Animator's callbacks and cached behaviours are
    /// dropped before InitialAnimator fetches the new ones. A null operator leaves the current
    /// model in place.
    /// </summary>
    protected void SetModel(CharacterOperator _Oper)
    {
        if (_Oper == null)
        {
            return;
        }

        ClearAnimator();
        InitialAnimator(_Oper);
    }

    protected void SetAnimationLength(float _attackAnimaitonLength, float _reloadAnimationLength)
    {
        mAttackAnimationLength = _attackAnimaitonLength;
        mReloadAnimationLength = _reloadAnimationLength;
    }

    /// <summary>
    /// Binds each WeaponState behaviour to the effect object the weapon operator returns for its
    /// mUseEffectIndx. PlayOnAwake effects are reparented to the character at zero offset and
    /// deactivated, so they stay hidden until switched on; other types only receive the reference.
    /// </summary>
    protected void SetWeaponEffect(WeaponOperator _weaponOperator, CharacterOperator _characterOperator)
    {
        if (mAnimator == null || WeaponEffect == null || _weaponOperator == null || _characterOperator == null
            || _characterOperator.transform == null)
        {
            return;
        }

        for (int index = 0; index < WeaponEffect.Length; index++)
        {
            if (WeaponEffect[index] == null)
            {
                continue;
            }

            WeaponEffect[index].WeaponEffect = _weaponOperator.GetWeaponEffect(WeaponEffect[index].mUseEffectIndx);

            if (WeaponEffect[index].WeaponEffect != null)
            {
                if(WeaponEffect[index].mStateType == WeaponState.WeaponEffectType.PlayOnAwake){
                    WeaponEffect[index].WeaponEffect.transform.SetParent(_characterOperator.transform);
                    WeaponEffect[index].WeaponEffect.transform.localPosition = Vector3.zero;
                    WeaponEffect[index].WeaponEffect.transform.localRotation = Quaternion.identity; 
                    WeaponEffect[index].WeaponEffect.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// These read animator parameters back, returning 0 when no Animator is attached.
    /// </summary>
    public float GetAssaultSpeed()
    {
        return (mAnimator == null ? 0.0F : mAnimator.GetFloat("AssaultSpeed"));
    }

    public float GetAssaultDir()
    {
        return (mAnimator == null ? 0.0F : mAnimator.GetFloat("AssaultDir"));
    }

    public float GetHeightAboveGround()
    {
        return (mAnimator == null ? 0.0F : mAnimator.GetFloat("HeightAboveGround"));
    }

    protected void UpdateCollider(CharacterController _collider, string _characterID)
    {
        if (_collider == null)
        {
            return;
        }

        // Crouch poses take the 蹲下時膠囊高度 value from Data.Character and all other poses take
        // 站立時膠囊高度. A non-positive value or an empty ID keeps this 1.8 default.
        float characterHeight = 1.8f;

        if (!string.IsNullOrEmpty(_characterID))
        {
            switch (CurRolePose)
            {
                case Role.RolePose.CrouchL:
                case Role.RolePose.CrouchR:
                    if (Data.Character[_characterID].蹲下時膠囊高度 > 0f)
                    {
                        characterHeight = Data.Character[_characterID].蹲下時膠囊高度;
                    }
                    break;
                default:
                    if (Data.Character[_characterID].站立時膠囊高度 > 0f)
                    {
                        characterHeight = Data.Character[_characterID].站立時膠囊高度;
                    }
                    break;
            }
        }

        // The centre sits at half the height plus HeightAboveGround: a height of 1.2 with 0.3
        // above ground gives a centre y of 0.9.
        float heightAdjust = GetHeightAboveGround();
        _collider.center = new Vector3(0F, characterHeight / 2 + heightAdjust, 0F);
        _collider.height = characterHeight;
    }

    /// <summary>
    /// Clears the callbacks on every cached behaviour, then drops the caches and the Animator.
    /// Caches that were never read are still null and are skipped.
    /// </summary>
    public void ClearAnimator()
    {
        if (mWeaponEffect != null)
        {
            for (int index = 0; index < mWeaponEffect.Length; index++)
            {
                mWeaponEffect[index].WeaponEffect = null;
            }

            mWeaponEffect = null;
        }

        if (mFireWeapon != null)
        {
            for (int index = 0; index < mFireWeapon.Length; index++)
            {
                mFireWeapon[index].AnimationStateChangeFunc = null;
            }

            mFireWeapon = null;
        }

        if (mActionMonitor != null)
        {
            for (int index = 0; index < mActionMonitor.Length; index++)
            {
                mActionMonitor[index].AnimationEventFunc = null;
            }

            mActionMonitor = null;
        }

        if (mShootStyle != null)
        {
            for (int index = 0; index < mShootStyle.Length; index++)
            {
                mShootStyle[index].ShootStateChangeFunc = null;
            }

            mShootStyle = null;
        }

        mAnimator = null;
    }

#endregion

#region Methods(Aniamtor)

    /// <summary>
    /// Called from SetModel right after ClearAnimator.
    /// </summary>
    void InitialAnimator(CharacterOperator _Oper)
    {
        mAnimator = _Oper.gameObject.GetComponent<Animator>();

        if (mAnimator == null)
        {
            return;
        }

        // The local player always animates, even off screen; other players skip transform updates
        // while culled.
        if (IsMine)
        {
            mAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        else
        {
            mAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }

        // Layer 0 is skipped, and every other layer is set to full weight.
        for (int index = 1; index < mAnimator.layerCount; index++)
        {
            mAnimator.SetLayerWeight(index, 1.0F);
        }

		// The alive state goes first. When it is ALIVE, it has already reset the stored attack
		// type, pose and action to NormalShoot, Stand and Idle, so the following calls write those
		// values. When it is DIED, the stored values are written unchanged.
		ApplyAliveState(AliveState);
        ApplyAttackType(mAttackType);
        ApplyRolePose(mRolePose);
        ApplyActionState(mActionState);
    }

    /// <summary>
    /// Does nothing without an Animator or when the state is unchanged, so the stored state only
    /// moves while a model is attached.
    /// </summary>
    public void SetAliveState(CharacterStatus.PlayerStatus.AliveState _AliveState)
    {
        if (mAnimator == null || mAliveState == _AliveState)
        {
            return;
        }

        ApplyAliveState(_AliveState);
    }

    private void ApplyAliveState(CharacterStatus.PlayerStatus.AliveState _AliveState)
    {
        mAliveState = _AliveState;

        if (mAnimator != null)
        {
            // ALIVE clears every locomotion, pose and combat parameter together with the matching
            // stored fields. DIED moves the whole hierarchy to the player or enemy layer by team
            // before setting isDie.
            switch (mAliveState)
            {
                case CharacterStatus.PlayerStatus.AliveState.ALIVE:
                    mAnimator.SetBool("isDie", false);
                    mAnimator.SetFloat("Horizontal", 0);
                    mAnimator.SetFloat("Vertical", 0);
                    mAnimator.SetFloat("Angle", 0);
                    mAnimator.SetInteger("PoseType", 0);
                    mRolePose = Role.RolePose.Stand;
                    mAnimator.SetInteger("ClimbType", 0);
                    mAnimator.SetInteger("AttackType", 0);
                    mAttackType = Role.AttackType.NormalShoot;
                    mAnimator.SetBool("isMove", false);
                    mAnimator.SetBool("isFire", false);
                    mAnimator.SetBool("isReload", false);
                    mAnimator.SetBool("isRepulsed", false);
                    mActionState = Role.ActionState.Idle;
                    break;
                case CharacterStatus.PlayerStatus.AliveState.DIED:
                    int layer = CharacterStatus.Instance.IsTeammate(PlayerID) ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;
                    SetLayer(layer);  
                    mAnimator.SetBool("isDie", true);           
                    break;
            }
        }
    }

    /// <summary>
    /// Applies through RecvAttackType and broadcasts only when something changed. Receivers call
    /// RecvAttackType directly, so the change is not sent back.
    /// </summary>
    public void SetAttackType(Role.AttackType _type)
    {
        if (RecvAttackType(_type) == false)
        {
            return;
        }

        GameNetwork.RPC("RPC_SetAttackType", GSRPCMode.Others, PlayerID, (int)mAttackType);
    }

    /// <summary>
    /// Returns false with no effect when there is no Animator or the type is unchanged.
    /// </summary>
    public bool RecvAttackType(Role.AttackType _type)
    {
        if (mAnimator == null || mAttackType == _type)
        {
            return false;
        }

        ApplyAttackType(_type);
        return true;
    }

    /// <summary>
    /// Writes without checks, so callers must ensure mAnimator is not null.
    /// </summary>
    void ApplyAttackType(Role.AttackType _type)
    {
        mAttackType = _type;
        mAnimator.SetInteger("AttackType", (int)mAttackType);
    }

    public void SetActionState(Role.ActionState _state)
    {
        if (RecvActionState(_state) == false)
        {
            return;
        }

        GameNetwork.RPC("RPC_SetActionState", GSRPCMode.Others, PlayerID, (int)_state);
    }

    /// <summary>
    /// Event_RoleActionChange is raised with the requested state even when ApplyActionState keeps
    /// mActionState, as with CompleteReload during a dodge or climb.
    /// </summary>
    public bool RecvActionState(Role.ActionState _state)
    {
        if (mAnimator == null || mActionState == _state)
        {
            return false;
        }

        ApplyActionState(_state);

        if (Event_RoleActionChange != null)
        {
            Event_RoleActionChange(PlayerID, _state);
        }

        return true;
    }
    
    void ApplyActionState(Role.ActionState _state)
    {
        // Only the CompleteReload case clears this flag.
        bool isChangeState = true;

        switch (_state)
        {
            case Role.ActionState.Idle:
                mAnimator.SetBool("isMove", false);
                break;
            case Role.ActionState.Move:                
                mAnimator.SetBool("isMove", true);
                break;
            case Role.ActionState.Sprint:
                mAnimator.SetBool("isMove", true);
                break;
            case Role.ActionState.Dodge:
                mAnimator.SetBool("isMove", false);
                mAnimator.SetTrigger("triggerDodge");
                break;
            case Role.ActionState.Throw:
                mAnimator.SetTrigger("triggerThrow");
                break;
            case Role.ActionState.Skill:
                mAnimator.SetTrigger("triggerSkill");
                break;
            // ClimbType values are F 0, B 1, L 2 and R 3, and each is set together with
            // triggerClimb.
            case Role.ActionState.ClimbL:
                mAnimator.SetInteger("ClimbType", 2);
                mAnimator.SetTrigger("triggerClimb");
                break;
            case Role.ActionState.ClimbF:
                mAnimator.SetInteger("ClimbType", 0);
                mAnimator.SetTrigger("triggerClimb");
                break;
            case Role.ActionState.ClimbB:
                mAnimator.SetInteger("ClimbType", 1);
                mAnimator.SetTrigger("triggerClimb");
                break;
            case Role.ActionState.ClimbR:
                mAnimator.SetInteger("ClimbType", 3);
                mAnimator.SetTrigger("triggerClimb");
                break;
            case Role.ActionState.Fire:
                mAnimator.SetBool("isFire", true);
                break;
            case Role.ActionState.CeaseFire:
                mAnimator.SetBool("isFire", false);
                break;
            case Role.ActionState.Reload:
                mAnimator.SetBool("isReload", true);
                break;
            case Role.ActionState.CompleteReload:
                // isReload is still cleared, and only the recorded action is kept: a reload that
                // ends mid-dodge leaves Dodge as the current state.
                if(mActionState == Role.ActionState.Dodge 
                    || mActionState == Role.ActionState.ClimbB 
                    || mActionState == Role.ActionState.ClimbF 
                    || mActionState == Role.ActionState.ClimbL 
                    || mActionState == Role.ActionState.ClimbR)
                {
                    isChangeState = false;
                }
                mAnimator.SetBool("isReload", false);
                break;
            // Repulse and CanFireRepulse share isRepulsed and differ only by RepulseType 0 or 1;
            // RepulseOver also stops movement.
            case Role.ActionState.Repulse:
                mAnimator.SetInteger("RepulseType", 0);
                mAnimator.SetBool("isRepulsed", true);
                break;
            case Role.ActionState.RepulseOver:
                mAnimator.SetBool("isRepulsed", false);
                mAnimator.SetBool("isMove", false);
                break;
            case Role.ActionState.CanFireRepulse:
                mAnimator.SetInteger("RepulseType", 1);
                mAnimator.SetBool("isRepulsed", true);
                break;
            // CancelSkill and CancelSkillEnd reuse the isDie parameter, setting and clearing it.
            case Role.ActionState.CancelSkill:
                mAnimator.SetBool("isDie", true);
                break;
            case Role.ActionState.CancelSkillEnd:
                mAnimator.SetBool("isDie", false);
                break;
        }

        if(isChangeState == true)
            mActionState = _state;
    }

    public void SetRolePose(Role.RolePose _pose)
    {
        if (RecvRolePose(_pose) == false)
        {
            return;
        }

        GameNetwork.RPC("RPC_SetRolePose", GSRPCMode.Others, PlayerID, (int)mRolePose);
    }

    /// <summary>
    /// The event passes the stored pose, which equals _pose after ApplyRolePose.
    /// </summary>
    public bool RecvRolePose(Role.RolePose _pose)
    {
        if (mAnimator == null || mRolePose == _pose)
        {
            return false;
        }

        ApplyRolePose(_pose);

        if (Event_RolePoseChange != null)
        {
            Event_RolePoseChange(PlayerID, mRolePose);
        }

        return true;
    }

    void ApplyRolePose(Role.RolePose _pose)
    {
        mRolePose = _pose;

        // PoseType mapping: Stand 0, AgainstL 2, AgainstR 3, CrouchL 4, CrouchR 5. Poses not
        // listed store mRolePose but leave PoseType unchanged.
        switch (mRolePose)
        {
            case Role.RolePose.Stand:
                mAnimator.SetInteger("PoseType", 0);
                break;
            case Role.RolePose.AgainstL:
                mAnimator.SetInteger("PoseType", 2);
                break;
            case Role.RolePose.AgainstR:
                mAnimator.SetInteger("PoseType", 3);
                break;
            case Role.RolePose.CrouchL:
                mAnimator.SetInteger("PoseType", 4);
                break;
            case Role.RolePose.CrouchR:
                mAnimator.SetInteger("PoseType", 5);
                break;
        }
    }

    /// <summary>
    /// Scales AttackSpeed so the attack clip fits the weapon's FireCD, times the player's
    /// firing-rate adjustment. A 0.5 s clip with FireCD 0.1 and an adjustment of 1 plays at 5.
    /// Without weapon data the speed stays 1.
    /// </summary>
    public void PullingTrigger()
    {        
        if (mAnimator == null)
        {
            return;
        }

        float reloadSpeed = 1.0F;
        var atkManager = AttackManager.Instance;
        if (atkManager != null)
        {
            var iWeapon = atkManager.GetPlayerWeapon(mPlayerID, 0);
            if (iWeapon != null && iWeapon.WData != null)
            {
                if (mAttackDuration != iWeapon.WData.FireCD)
                {
                    mAttackDuration = iWeapon.WData.FireCD;
                }
                reloadSpeed = mAttackAnimationLength / mAttackDuration * MonoSingletonBase<CharacterStatus>.Instance.GetFiringRateAdjusting(mPlayerID);
            }
        }
        
        mAnimator.SetFloat("AttackSpeed", reloadSpeed);
        mAnimator.SetTrigger("triggerFire");
    }
    
    /// <summary>
    /// Converts a world XZ direction into this object's local frame, then scales and clamps it.
    /// Facing world forward, (0,1) gives Vertical 1 and Horizontal 0; with a scale of 2, local
    /// (0.6,0.8) becomes (1.2,1.6) and clamps to (1,1).
    /// </summary>
    public void SetDirection(Vector2 _worldDir)
    {
        if (mAnimator == null)
        {
            return;
        }

        Vector3 localdir = transform.InverseTransformDirection(_worldDir.x, 0, _worldDir.y);
        localdir *= mMoveDirectionScaleValue;

        mAnimator.SetFloat("Horizontal", Mathf.Clamp(localdir.x, -1.0F, 1.0F));
        mAnimator.SetFloat("Vertical", Mathf.Clamp(localdir.z, -1.0F, 1.0F));
    }

    public void SetAngle(float _angle)
    {
        if (mAnimator == null)
        {
            return;
        }

        // Angles of 180 and above have 360 subtracted before scaling: 350 gives -10 and then -0.2,
        // while 30 gives 0.6.
        mAnimator.SetFloat("Angle", (_angle - (_angle < 180F ? 0F : 360F)) * CAMERA_ANGLE_RATIO);
    }

    public void SetHorizontal(float _angle)
    {
        if (mAnimator == null)
        {
            return;
        }

        // 90 is the centre and 45 degrees either side is full deflection: 135 gives 1, 45 gives
        // -1, and 0 gives -2, which clamps to -1.
        _angle = (_angle - 90F) / 45F;
        mAnimator.SetFloat("Horizontal", Mathf.Clamp(_angle, -1.0F, 1.0F));
    }    

    public void SetVertical(float _value)
    {
        if (mAnimator == null)
        {
            return;
        }

        mAnimator.SetFloat("Vertical", Mathf.Clamp(_value, -1.0F, 1.0F));
    }

    public Data_Item GetWeaponData(string _weaponID)
    {
        return Data.Item[_weaponID];
    }

    /// <summary>
    /// Includes inactive children, so the root and its whole hierarchy change layer.
    /// </summary>
    public void SetLayer(int _layerValue)
    {        
        Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>(true);

        foreach (Transform curTransform in allTransforms)
        {
            curTransform.gameObject.layer = _layerValue;
        }
    }

    public void SetMoveDirectionScaleValue(float value)
    {
        mMoveDirectionScaleValue = value;
    }

#endregion

#region RPC

    /// <summary>
    /// Sends only from the owning client and only once the network is initialised.
    /// </summary>
    protected void CallRPC_Others(string _funcName, params object[] _params)
    {
        if (IsMine == false || GameNetwork.Inited == false)
        {
            return;
        }

        GameNetwork.RPC(_funcName, GSRPCMode.Others, _params);
    }

#endregion

#region RPC_Sync

    /// <summary>
    /// The shot is credited to the RPC sender's rid from _info, not to this frame's PlayerID.
    /// </summary>
    public void RPC_PlayerShoot(GSRPCInfo _info, Vector3 _pos, Vector3 _dir, byte _shootType)
    {
        if(AttackManager.Instance == null)
        {
            return;
        }

        AttackManager.Instance.PlayerShoot(_info.Rid, _pos, _dir, _shootType, 0);
    }

    /// <summary>
    /// The state handlers find the target frame by the _sender ID in the payload, so any registered
    /// frame can receive them, and Recv* applies the change without rebroadcasting it.
    /// </summary>
    public void RPC_SetAttackType(GSRPCInfo _info, int _sender, int _type)
    {
        if(CharacterStatus.Instance == null)
        {
            return;
        }

        NetworkFrame frame = CharacterStatus.Instance.GetNetworkFrame(_sender);
        if (frame == null)
        {
            return;
        }
        
        frame.RecvAttackType((Role.AttackType)_type);
    }

    public void RPC_SetActionState(GSRPCInfo _info, int _sender, int _state)
    {
        if (CharacterStatus.Instance == null)
        {
            return;
        }

        NetworkFrame frame = CharacterStatus.Instance.GetNetworkFrame(_sender);
        if(frame == null)
        {
            return;
        }
        
        frame.RecvActionState((Role.ActionState)_state);
    }

    public void RPC_SetRolePose(GSRPCInfo _info, int _sender, int _pose)
    {
        if (CharacterStatus.Instance == null)
        {
            return;
        }

        NetworkFrame frame = CharacterStatus.Instance.GetNetworkFrame(_sender);
        if (frame == null)
        {
            return;
        }

        frame.RecvRolePose((Role.RolePose)_pose);
    }

    public void RPC_EmotionFace(GSRPCInfo _info, int _sender, int _emoType)
    {
        if(UIManager.Instance == null)
        {
            return;
        }

        UIManager.Instance.EmoUI.PlayEmotionFace(_sender, (EmotionType)_emoType);
    }

    /// <summary>
    /// Passes a teammate's spotting report to AttackManager. It skips reports from the local
    /// player, from non-teammates, and those whose HUD team war mark is already showing.
    /// </summary>
    public void RPC_PlayerHUD(GSRPCInfo _info, int rid, int type)
    {
        if (CharacterStatus.Instance.MinePlayerID == rid)
        {
            return;
        }

        if (AttackManager.Instance == null)
        {
            return;
        }

        if (CharacterStatus.Instance.IsTeammate(rid) == false)
        {
            return;
        }

        if (NameManager.OnPlayerHUD != null)
        {
            var unit = NameManager.OnPlayerHUD(rid);
            if (unit.Unit.TeamWarMark != null && unit.Unit.TeamWarMark.GetIsShowing())
            {
                return;
            }
        }
        
        AttackManager.Instance.OnTeamFindEnemy(rid);
    }

#region Skill

    public void RPC_SkillShoot(GSRPCInfo _info, int _user, int _skillitemID, string _skillID, Vector3 _pos, Vector3 _dir, byte _shootType)
    {
        if(SkillManager.Instance == null)
        {
            return;
        }

        SkillManager.Instance.SkillShoot(_user, _skillitemID, _skillID, _pos, _dir, (ShootType)_shootType, 0);
    }

    public void RPC_SkillExtension(GSRPCInfo _info, int _rid, Vector3 _pos, Quaternion _rot, string _effect, int _wpIndex, string _skillID, int _skillType, int _skItemID)
    {
        if(SkillManager.Instance == null)
        {
            return;
        }
        
        SkillManager.Instance.CreateSkillExtension(_rid, _pos, _rot, _effect, _wpIndex, _skillID, (SkillType)_skillType, _skItemID);
    }

    /// <summary>
    /// Effect IDs containing "Explosion" load from the hit effect folder and all others from the
    /// skill folder. Only follow-caster units are then tied to the sender's operator, with _time as
    /// their remaining time.
    /// </summary>
    protected void RPC_CreateEff(GSRPCInfo _info, int _sender, string _effID, Vector3 _pos, Quaternion _rot, float _time)
    {
        string path = _effID.Contains("Explosion") ? "effect/hit_effect" : "effect/skill_effect";
        SpawnUnit su = SpawnManager.Instance.SpawnUnit(path, _effID, _pos, _rot, null, 30f);
        SkillItem_FollowCaster followCaster = su as SkillItem_FollowCaster;
        if (followCaster == null) return;

        followCaster.targetrOper = CharacterStatus.Instance.GetPlayerOperator(_sender);
        followCaster.remainT    = _time;
    }

    public void RPC_SkillItemInfo(GSRPCInfo _info, string _data)
    {
		DebugHelper.LogFormat("收到SkillItemInfo:{0}", _data);
        SkillManager.Instance.SyncSkillItemInfo(_data);
    }

    /// <summary>
    /// Server-owned items only produce a warning, while others are killed locally by setting their
    /// HP to zero. Unknown IDs are logged with the sender's rid.
    /// </summary>
    public void RPC_KillSkillItem(GSRPCInfo _info, int _itemID)
    {
        SkillItemBase curSIB;
        if (SkillManager.Instance.SkillItemCollect.TryGetValue(_itemID, out curSIB) && null != curSIB)
        {
            if (curSIB.IsServerObject)
            {
                LoggerBase<Dean>.WarningFormat("技能物件 {0} 的生死由Server控制!!!", _itemID);
            }
            else
            {
                curSIB.SetHP(0f);
            }
        }
        else
        {
            LoggerBase<Dean>.WarningFormat(string.Format("由玩家 {0} 毀滅到不存在的SkillItem {1}",
                _info.CommandSeq.Rid, _itemID));
        }
    }

    /// <summary>
    /// A target ID of 0 or a type of -1 clears the target. Only the Player lock type is handled;
    /// other types leave the current target in place.
    /// </summary>
    public void PRC_SetSkillItemTarget(GSRPCInfo _info, int _itemID, int _targetID, int _targetType)
    {
        if (SkillManager.Instance.SkillItemCollect.ContainsKey(_itemID))
        {
            if (_targetID == 0 || _targetType == -1)
            {
                SkillManager.Instance.SkillItemCollect[_itemID].AttackTarget = null;
                return;
            }

            switch ((LockTargetType)_targetType)
            {
                case LockTargetType.Player:
                    SkillManager.Instance.SkillItemCollect[_itemID].AttackTarget = CharacterStatus.Instance.Table[_targetID];
                    break;
            }
        }
        else
        {
            DebugHelper.LogFormat("找不到對應的SkillItem {0}，無法設定Target", _itemID);
        }
    }
#endregion
    
    /// <summary>
    /// Ignores senders for which GameLogic.IsMaintainByMine is true. Otherwise it rebuilds the
    /// packet from the raw fields, feeds it to the sender's chat player and raises
    /// Event_PlayerSpeaking.
    /// </summary>
    public void RPC_VoiceChat(GSRPCInfo _info, byte _compression, int _length, byte[] _chatData)
    {
        var senderRid = _info.Rid;

        if(GameLogic.IsMaintainByMine(senderRid))
        {
            return;
        }

        VoiceChat.VoiceChatPlayer vcp = CharacterStatus.Instance.GetChat(senderRid);
        VoiceChat.VoiceChatPacket packet = new VoiceChat.VoiceChatPacket();
        packet.Compression = (VoiceChat.VoiceChatCompression)_compression;
        packet.Length = _length;
        packet.Data = _chatData;

        vcp.OnNewSample(packet);
        Event_PlayerSpeaking(senderRid);
    }

    /// <summary>
    /// The local frame is owned by this client, so SetEndPosition writes transform.position
    /// directly and the local player moves at once to the named player's position.
    /// </summary>
    public void RPC_GatherTogether(GSRPCInfo _info, int _playerID)
    {
        if (CharacterStatus.IsExists == false)
        {
            return;
        }

        CharacterOperator oper = CharacterStatus.Instance.GetPlayerOperator(_playerID);
        if (oper != null)
        {
            Vector3 endPoint = oper.transform.position;
            var frame = CharacterStatus.Instance.GetNetworkFrame(CharacterStatus.Instance.MinePlayerID);
            frame.SetEndPosition = endPoint;
        }
    }

    public void RPC_RebuildZone(GSRPCInfo _info, int _zoneId)
    {
        if(ZoneManager.Instance.Table.ContainsKey(_zoneId))
        {
            // Setting durability to 100 rebuilds the zone; unknown IDs are only logged.
            ZoneManager.Instance.Table[_zoneId].Durability = 100;
        }
        else
        {
            DebugHelper.LogFormat("重建到不存在的Zone {0}", _zoneId);
        }
    }

    /// <summary>
    /// Applies a state snapshot decoded from JSON with the keys PlayerID, AttackType, ActState and
    /// RolePose. Each value goes through Recv*, so unchanged values are ignored and nothing is
    /// rebroadcast.
    /// </summary>
    public void RPC_RoleInfo(GSRPCInfo _info, string _data)
    {
        DebugHelper.LogWarningFormat("收到RPC_RoleInfo:{0}", _data);
        var table = MiniJSON.Decode(_data) as Hashtable;

        if(table == null || CharacterStatus.Instance == null)
        {
            return;
        }

        var pid = Tools.ToInt32(table["PlayerID"]);
        NetworkFrame frame = CharacterStatus.Instance.GetNetworkFrame(pid);

        if (frame != null)
        {
            var attType = Tools.ToInt32(table["AttackType"]);
            frame.RecvAttackType((Role.AttackType)attType);

            var actState = Tools.ToInt32(table["ActState"]);
            frame.RecvActionState((Role.ActionState)actState);

            var rolePose = Tools.ToInt32(table["RolePose"]);
            frame.RecvRolePose((Role.RolePose)rolePose);
        }
    }

#endregion

#region Observer

    /// <summary>
    /// Local and single-mode players always count as synced; remote players count only after their
    /// first end position or rotation arrives.
    /// </summary>
    public bool IsSync
    {
        get
        {
            if (IsMine)
            {
                return true;
            }

            if(GameLogic.IsSingleMode)
            {
                return true;
            }

            return mIsSync;
        }
    }

    /// <summary>
    /// Stores the target and enables syncing. The owning client applies it at once instead of
    /// easing toward it.
    /// </summary>
    public Vector3 SetEndPosition
    {
        set
        {
            mEndPosition = value;            
			mIsSync = true;

            if (IsMine)
            {
                transform.position = mEndPosition;
            }
        }
    }
    public Quaternion SetEndQuaternion
    {
        set
        {
            mEndQuaternion = value;
            mIsSync = true;

            if (IsMine)
            {
                transform.rotation = mEndQuaternion;
            }
        }
    }

    /// <summary>
    /// Registers this frame as the RPC target for its player, and as the active observer when local
    /// or the passive observer otherwise.
    /// </summary>
    public void SetNetworkMonitor()
    {
        if (PlayerID >= 0)
        {
            GameNetwork.GSNetworking.SetRPCTarget(PlayerID, this);

            if (IsMine == true)
            {                
                GameNetwork.GSNetworking.SetActiveObserver(PlayerID, this);
            }
            else
            {         
                GameNetwork.GSNetworking.SetPassiveObserver(PlayerID, this);
            }
        }
    }

    /// <summary>
    /// Targets written by OnObserve and the setters; they hold zero and identity until InitialSync
    /// or the first update.
    /// </summary>
    protected Vector3 mEndPosition = Vector3.zero;
    protected Quaternion mEndQuaternion = Quaternion.identity;

    public void OnObserve(GSStream _stream, bool _writing)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so calls
        // that arrive after destruction stop here.
        if(this == null)
        {
            return;
        }

        Vector3 newPosition = transform.position;
        // Only the Y angle is sent, converted from degrees to radians: 180 degrees becomes about
        // 3.1416 and is turned back with Rad2Deg.
        float newEulerAngleY = transform.rotation.eulerAngles.y * 0.017453292f;

        _stream.Serialize(ref newPosition);
        _stream.Serialize(ref newEulerAngleY);

        // When writing, the local end targets follow the sent values. When reading, the setters
        // mark the frame synced, and a NaN yaw keeps the previous rotation target.
        if (_writing)
        {
            mEndPosition = newPosition;
            mEndQuaternion = Quaternion.Euler(new Vector3(0, newEulerAngleY * Mathf.Rad2Deg, 0));
        }
        else
        {
            SetEndPosition = newPosition;
            if (!float.IsNaN(newEulerAngleY))
            {
                SetEndQuaternion = Quaternion.Euler(new Vector3(0, newEulerAngleY * Mathf.Rad2Deg, 0));
            }
        }
    }

    /// <summary>
    /// Seeds the targets from the current transform, so easing before any update holds position
    /// instead of heading to the zero defaults.
    /// </summary>
    protected void InitialSync()
    {
        mEndPosition = transform.position;
        mEndQuaternion = transform.rotation;
    }

    /// <summary>
    /// Each call closes half of the remaining rotation gap, eases the position with vPosLerp, and
    /// passes the movement direction to SetDirection. At the target the normalized direction is
    /// zero, so the movement parameters drop to 0.
    /// </summary>
    protected void LerpRolePosAndDir()
    {
        if (IsSync == false)
        {
            return;
        }

        transform.rotation = Quaternion.Lerp(transform.rotation, mEndQuaternion, 0.5f);

        Vector3 dir = (mEndPosition - transform.position).normalized;
        transform.position = vPosLerp(transform.position, mEndPosition);
        SetDirection(new Vector2(dir.x, dir.z));
    }

    /// <summary>
    /// Moves by dist/6 of the gap, clamped to 0.2..0.65: at 3 units it moves halfway, at 0.6 units
    /// 20 percent, and at 5 units 65 percent. Distances of 6 or more, or almost zero, snap straight
    /// to the target.
    /// </summary>
    public static Vector3 vPosLerp(Vector3 _from, Vector3 _to)
    {
        float dist = Vector3.Distance(_from, _to);
        float ratio = Mathf.Clamp(dist / SYNC_DISTANCE_MAX, 0.2F, 0.65F);
        return (dist > 0.00001F && dist < SYNC_DISTANCE_MAX) ? Vector3.Lerp(_from, _to, ratio) : _to;
    }

#endregion
}
}

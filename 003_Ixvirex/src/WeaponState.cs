/*
 * Drives a weapon effect from its animator state. In PlayOnAwake mode the effect object is shown
 * on enter and hidden on exit. In AutoSpin mode its AutoSpin component spins at mActiveSpinSpeed
 * during the state and at mIdleSpinSpeed otherwise.
 */
using UnityEngine;

public class WeaponState : StateMachineBehaviour {
    public enum WeaponEffectType {
        PlayOnAwake,
        AutoSpin
    }

    public int mUseEffectIndx;

    private GameObject mWeaponEffect = null;
    public GameObject WeaponEffect {
        get { return mWeaponEffect; }
        // Assigning the effect is the only place the AutoSpin component is looked up and set to
        // idle speed. mStateType must already be AutoSpin at that moment, or mAutoSpin stays unset
        // and the spin speed never changes.
        set
        {
            mWeaponEffect = value;
            if (mStateType == WeaponEffectType.AutoSpin && mWeaponEffect != null)
            {
                mAutoSpin = mWeaponEffect.GetComponent<AutoSpin>();
                if(mAutoSpin != null)
                    mAutoSpin.Speed = mIdleSpinSpeed;
            }
        }
    }

    public WeaponEffectType mStateType;

    private AutoSpin mAutoSpin;
    public float mActiveSpinSpeed = 3.0f;
    public float mIdleSpinSpeed = 1.0f;

    override public void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        switch (mStateType)
        {
            case WeaponEffectType.PlayOnAwake:
                if (WeaponEffect != null) WeaponEffect.SetActive(true);
                break;

            case WeaponEffectType.AutoSpin:
                if (mAutoSpin != null)
                    mAutoSpin.Speed = mActiveSpinSpeed;
                break;
        }
    }

    override public void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        switch (mStateType)
        {
            case WeaponEffectType.PlayOnAwake:
                if (WeaponEffect != null) WeaponEffect.SetActive(false);
                break;

            case WeaponEffectType.AutoSpin:
                if (mAutoSpin != null)
                    mAutoSpin.Speed = mIdleSpinSpeed;
                break;
        }
    }

}

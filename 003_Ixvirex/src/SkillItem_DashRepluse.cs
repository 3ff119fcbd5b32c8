/*
 * Runs a dash-repulse hitbox in two phases. During the dash, OnTriggerStay sends a ray shot at
 * each newly touched collider on the hit layers, unless that collider lies well behind the item's
 * facing. On Despawn, when an animator is present, the item hides its main object and shows the
 * first explosion. It then plays FadeOut and follows one unit ahead of the caster for one second
 * before the base despawn runs.
 */
using UnityEngine;
using Ixvirex;

public class SkillItem_DashRepluse : SkillItem_TriggerDamage
{

    [SerializeField] private GameObject  obj;
    [SerializeField] private GameObject  firstExplode;
    [SerializeField] private Animator    animator;
    private CharacterOperator            oper;
    /// <summary>
    /// Set by Despawn; while true, Update pins the item in front of the caster.
    /// </summary>
    private bool                         secondPhase;

    public override void SetData(int _userID, int _skItemID, string _skillID,
                                 float _lifeTime, Skillbase _linkSkill, int _weaponIndex,
                                 bool _isServerObject)
    {
        base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

        oper = CharacterStatus.Instance.GetPlayerOperator(UserID);
        obj.SetActive(true);
        firstExplode.gameObject.SetActive(false);
        animator.Play("Idle");
        // RawData.效果時間 divided by 1000; for example, 2000 gives 2.
        mDespawnDelayTime = RawData.效果時間 / 1000;
        secondPhase = false;
    }

    protected override void Update()
    {
        base.Update();

        if (oper != null && secondPhase == true)
        {
            // The item follows 1.5 units above the caster and 1 unit forward along their facing.
            transform.position = new Vector3(oper.transform.position.x, oper.transform.position.y + 1.5f, oper.transform.position.z)
                                          + oper.transform.forward * 1f;
        }
    }

    public override void Despawn()
    {
        if (mAni != null)
        {
            secondPhase = true;
            obj.SetActive(false);
            firstExplode.SetActive(true);
            mAni.Play("FadeOut");
        }

        // The real despawn is delayed by 1 second and called by method name, so renaming
        // BaseDespwan would silently stop it.
        Invoke("BaseDespwan", 1f);
    }

    private void BaseDespwan()
    {
        base.Despawn();
    }

    private void OnTriggerStay(Collider _col)
    {
        // Damage is checked every physics step the contact lasts; mColliders keeps it to one shot
        // per collider.
        TriggerDamage(_col);
    }

    protected override void TriggerDamage(Collider _col)
    {
        if (mController == emControlMaster.None) return;

        if (HP <= 0) return;

        // Uses the user's bullet hit layers with the default layer bit cleared.
        int hitMask = AttackManager.Instance.GetBulletHitLayer(UserID, false) & ~(int)LayerManager.DefaultLayer;

        if ((hitMask & (1 << _col.gameObject.layer)) != 0)
        {
            if (mColliders.Contains(_col)) return;

            Vector3 dir = transform.forward;
            // The shot starts 0.5 units above the collider and 1.5 units back along the item's
            // forward, then fires forward.
            Vector3 pos = new Ray(_col.transform.position + Vector3.up * 0.5f, -dir).GetPoint(1.5f);

            Vector3 a = _col.transform.position - transform.position;
            a = new Vector3(a.x, 0, a.z);

            // Compares directions on the horizontal plane. A dot product below −0.707, about 135°
            // or more from the item's facing, means the collider is behind, and it is ignored.
            if (Vector3.Dot(dir.normalized, a.normalized) < -0.707)
            {
                return;
            }
            DebugHelper.LogWarning(GetType() +"_Send" );
            SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, pos, dir, SkillID, ShootType.Ray, WeaponIndex);

            // The collider is recorded only after a shot, so colliders rejected as behind can be
            // tested again on later frames.
            mColliders.Add(_col);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the cached operator so Update cannot follow it after destruction.
        oper = null;
    }
}

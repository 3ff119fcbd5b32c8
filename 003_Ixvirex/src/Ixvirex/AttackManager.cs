/*
 * Runs attacks in battle as a Unity singleton. Weapons are built per player on first demand from
 * the room's role data and cached in mPlayerWeapons. Every frame, Update ticks all cached weapons,
 * adopts the local player's slot-0 weapon once it exists, tracks reload changes and aims along the
 * camera. It then drives a small Idle, PoseReady and RelBullet state machine whose transitions the
 * weapon's WeaponControl decides, and the button handlers and FirePoseReady feed the same machine.
 * The CalculateDamage_* methods collect targets into a csHitCollection, apply damage locally only
 * when GameLogic.CalculateDamage allows it, and always send the hits to the server. The DealWith*
 * methods apply the server's results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Attacks in battle: keeps every player's weapons, turns the local player's fire button into
    /// the fire pose and shots (through the weapon's WeaponControl), aims from the camera, finds
    /// what a shot or blast hits, works out damage where the client calculates it (single play),
    /// and applies the hit results the server sends. Listeners follow it through static events.
    /// </summary>
    public class AttackManager : MonoSingletonBase<AttackManager>
    {
        /// <summary>
        /// Idle waits for the control to ask for the fire pose. PoseReady lets the control fire and
        /// stop each frame. RelBullet holds after a stop made during a reload, until the reload
        /// ends.
        /// </summary>
        public enum AttackStatus
        {
            Idle,
            PoseReady,
            RelBullet,
        }

        /// <summary>
        /// The events are static, so listeners subscribe without a reference to the instance.
        /// </summary>
        public static event Action<int> Event_SomebodyShoot;
        public static event Action<int, int, string, emHitType> Event_SomebodyHit;
        public static event Action<int, int, string> Event_SomebodyDrainBlood;
        public static event Action<IWeapon> Event_WeaponChanged;
        public static event Action<bool> Event_WeaponReload;
        public static event Action<bool> Event_ScopeOn;
        public static event Action<bool> Event_Holding;
        public static event Action Event_HoldAttack;
        public static event Action<int, emHitType> Event_HitMonster;
        public static event Action<int, emHitType> Event_HitSkillItem;
        public static event Action<int, SkillType, Vector3, float> Event_AddForceToPlayer;
        public static event Action<int, SkillType, Vector3, float> Event_PullPlayer;
        public static event Action<int, Vector3, float> Event_PlayerKnockBack;
        public static event Action<int> Event_TeamFindEnemy;
        public static event Action Event_PlayerReadyAttackPose;
        public static event Action Event_PlayerStopAttackPose;
        public static event Action Event_PressReload;
        public static event Action<bool> Event_PressFireButton;

        /// <summary>
        /// Length of every aim and shot ray, and the distance of the far point used when nothing is
        /// hit.
        /// </summary>
        private const float AIM_DISTANCE = 1000f;
        private const string HIT_BLOOD_EFFECT = "EF_Hurt_Hit002";

        /// <summary>
        /// Player id to that player's weapons in slot order; monsters' attacks from
        /// CombineAllMonsterSkills are stored here too.
        /// </summary>
        private readonly Dictionary<int, List<IWeapon>> mPlayerWeapons = new Dictionary<int, List<IWeapon>>();
        /// <summary>
        /// The local player's current weapon. It is null until Update finds one, and only SetWeapon
        /// changes it along with mOperateType and WeaponControl.
        /// </summary>
        private IWeapon mWeapon;
        /// <summary>
        /// Makes RequestPose raise the ready-pose event once per request, until the pose arrives or
        /// the attack stops.
        /// </summary>
        private bool mPoseRequested;
        /// <summary>
        /// The reload state seen on the previous frame, so Event_WeaponReload fires only when it
        /// changes.
        /// </summary>
        private bool mWasReloading;
        private WeaponControlType mOperateType = WeaponControlType.None;

        public IWeapon Weapon { get { return mWeapon; } }
        /// <summary>
        /// Null until the first weapon is set, which the button handlers check before using it.
        /// </summary>
        public WeaponControlBase WeaponControl { get; private set; }
        public AttackStatus AttackState { get; private set; }
        /// <summary>
        /// Weapons that are not IGun report GunType.None.
        /// </summary>
        public GunType CurrentGunType { get { IGun gun = mWeapon as IGun; return gun != null ? gun.GunType : GunType.None; } }
        public bool IsUseSniper
        {
            get { return mOperateType == WeaponControlType.ScopeFire || mOperateType == WeaponControlType.ScopeCanFire; }
        }
        /// <summary>
        /// Changed only through SetScope, which raises Event_ScopeOn only when the value actually
        /// changes.
        /// </summary>
        public bool IsSniperScopeOn { get; private set; }
        public bool IsPressFireButton { get; private set; }
        public bool IsHolding { get; private set; }
        /// <summary>
        /// Set from outside; a fire press starts holding only while this is true.
        /// </summary>
        public bool CanHoldSkill { get; set; }
        public bool CanCoverShooting { get { return mWeapon != null && mWeapon.WeaponType == WeaponType.Gun; } }
        public Vector3 AimHitPoint { get; private set; }
        public RaycastHit CamAimHitInfo { get; private set; }
        public bool IsAimEnemy { get; private set; }
        public Vector3 PlayerFirePoint { get { return CharacterStatus.Instance.GetLocalPlayerShootPoint(); } }

        #region weapons
        /// <summary>The weapon in a player's slot; a player's weapons are made from the room's role info the first time it is there to read.</summary>
        public IWeapon GetPlayerWeapon(int _rid, int _index = 0)
        {
            List<IWeapon> weapons;
            // Only a player with no cached list is built. A cached list is returned as is, even
            // when the slot is out of range.
            if (!mPlayerWeapons.TryGetValue(_rid, out weapons))
            {
                weapons = new List<IWeapon>();
                GameRoleData role;
                if (ClientData.Instance != null && ClientData.Instance.GameRoom != null &&
                    ClientData.Instance.GameRoom.RoleInfo.TryGetValue(_rid, out role))
                {
                    foreach (var extra in role.WeaponList)
                    {
                        IWeapon w = CreateWeapon(extra);
                        if (w != null)
                            weapons.Add(w);
                    }
                }
                // An empty list is not cached, so a player whose role info has not arrived yet is
                // tried again on the next call, e.g. every frame from Update.
                if (weapons.Count > 0)
                    mPlayerWeapons[_rid] = weapons;
            }
            // A negative or too-large index, or a player with no weapons, gives null.
            return _index >= 0 && _index < weapons.Count ? weapons[_index] : null;
        }

        public int IndexOfPlayerWeapon(int _rid, IWeapon _weapon)
        {
            List<IWeapon> weapons;
            // -1 both for a player with no cached weapons and for a weapon not in their list.
            return mPlayerWeapons.TryGetValue(_rid, out weapons) ? weapons.IndexOf(_weapon) : -1;
        }

        /// <summary>Adds the monsters' attacks as their weapons.</summary>
        public void CombineAllMonsterSkills(Dictionary<int, List<IWeapon>> _skills)
        {
            // Replaces any list already stored under a monster's id rather than merging with it.
            foreach (var pair in _skills)
                mPlayerWeapons[pair.Key] = pair.Value;
        }

        /// <summary>The gun or melee class for the item's kind (物品類型); kinds without a class of their own fire ray bullets as the machine gun does.</summary>
        public static IWeapon CreateWeapon(WeaponExtra _extra)
        {
            Data_Item item;
            // Null when the extra, the item table or the item is missing; GetPlayerWeapon skips
            // null results.
            if (_extra == null || Data.Item == null || !Data.Item.TryGet(_extra.ItemID, out item) || item == null)
                return null;
            WeaponData data = new WeaponData(item.IWeapon, _extra);
            // The weapon's Genre string is converted to a WType, which picks the class.
            switch ((WeaponItem.WType)WeaponItem.ConvertWeaponNameToType(item.IWeapon.Genre))
            {
                case WeaponItem.WType.DualKatana: return new Melee_Sword(data);
                case WeaponItem.WType.PowerGlove: return new Melee_Fist(data);
                case WeaponItem.WType.DualGun: return new Gun_Dual(data);
                case WeaponItem.WType.Poker: return new Gun_Poker(data);
                case WeaponItem.WType.ChargedParticleGun: return new Gun_LaserBeam(data);
                case WeaponItem.WType.GrandCannon: return new Gun_RocketLauncher(data);
                case WeaponItem.WType.Shotgun: return new Gun_Shotgun(data);
                case WeaponItem.WType.drone: return new Gun_Aircraft(data);
                default: return new Gun_HeavyMachineGun(data);
            }
        }

        private void SetWeapon(IWeapon _weapon)
        {
            // The old weapon is deactivated before the new one is stored and activated, so
            // SetWeapon leaves only one of them active.
            if (mWeapon != null)
                mWeapon.Deactivate();
            mWeapon = _weapon;
            mOperateType = GetOperateType(_weapon);
            // A new control is made for each weapon, and the attack state and pending pose are
            // reset, so a switch mid-attack starts from Idle.
            WeaponControl = CreateControl(mOperateType);
            AttackState = AttackStatus.Idle;
            mPoseRequested = false;
            if (mWeapon != null)
                mWeapon.Activate();
            if (Event_WeaponChanged != null)
                Event_WeaponChanged(mWeapon);
        }

        /// <summary>The item's 武器操作模組 says how the weapon is operated (scoped weapons aim through the sniper scope).</summary>
        private static WeaponControlType GetOperateType(IWeapon _weapon)
        {
            Data_Item item;
            // A weapon whose item cannot be found falls back to ButtonFire.
            if (_weapon != null && Data.Item != null && Data.Item.TryGet(_weapon.WData.ID, out item) && item != null)
                return (WeaponControlType)item.IWeapon.OperateModule;
            return WeaponControlType.ButtonFire;
        }

        /// <summary>Operations without a control of their own are fired by the button.</summary>
        private static WeaponControlBase CreateControl(WeaponControlType _type)
        {
            // Each call returns a new instance, so no control state carries over between weapons.
            switch (_type)
            {
                case WeaponControlType.None: return new WeaponControl_None();
                case WeaponControlType.HoldSkill: return new WeaponControl_LinkSkill();
                default: return new WeaponControl_ButtonFire();
            }
        }
        #endregion

        #region input
        public void ButtonFire()
        {
            // The press is recorded and announced before any firing check, so listeners see it
            // even when nothing fires.
            IsPressFireButton = true;
            if (Event_PressFireButton != null) Event_PressFireButton(true);
            // Holding starts only when CanHoldSkill was already true; ButtonStopFire ends it and
            // raises Event_HoldAttack.
            if (CanHoldSkill)
            {
                IsHolding = true;
                if (Event_Holding != null) Event_Holding(true);
            }
            // Scoped weapons raise the scope on press; StopAttack or ButtonCancelSniperScope
            // lowers it.
            if (IsUseSniper)
                SetScope(true);
            // The control decides whether a press fires at once; otherwise firing waits for
            // release, the pose or Update.
            if (WeaponControl != null && WeaponControl.CanFire_InputBegin())
                mWeapon.FirePressed();
        }

        public void ButtonStopFire()
        {
            IsPressFireButton = false;
            if (Event_PressFireButton != null) Event_PressFireButton(false);
            // Releasing while holding raises the hold attack before the control's release checks
            // run.
            if (IsHolding)
            {
                IsHolding = false;
                if (Event_Holding != null) Event_Holding(false);
                if (Event_HoldAttack != null) Event_HoldAttack();
            }
            if (WeaponControl == null)
                return;
            // On release the control can both fire and ask for the pose; the two checks are
            // separate and may both pass.
            if (WeaponControl.CanFire_InputEnd())
                mWeapon.FirePressed();
            if (WeaponControl.CanFirePose_InputEnd())
                RequestPose();
        }

        public void ButtonReload()
        {
            if (Event_PressReload != null) Event_PressReload();
            // Only Gun_Base weapons reload; for other weapons the press event and stop check still
            // run.
            Gun_Base gun = mWeapon as Gun_Base;
            if (gun != null)
                gun.Reload();
            // When the control stops the attack on reload, StopAttack sees the weapon reloading
            // and puts the state into RelBullet.
            if (WeaponControl != null && WeaponControl.CanFireStop_Reload())
                StopAttack();
        }

        public void ButtonCancelSniperScope()
        {
            SetScope(false);
        }

        /// <summary>Called by the fire pose's animator state: the pose is up (true) or left (false).</summary>
        public void FirePoseReady(bool _isReady)
        {
            // Leaving the pose returns to Idle only from PoseReady, so a RelBullet state set by
            // StopAttack is kept.
            if (!_isReady)
            {
                if (AttackState == AttackStatus.PoseReady)
                    AttackState = AttackStatus.Idle;
                return;
            }
            // Reaching the pose clears the pending request, so a later RequestPose can raise the
            // event again.
            mPoseRequested = false;
            AttackState = AttackStatus.PoseReady;
            // The control may fire the moment the pose is reached.
            if (WeaponControl != null && WeaponControl.CanFire_PoseReady())
                mWeapon.FirePressed();
        }

        private void RequestPose()
        {
            // Repeated requests before the pose arrives raise Event_PlayerReadyAttackPose only
            // once.
            if (mPoseRequested)
                return;
            mPoseRequested = true;
            if (Event_PlayerReadyAttackPose != null) Event_PlayerReadyAttackPose();
        }

        private void StopAttack()
        {
            if (mWeapon != null)
                mWeapon.FireReleased();
            // A stop during a reload waits in RelBullet, and Update returns the state to Idle when
            // the reload ends.
            AttackState = mWeapon != null && mWeapon.IsReloading ? AttackStatus.RelBullet : AttackStatus.Idle;
            mPoseRequested = false;
            // Every stop lowers the scope.
            if (IsSniperScopeOn)
                SetScope(false);
            if (Event_PlayerStopAttackPose != null) Event_PlayerStopAttackPose();
        }

        private void SetScope(bool _isOn)
        {
            if (IsSniperScopeOn == _isOn)
                return;
            IsSniperScopeOn = _isOn;
            if (Event_ScopeOn != null) Event_ScopeOn(_isOn);
        }

        private void Update()
        {
            // Every cached weapon, including other players' and monsters', is ticked each frame
            // before the local checks that can return early.
            foreach (var weapons in mPlayerWeapons.Values)
                foreach (var w in weapons)
                    w.Update();

            if (!CharacterStatus.IsExists)
                return;
            // Until the local player's slot-0 weapon can be built, the rest of Update is skipped.
            if (mWeapon == null)
            {
                IWeapon mine = GetPlayerWeapon(CharacterStatus.Instance.MinePlayerID, 0);
                if (mine == null)
                    return;
                SetWeapon(mine);
            }

            // Compared with the last frame's value; e.g. true then false moves RelBullet to Idle
            // and raises Event_WeaponReload(false).
            if (mWeapon.IsReloading != mWasReloading)
            {
                mWasReloading = mWeapon.IsReloading;
                if (AttackState == AttackStatus.RelBullet && !mWasReloading)
                    AttackState = AttackStatus.Idle;
                if (Event_WeaponReload != null) Event_WeaponReload(mWasReloading);
            }

            // The aim is refreshed before the state machine, so a shot fired this frame uses this
            // frame's aim.
            UpdateAim();

            // RelBullet has no case; it only leaves through the reload change above.
            switch (AttackState)
            {
                case AttackStatus.Idle:
                    // In Idle the control can ask for the pose every frame; RequestPose ignores
                    // repeats.
                    if (WeaponControl.CanFirePose_Update())
                        RequestPose();
                    break;
                case AttackStatus.PoseReady:
                    // In PoseReady the control may fire and stop in the same frame, with firing
                    // first.
                    if (WeaponControl.CanFire_Update())
                        mWeapon.FirePressed();
                    if (WeaponControl.CanFireStop_Update())
                        StopAttack();
                    break;
            }
        }

        /// <summary>Aims along the camera's view: the first thing the view ray meets, or a far point.</summary>
        private void UpdateAim()
        {
            // Without a camera, the aim keeps its previous values.
            Transform cam = CameraControlManager.IsExists ? CameraControlManager.Instance.MainCamTrans : null;
            if (cam == null)
                return;
            Ray ray = new Ray(cam.position, cam.forward);
            RaycastHit hit;
            // The local player's bullet mask without the penetration buff, so obstacles still
            // block the aim.
            int layer = GetBulletHitLayer(CharacterStatus.Instance.MinePlayerID, false);
            if (Physics.Raycast(ray, out hit, AIM_DISTANCE, layer))
            {
                CamAimHitInfo = hit;
                AimHitPoint = hit.point;
                NetworkFrame frame = hit.collider.GetComponentInParent<NetworkFrame>();
                // Hitting a NetworkFrame that is not a teammate marks the aim as on an enemy; any
                // other collider does not.
                IsAimEnemy = frame != null && !CharacterStatus.Instance.IsTeammate(frame.PlayerID);
            }
            else
            {
                // A miss clears the hit info and aims at the point AIM_DISTANCE along the view.
                CamAimHitInfo = new RaycastHit();
                AimHitPoint = ray.GetPoint(AIM_DISTANCE);
                IsAimEnemy = false;
            }
        }

        public Vector3 GetMyThrowPos()
        {
            // Without a camera the world forward is used.
            Vector3 forward = CameraControlManager.IsExists && CameraControlManager.Instance.MainCamTrans != null
                ? CameraControlManager.Instance.MainCamTrans.forward : Vector3.forward;
            // The body point moved along the camera's forward by the local player's throw offset.
            return CharacterStatus.Instance.GetLocalPlayerBodyPoint() + forward * CharacterStatus.Instance.GetLocalPlayerThrowOffset();
        }
        #endregion

        #region shots
        /// <summary>A shot every client plays: the shooter's weapon in that slot fires along the given ray.</summary>
        public void PlayerShoot(int _rid, Vector3 _pos, Vector3 _dir, byte _shootType, int _weaponIndex)
        {
            // The slot's weapon is built on demand. A shot from a player whose weapon cannot be
            // built is dropped without the shoot event.
            IWeapon weapon = GetPlayerWeapon(_rid, _weaponIndex);
            if (weapon == null)
                return;
            weapon.Shot(new ShotDetail(_rid, _pos, _dir, _weaponIndex));
            if (Event_SomebodyShoot != null) Event_SomebodyShoot(_rid);
        }

        public void OnTeamFindEnemy(int _rid)
        {
            if (Event_TeamFindEnemy != null) Event_TeamFindEnemy(_rid);
        }

        /// <summary>
        /// A spread shot: the aim turns by a random yaw in [_scatterY, _scatterX] and pitch in
        /// [_rateY, _rateX] (each to either side when _bothSides), and the point it meets is returned.
        /// </summary>
        public static Vector3 CalculateTrajectory(Vector3 _pos, Quaternion _rot, float _scatterX, float _scatterY, float _rateX, float _rateY, int _layer, bool _bothSides)
        {
            // The Y arguments are the lower bounds and the X ones the upper bounds, both
            // inclusive. E.g. scatter 1 to 3 and rate 0 to 2 with _bothSides can give a yaw of -2
            // and a pitch of 1.
            float yaw = UnityEngine.Random.Range(_scatterY, _scatterX);
            float pitch = UnityEngine.Random.Range(_rateY, _rateX);
            // Each sign is chosen on its own with a 50% chance.
            if (_bothSides && UnityEngine.Random.value < 0.5f) yaw = -yaw;
            if (_bothSides && UnityEngine.Random.value < 0.5f) pitch = -pitch;
            // Pitch turns about the x axis and yaw about the y axis, both relative to _rot.
            Ray ray = new Ray(_pos, _rot * Quaternion.Euler(pitch, yaw, 0f) * Vector3.forward);
            RaycastHit hit;
            return Physics.Raycast(ray, out hit, AIM_DISTANCE, _layer) ? hit.point : ray.GetPoint(AIM_DISTANCE);
        }
        #endregion

        #region layers
        /// <summary>What a shooter's bullets can hit: enemies of the shooter's team; a penetrating shooter passes through obstacles.</summary>
        public int GetBulletHitLayer(int _shooterRID, bool _considerPenetrateBuff)
        {
            // The mask is chosen by whether the shooter is on the local player's team.
            bool hostile = !IsSameTeamAsMine(_shooterRID);
            int layer = (int)LayerManager.AttackHitLayer;
            if (hostile)
            {
                // A hostile shooter's bullets gain the player, player-skill-item and
                // UchihaObitoLayer layers and lose the enemy ones.
                layer |= (int)(LayerManager.PlayerLayer | LayerManager.PlayerSkillItemLayer | LayerManager.UchihaObitoLayer);
                layer &= ~(int)(LayerManager.EnemyLayer | LayerManager.EnemySkillItemLayer);
            }
            // With the penetrating buff the mask is replaced rather than combined. Only the target
            // unit layers remain, so the other AttackHitLayer layers no longer stop the shot.
            if (_considerPenetrateBuff && CharacterStatus.Instance.HasBuff(_shooterRID, BuffStatus.Penetrating))
                layer = hostile ? (int)(LayerManager.PlayerLayer | LayerManager.UchihaObitoLayer) : (int)LayerManager.EnemyLayer;
            return layer;
        }

        public int GetSkillHitLayer(int _userRID, string _skillID)
        {
            // Skills use the same mask as bullets, without the penetration buff.
            return GetBulletHitLayer(_userRID, false);
        }

        /// <summary>The layer a thrown or fired body of the user's side is put on.</summary>
        public int GetEntityBulletLayer(int _userRID, string _skillID, DamageSource _source)
        {
            // Bodies of the local player's team go on the player bullet layer, all others on the
            // enemy bullet layer.
            return IsSameTeamAsMine(_userRID) ? LayerManager.PlayerBulletLayerValue : LayerManager.EnemyBulletLayerValue;
        }

        private static bool IsSameTeamAsMine(int _rid)
        {
            var status = CharacterStatus.Instance;
            // Monsters get their team from MonsterManager and players from CharacterStatus; the
            // result is compared with the local player's team.
            int team = GameLogic.IsMonster(_rid) ? MonsterManager.GetTeam(_rid) : status.GetPlayerTeam(_rid);
            return team == status.GetPlayerTeam(status.MinePlayerID);
        }
        #endregion

        #region damage
        public csRayHitResult[] CalculateDamage_Ray(int _user, int _weaponIndex, string _id, DamageSource _source, Ray[] _rays, bool _isDistanceDecay)
        {
            // One result per ray, in ray order; a miss keeps a default hit and an empty
            // collection.
            var results = new csRayHitResult[_rays.Length];
            // This mask honours the penetrating buff, unlike the area methods.
            int layer = GetBulletHitLayer(_user, true);
            // A negative weapon index falls back to slot 0.
            IWeapon weapon = GetPlayerWeapon(_user, _weaponIndex < 0 ? 0 : _weaponIndex);
            for (int i = 0; i < _rays.Length; i++)
            {
                RaycastHit hit;
                var hits = new csHitCollection();
                if (Physics.Raycast(_rays[i], out hit, AIM_DISTANCE, layer))
                {
                    // Only the first collider along each ray is collected.
                    CollectHitTarget(_user, hit.collider, hit.point, _id, ref hits);
                    // Weapon shots spawn the weapon's hit effect at the point, facing along the
                    // ray.
                    if (_source == DamageSource.Weapon && weapon != null && !string.IsNullOrEmpty(weapon.WData.HitEffectName) && SpawnManager.IsExists)
                        SpawnManager.Instance.SpawnUnit("effect/hit_effect", weapon.WData.HitEffectName, hit.point, Quaternion.LookRotation(_rays[i].direction), null, 30);
                    // Each ray resolves and reports its own hits, with the hit distance used for
                    // range fall-off.
                    ResolveHits(_user, weapon, _id, _source, _isDistanceDecay, hit.distance, hits, _rays[i].origin, _rays[i].direction, hit.point);
                }
                // IsHitPlayer comes from this ray's own collection.
                results[i] = new csRayHitResult(hit, hits.IsHitPlayer);
            }
            return results;
        }

        /// <summary>A blast: everything within the radius whose direction from the centre is within the cone (-1 all round, 0 the front half).</summary>
        public csHitCollection CalculateDamage_Sphere(int _user, int _weaponIndex, string _id, DamageSource _source, Vector3 _pos, Vector3 _dir, float _radius, float _minDot)
        {
            var hits = new csHitCollection();
            // The mask ignores penetration; candidates are filtered by their angle from the
            // centre.
            foreach (var col in Physics.OverlapSphere(_pos, _radius, GetBulletHitLayer(_user, false)))
            {
                Vector3 to = col.transform.position - _pos;
                // A collider exactly at the centre always passes. E.g. _minDot 0 drops one behind
                // _dir, and 0.5 keeps only those within 60 degrees.
                if (_minDot > -1f && to.sqrMagnitude > 0f && Vector3.Dot(_dir.normalized, to.normalized) < _minDot)
                    continue;
                // Targets are taken at their transform position, not at a surface point.
                CollectHitTarget(_user, col, col.transform.position, _id, ref hits);
            }
            // Area hits never decay with distance, and the blast centre is reported as the hit
            // position.
            ResolveHits(_user, GetPlayerWeapon(_user, Mathf.Max(0, _weaponIndex)), _id, _source, false, 0f, hits, _pos, _dir, _pos);
            return hits;
        }

        /// <summary>Everything within _radius of the segment from _pos along _dir, _length long.</summary>
        public csHitCollection CalculateDamage_Capsule(int _user, int _weaponIndex, string _id, DamageSource _source, Vector3 _pos, Vector3 _dir, float _length, float _radius)
        {
            var hits = new csHitCollection();
            Vector3 dir = _dir.normalized;
            // A bounding sphere around the segment's middle catches every candidate; e.g. length
            // 10 and radius 1 gives a sphere of radius 6 centred 5 along _dir.
            foreach (var col in Physics.OverlapSphere(_pos + dir * (_length * 0.5f), _length * 0.5f + _radius, GetBulletHitLayer(_user, false)))
            {
                Vector3 p = col.transform.position;
                // Projecting onto the segment and clamping finds the closest point. E.g. with
                // length 10, a collider 12 along and 0.5 off is measured from the end, about 2.06
                // away, and is dropped for radius 1.
                float along = Mathf.Clamp(Vector3.Dot(p - _pos, dir), 0f, _length);
                if (Vector3.Distance(p, _pos + dir * along) <= _radius)
                    CollectHitTarget(_user, col, p, _id, ref hits);
            }
            // The segment's end is reported as the hit position.
            ResolveHits(_user, GetPlayerWeapon(_user, Mathf.Max(0, _weaponIndex)), _id, _source, false, 0f, hits, _pos, _dir, _pos + dir * _length);
            return hits;
        }

        /// <summary>A beam as thick as _radius, _distance long.</summary>
        public csHitCollection CalculateDamage_SphereRay(int _user, int _weaponIndex, string _id, DamageSource _source, Vector3 _pos, Vector3 _dir, float _radius, float _distance)
        {
            // The distance becomes the capsule's length and the radius its thickness.
            return CalculateDamage_Capsule(_user, _weaponIndex, _id, _source, _pos, _dir, _distance, _radius);
        }

        /// <summary>A blast that hurts only the players in the radius that carry the given buff.</summary>
        public csHitCollection CalculateDamage_SpecialSelectRole(int _user, int _weaponIndex, string _id, DamageSource _source, Vector3 _pos, Vector3 _dir, float _radius, string _buff)
        {
            var hits = new csHitCollection();
            foreach (var col in Physics.OverlapSphere(_pos, _radius, GetBulletHitLayer(_user, false)))
            {
                NetworkFrame frame = col.GetComponentInParent<NetworkFrame>();
                // Only colliders under a NetworkFrame count. An empty buff id takes every such
                // unit; otherwise the unit needs at least one of that buff.
                if (frame != null && (string.IsNullOrEmpty(_buff) || BuffManager.Instance.GetBuffCount(frame.PlayerID, _buff) > 0))
                    CollectHitTarget(_user, col, col.transform.position, _id, ref hits);
            }
            ResolveHits(_user, GetPlayerWeapon(_user, Mathf.Max(0, _weaponIndex)), _id, _source, false, 0f, hits, _pos, _dir, _pos);
            return hits;
        }

        private void ResolveHits(int _user, IWeapon _weapon, string _id, DamageSource _source, bool _isDistanceDecay, float _distance, csHitCollection _hits, Vector3 _from, Vector3 _dir, Vector3 _hitPos)
        {
            // Damage is computed and applied here only when GameLogic.CalculateDamage allows it,
            // while the hits are sent to the server in every case.
            if (GameLogic.CalculateDamage())
            {
                CalculateAllSourceDamage(_user, _weapon, _id, _source, _isDistanceDecay, _distance, ref _hits);
                ClientHitResult(_user, _id, _hits, _from, _dir, _hitPos);
            }
            // Sent after any local application, with the same collection whose damage fields were
            // just filled.
            ClientData.Instance.SendHitInfo(_user, _id, _source, _hits, _from, _hitPos, _isDistanceDecay);
        }

        /// <summary>
        /// Sorts what a collider belongs to into the hit collection: a player or monster (once
        /// each; a head hit is a headshot, otherwise the weapon's critical chance decides),
        /// a zone or base point, or a skill item.
        /// </summary>
        public void CollectHitTarget(int _shooter, Collider _col, Vector3 _point, string _id, ref csHitCollection _hits)
        {
            NetworkFrame frame = _col.GetComponentInParent<NetworkFrame>();
            if (frame != null)
            {
                int rid = frame.PlayerID;
                var list = GameLogic.IsMonster(rid) ? _hits.Monsters : _hits.Players;
                // The shooter and units already listed are skipped, so a unit with several
                // colliders is counted once.
                if (rid == _shooter || list.Exists(h => h.RID == rid))
                    return;
                var result = new csSingleHitResult(rid) { DamageType = emHitType.Normal };
                CharacterStatus.PlayerStatus status;
                // The critical chance comes from the shooter's slot-0 weapon.
                IWeapon weapon = GetPlayerWeapon(_shooter, 0);
                // A headshot needs the hit collider to be the unit's own head transform, and
                // headshots skip the critical roll.
                if (CharacterStatus.Instance.Table.TryGetValue(rid, out status) && status.TargetHead() == _col.transform)
                    result.DamageType = emHitType.HeadShot;
                else if (weapon != null && UnityEngine.Random.value < weapon.WData.CriticalRate)
                    result.DamageType = emHitType.Critical;
                list.Add(result);
                return;
            }
            // Zones and base points share the Zones list, and a base point is recorded by its RID.
            ZoneBase zone = _col.GetComponentInParent<ZoneBase>();
            if (zone != null)
            {
                if (!_hits.Zones.Contains(zone.ZoneID)) _hits.Zones.Add(zone.ZoneID);
                return;
            }
            BasePoint point = _col.GetComponentInParent<BasePoint>();
            if (point != null)
            {
                if (!_hits.Zones.Contains(point.RID)) _hits.Zones.Add(point.RID);
                return;
            }
            SkillItemBase item = _col.GetComponentInParent<SkillItemBase>();
            // Skill items the shooter placed are not collected.
            if (item != null && item.UserID != _shooter && !_hits.SkillItems.Contains(item.SkillItemRID))
                _hits.SkillItems.Add(item.SkillItemRID);
        }

        /// <summary>
        /// The three damage values of a hit (negative, as HP changes): normal and critical hits on
        /// units, and the demolish damage on objects. Skills and items have their own rules.
        /// </summary>
        public void CalculateAllSourceDamage(int _shooter, IWeapon _weapon, string _id, DamageSource _source, bool _isDistanceDecay, float _distance, ref csHitCollection _hits)
        {
            float[] damage;
            switch (_source)
            {
                // Skill and item damage come from their managers; every other source, including
                // Weapon, uses the weapon formula.
                case DamageSource.Skill: damage = SkillManager.Instance.GetSkillDamage(_shooter, _weapon, _id, _isDistanceDecay, _distance); break;
                case DamageSource.Item: damage = ItemManager.Instance.GetItemDamage(_shooter, _id); break;
                default: damage = GetWeaponDamage(_shooter, _weapon, _isDistanceDecay, _distance); break;
            }
            // Index 0 is normal, 1 critical and 2 demolish; one set serves every target in the
            // collection.
            _hits.PlayerDamage = damage[0];
            _hits.PlayerCriticlDamage = damage[1];
            _hits.ItemDamage = damage[2];
        }

        /// <summary>
        /// Weapon damage falls off linearly past the base range over the decreasing range (floor
        /// 0.001, as for skills), is scaled by the shooter's damage (or demolish) adjusting, and a
        /// critical multiplies it by the weapon's critical multiplier.
        /// </summary>
        public static float[] GetWeaponDamage(int _shooter, IWeapon _weapon, bool _isDistanceDecay, float _distance)
        {
            float[] ret = new float[3];
            // A null weapon gives all zeros, so its hits do no damage.
            if (_weapon == null)
                return ret;
            WeaponData data = _weapon.WData;
            float ratio = 1f;
            // Worked: base range 20, decreasing range 10 and distance 25 give over 5 and ratio
            // 0.5; at 30 or beyond the ratio floors at 0.001.
            float over = _distance - data.BaseRange;
            if (_isDistanceDecay && over > 0f && data.DamageDecreasingRange > 0f)
                ratio = Mathf.Clamp((data.DamageDecreasingRange - over) / data.DamageDecreasingRange, 0.001f, 1f);
            var status = CharacterStatus.Instance;
            ret[0] = -data.Damage * ratio * status.GetDamageAdjusting(_shooter);
            // A multiplier of 1 or less counts as 1, so a critical is never weaker than a normal
            // hit.
            ret[1] = ret[0] * (data.CriticalMuti > 1f ? data.CriticalMuti : 1f);
            // Demolish damage uses the same fall-off but the shooter's demolish adjusting.
            ret[2] = -data.Damage * ratio * status.GetDemolishAdjusting(_shooter);
            return ret;
        }

        /// <summary>
        /// Applies damage this client worked out itself: each unit takes the normal or critical
        /// value less its defence (defence 1.25 takes 25% off), objects take the demolish value.
        /// </summary>
        public void ClientHitResult(int _shooter, string _id, csHitCollection _hits, Vector3 _from, Vector3 _dir, Vector3 _hitPos)
        {
            var status = CharacterStatus.Instance;
            foreach (var hit in _hits.Players)
            {
                float amount = hit.DamageType == emHitType.Normal ? _hits.PlayerDamage : _hits.PlayerCriticlDamage;
                // The factor is 2 minus defence, floored at 0: defence 0.8 gives 1.2 times the
                // damage, and 2 or more blocks it.
                amount *= Mathf.Max(0f, 2f - status.GetDefenceAdjusting(hit.RID));
                // Only a negative amount damages, and the drain uses the value DamagePlayer
                // returns, with the heal done here.
                if (amount < 0f)
                    DrainBlood(_shooter, hit.RID, _id, status.DamagePlayer(hit.RID, _shooter, amount, hit.DamageType), true);
                // Force is applied to every player hit, even when no damage landed.
                ApplySkillForce(hit.RID, _id, _hitPos);
                if (Event_SomebodyHit != null) Event_SomebodyHit(_shooter, hit.RID, _id, hit.DamageType);
            }
            foreach (var hit in _hits.Monsters)
            {
                // Monsters take damage without the defence factor, and only if CharacterStatus
                // tracks them.
                float amount = hit.DamageType == emHitType.Normal ? _hits.PlayerDamage : _hits.PlayerCriticlDamage;
                if (amount < 0f && status.Table.ContainsKey(hit.RID))
                    status.DamagePlayer(hit.RID, _shooter, amount, hit.DamageType);
                if (Event_HitMonster != null) Event_HitMonster(hit.RID, hit.DamageType);
            }
            foreach (int zoneID in _hits.Zones)
            {
                ZoneBase zone;
                if (ZoneManager.Instance != null && ZoneManager.Instance.Table.TryGetValue(zoneID, out zone))
                    zone.Durability += _hits.ItemDamage;
            }
            foreach (int itemID in _hits.SkillItems)
            {
                SkillItemBase item;
                if (SkillManager.IsExists && SkillManager.Instance.SkillItemCollect.TryGetValue(itemID, out item))
                {
                    item.SetHP(item.HP + _hits.ItemDamage);
                    item.BeingHit(_from, _dir, _hitPos, _id);
                    // Skill item hits are always reported to listeners as Normal.
                    if (Event_HitSkillItem != null) Event_HitSkillItem(_shooter, emHitType.Normal);
                }
            }
        }

        /// <summary>The server's result for a player: HP becomes what is left.</summary>
        public bool DealWithPlayerHit(int _shooter, int _target, string _itemID, float _hpPatch, float _hpLeft, Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, emHitType _hitType, ref Transform _trans, bool _showEffect)
        {
            CharacterStatus.PlayerStatus status;
            // An unknown target changes nothing and returns false.
            if (!CharacterStatus.IsExists || !CharacterStatus.Instance.Table.TryGetValue(_target, out status))
                return false;
            // HP is set to the server's remaining value, not adjusted by the patch.
            CharacterStatus.Instance.SetPlayerHP(_target, _hpLeft);
            _trans = status.TargetBody();
            ApplySkillForce(_target, _itemID, _hitPos);
            // Blood is shown only for real damage (a negative patch) and only when asked.
            if (_showEffect && _hpPatch < 0f)
                ShowHitBloodEffect(HIT_BLOOD_EFFECT, _hitPos, _fireDir, _itemID);
            if (GameLogic.IsMonster(_target))
            {
                if (Event_HitMonster != null) Event_HitMonster(_target, _hitType);
            }
            else if (Event_SomebodyHit != null)
                Event_SomebodyHit(_shooter, _target, _itemID, _hitType);
            // Here the drain only raises its event.
            DrainBlood(_shooter, _target, _itemID, _hpPatch, false);
            return true;
        }

        /// <summary>
        /// A skill with a lifesteal bonus (攻擊吸血加成) that hurt someone drains blood: where this
        /// client works out damage the shooter heals by that share of it (the server sends its own
        /// heal otherwise).
        /// </summary>
        private void DrainBlood(int _shooter, int _victim, string _skillID, float _damage, bool _heal)
        {
            Data_CharacterSkill skill;
            // Nothing happens for a heal or zero damage, an unknown skill id, or a skill whose
            // bonus is not positive.
            if (_damage >= 0f || Data.CharacterSkill == null || !Data.CharacterSkill.TryGet(_skillID, out skill) || skill.攻擊吸血加成 <= 0f)
                return;
            if (_heal)
                CharacterStatus.Instance.HealPlayer(_shooter, _shooter, -_damage * skill.攻擊吸血加成);
            if (Event_SomebodyDrainBlood != null) Event_SomebodyDrainBlood(_shooter, _victim, _skillID);
        }

        /// <summary>
        /// A skill hit that gives force (擊中給力) knocks the unit away from where it hit; a black
        /// hole instead pulls it there over the skill's flight time (技能作用飛行時間, ms).
        /// </summary>
        private void ApplySkillForce(int _target, string _skillID, Vector3 _hitPos)
        {
            Data_CharacterSkill skill;
            CharacterStatus.PlayerStatus status;
            if (Data.CharacterSkill == null || !Data.CharacterSkill.TryGet(_skillID, out skill) || skill.擊中給力 <= 0f ||
                !CharacterStatus.Instance.Table.TryGetValue(_target, out status) || status.TargetBody() == null)
                return;
            // 技能群組 is cast to SkillType, and only BlackHole pulls instead of pushing.
            SkillType type = (SkillType)skill.技能群組;
            if (type == SkillType.BlackHole)
            {
                // E.g. 500 ms becomes 0.5 s.
                float duration = skill.技能作用飛行時間 * 0.001f;
                CharacterStatus.Instance.PullPlayerToDestination(_target, _hitPos, duration);
                if (Event_PullPlayer != null) Event_PullPlayer(_target, type, _hitPos, duration);
                return;
            }
            // The push points from the hit position to the unit's body and is not normalised here.
            Vector3 dir = status.TargetBody().position - _hitPos;
            CharacterStatus.Instance.AddForceToPlayer(_target, dir, skill.擊中給力, false);
            if (Event_AddForceToPlayer != null) Event_AddForceToPlayer(_target, type, dir, skill.擊中給力);
            // Both force events fire for every knock-back.
            if (Event_PlayerKnockBack != null) Event_PlayerKnockBack(_target, dir, skill.擊中給力);
        }

        public bool DealWithZoneHit(int _shooter, int _target, float _hpPatch, float _hpLeft, emHitType _hitType, ref Transform _trans, bool _showEffect)
        {
            ZoneBase zone;
            if (ZoneManager.Instance == null || !ZoneManager.Instance.Table.TryGetValue(_target, out zone))
                return false;
            // Durability takes the server's remaining value.
            zone.Durability = _hpLeft;
            _trans = zone.transform;
            return true;
        }

        public bool DealWithSkillItemHit(int _shooter, int _target, string _itemID, float _hpPatch, float _hpLeft, Vector3 _firePos, Vector3 _fireDir, Vector3 _hitPos, emHitType _hitType, ref Transform _trans, bool _showEffect)
        {
            SkillItemBase item;
            if (!SkillManager.IsExists || !SkillManager.Instance.SkillItemCollect.TryGetValue(_target, out item))
                return false;
            // HP takes the server's value. The hit reaction plays only when effects are shown, but
            // the event always fires.
            item.SetHP(_hpLeft);
            _trans = item.transform;
            if (_showEffect)
                item.BeingHit(_firePos, _fireDir, _hitPos, _itemID);
            if (Event_HitSkillItem != null) Event_HitSkillItem(_shooter, _hitType);
            return true;
        }

        public bool DealWithPointHit(int _shooter, int _target, float _hpPatch, float _hpLeft, emHitType _hitType, ref Transform _trans)
        {
            // A missing manager or an unknown point returns false.
            BasePoint point = BasePointManager.Instance != null ? BasePointManager.Instance.GetPointByRID(_target) : null;
            if (point == null)
                return false;
            // The point receives the remaining value through Damage.
            point.Damage(_hpLeft);
            _trans = point.transform;
            return true;
        }

        /// <summary>A hit effect facing back along the shot; a weapon item's own hit effect replaces the default.</summary>
        public void ShowHitBloodEffect(string _effect, Vector3 _pos, Vector3 _dir, string _itemID)
        {
            Data_Item item;
            // A weapon item with its own hit effect overrides _effect; other ids keep the effect
            // passed in.
            if (!string.IsNullOrEmpty(_itemID) && Data.Item != null && Data.Item.TryGet(_itemID, out item) && item != null && !string.IsNullOrEmpty(item.IWeapon.HitEffect))
                _effect = item.IWeapon.HitEffect;
            // A zero direction is skipped, as LookRotation needs a non-zero vector.
            if (SpawnManager.IsExists && _dir != Vector3.zero)
                SpawnManager.Instance.SpawnUnit("effect/hit_effect", _effect, _pos, Quaternion.LookRotation(-_dir), null, 30);
        }
        #endregion
    }
}

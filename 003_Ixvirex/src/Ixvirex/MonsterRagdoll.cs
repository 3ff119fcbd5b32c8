/*
 * Physics ragdoll copy of a monster. SyncBone copies a live bone's pose onto the ragdoll bone
 * paired with it by name. AddForce activates the ragdoll, frees its rigidbodies and launches the
 * one nearest the hit; after a delay, Close makes them kinematic again and hides the ragdoll. A
 * linked weapon is switched and cleared when the ragdoll closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    public class MonsterRagdoll : MonoBehaviour
    {
        /// <summary>
        /// These are parallel lists: the key at an index names the bone whose transform sits at the
        /// same index in BoneMappingValues, so both lists must keep the same length and order.
        /// </summary>
        [SerializeField]
        public List<string> BoneMappingKeys = new List<string>();
        [SerializeField]
        public List<Transform> BoneMappingValues = new List<Transform>();

        [SerializeField]
        Transform m_BoneRoot;
        [SerializeField]
        Rigidbody[] m_RigidbodyList = new Rigidbody[0];

        WeaponOperator mLinkedWeapon;

        #region Property

        public Rigidbody[] RigidbodyList
        {
            get { return m_RigidbodyList; }
            set { m_RigidbodyList = value; }
        }
        public Transform BoneRoot
        {
            get { return m_BoneRoot; }
        }

        #endregion

        public void SetWeapon(WeaponOperator _weapon)
        {
            mLinkedWeapon = _weapon;
        }

        public void SyncBone(string _key, Vector3 _pos, Quaternion _rot, int _layer)
        {
            int index = BoneMappingKeys.IndexOf(_key);
            // Unknown bone names are logged and skipped.
            if (index <= -1)
            {
                DebugHelper.LogFormat("無對應的Bone: {0}", _key);
                return;
            }

            Transform bone = BoneMappingValues[index];
            bone.position = _pos;
            bone.rotation = _rot;
            bone.gameObject.layer = _layer;
        }

        public void AddForce(Vector3 _hit, float _impluse, float _closingTime = 3f)
        {
            if (m_RigidbodyList == null || m_RigidbodyList.Length == 0) { return; }

            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject.
            gameObject.SetActive(true);

            // The first rigidbody seeds the nearest-bone search; if it is null, a squared distance
            // of 10000 is used as the starting value instead.
            float distance_2 = 10000f;
            Rigidbody bone = m_RigidbodyList[0];
            if (bone != null)
            {
                distance_2 = (_hit - bone.transform.position).sqrMagnitude;
            }

            for (int i = 0; i < m_RigidbodyList.Length; i++)
            {
                Rigidbody rb = m_RigidbodyList[i];
                if (rb == null) { continue; }

                rb.isKinematic = false;

                float temp = (_hit - rb.transform.position).sqrMagnitude;
                if (temp < distance_2)
                {
                    distance_2 = temp;
                    bone = rb;
                }
            }

            // Example: a hit at (0,0,0) and a nearest bone at (3,0,4) give direction (0.6,0,0.8);
            // forcing y to 1 gives (0.6,1,0.8), and times 25 that is a velocity of (15,25,20).
            // Every launch therefore gets a fixed upward component.
            Vector3 fixHit = (bone.transform.position - _hit).normalized;
            fixHit.y = 1f;
            bone.velocity = fixHit * _impluse;

            StartCoroutine(DelayToClose(_closingTime));
        }

        public void Close()
        {
            for (int i = 0; i < m_RigidbodyList.Length; i++)
            {
                Rigidbody rb = m_RigidbodyList[i];
                if (rb == null) { continue; }

                rb.isKinematic = true;
            }

            // Deactivating the object also stops any pending DelayToClose coroutine.
            gameObject.SetActive(false);

            if(mLinkedWeapon != null)
            {
                mLinkedWeapon.SetRagDoll();
                mLinkedWeapon.Clear();
            }
        }

        IEnumerator DelayToClose(float _time)
        {
            yield return new WaitForSeconds(_time);

            Close();
        }
    }
}

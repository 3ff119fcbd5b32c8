/*
 * Each frame copies a target transform's rotation onto this object. With no target set it adopts
 * the main camera, and the rotation is copied from the following frame on.
 */
using UnityEngine;

namespace Ixvirex
{
    public class FollowRotation : MonoBehaviour {

        [SerializeField]
        private Transform m_FollowTrans;

        public void SetFollowTrans(Transform _followTrans)
        {
            m_FollowTrans = _followTrans;
        }

    	// Update is called once per frame
    	void Update () 
        {
            if(m_FollowTrans!=null)
            {
                transform.rotation = m_FollowTrans.rotation;
            }
            else
            {
                m_FollowTrans = Camera.main.transform;
            }
        }
    }
}

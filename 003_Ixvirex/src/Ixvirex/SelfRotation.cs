/*
 * Spins the object every frame about its own local z axis at m_AngularSpeed degrees per second,
 * scaled by Time.deltaTime so the speed does not depend on frame rate.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 挂在此脚本的物体会绕着自己的中心进行自转
    /// </summary>
    public class SelfRotation : MonoBehaviour
    {
        [SerializeField] float m_AngularSpeed = 100;

        private void Update ()
        {
            transform.rotation = transform.rotation * Quaternion.Euler( new Vector3( 0, 0, m_AngularSpeed * Time.deltaTime ) );
        }
    }
}

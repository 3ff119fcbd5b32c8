/*
 * Regenerates stamina in shared user data: while below max, each physics tick subtracts the
 * elapsed milliseconds from a countdown, and when it reaches zero one point is added and the
 * countdown restarts.
 */
using UnityEngine;

namespace Ixvirex
{
    class EnergyRegainer : MonoBehaviour
    {
        /// <summary>
        /// 120 000 ms, which is two minutes per point.
        /// </summary>
        private int mRegainingGap = 120 * 1000;

        [ContextMenu("test")]
        void Test()
        {
            ClientData.Instance.UserData.CurrentStamina = 0;
        }

        void FixedUpdate()
        {
            var _userData = ClientData.Instance.UserData;

            if (_userData.CurrentStamina >= _userData.MaxStamina)
            {
                return;
            }

            _userData.NextStaminaRegaining -= (int)(Time.fixedDeltaTime * 1000f);

            if (_userData.NextStaminaRegaining <= 0)
            {
                _userData.NextStaminaRegaining = mRegainingGap;
                _userData.CurrentStamina = Mathf.Clamp(_userData.CurrentStamina + 1, 0, _userData.MaxStamina);
            }
        }
    }
}

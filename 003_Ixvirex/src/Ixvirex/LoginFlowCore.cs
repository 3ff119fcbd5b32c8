/*
 * Chains the ILoginFlow components on this GameObject in component order, gives all of them
 * FailureHandle.Show as their failure handler, and starts the first one.
 */
using UnityEngine;

namespace Ixvirex
{
    public class LoginFlowCore : MonoBehaviour
    {
        [SerializeField]
        private FailureHandle m_FailureHandle;

        private void Start()
        {
            ILoginFlow[] _loginFlow = GetComponents<ILoginFlow>();
            ILoginFlow _prev = null;
            // Walking backward gives each flow its successor. For example, with [DataUpdateMain,
            // Login2], DataUpdateMain gets Login2 as its next flow and starts first. Null entries
            // are skipped and linked over.
            for (int index = _loginFlow.Length - 1; index >= 0; index--)
            {
                if (_loginFlow[index] == null)
                {
                    continue;
                }
                _loginFlow[index].NextFlow = _prev;
                _loginFlow[index].OnFailure = m_FailureHandle.Show;

                _prev = _loginFlow[index];
            }

            if (_prev != null)
            {
                _prev.StartFlow();
            }
        }
    }
}

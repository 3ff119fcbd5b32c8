/*
 * Checks whether a runtime permission is granted and asks the user for it, mapping each
 * UserPermission to an Android permission through UniAndroidPermission. A static handler is
 * created lazily on first use. The request coroutine checks the current state first, prompts only
 * when the permission is not granted, and yields until the answer arrives.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Ixvirex
{
    public class PermissionManager
    {
        private interface IPermisionHandler
        {
            bool GetPermitState(UserPermission _p);
            IEnumerator RequestPermission_co(UserPermission _p);
        }

        private static IPermisionHandler smHandler;
        private class PermMock : IPermisionHandler
        {
            public PermMock() { }


            public bool GetPermitState(UserPermission _p)
            {
                return false;
            }

            public System.Collections.IEnumerator RequestPermission_co(UserPermission _p)
            {
                yield return new UnityEngine.WaitForSeconds(1.0f);
            }
        }

        private class PermAn : IPermisionHandler
        {
            public PermAn() { }

            public bool GetPermitState(UserPermission _p)
            {
                var promissType = GetMappedPermission(_p);

                return UniAndroidPermission.IsPermitted(promissType);
            }

            public System.Collections.IEnumerator RequestPermission_co(UserPermission _p)
            {
                var p = GetMappedPermission(_p);
                bool succeed = false;
                bool received = false;

                // The two callbacks only set flags. The loop below yields once per frame until one
                // of them fires, and the outcome is logged, not returned.
                UniAndroidPermission.RequestPremission(p,
                    () => { received = true; succeed = true; },
                    () => { received = true; succeed = false; });

                while (!received)
                {
                    yield return null;
                }

                if(succeed)
                {
                    DebugHelper.LogFormat("request perission suceed : {0}/{1}", _p, p);
                }
                else
                {
                    DebugHelper.LogWarningFormat("request perission was rejected !! {0}/{1}", _p, p);
                }
            }


            /// <summary>
            /// Only three UserPermission values are mapped. Any other value throws, and the
            /// exception propagates out of GetPermitState or the request coroutine.
            /// </summary>
            AndroidPermission GetMappedPermission(UserPermission _p)
            {
                switch (_p)
                {
                    case UserPermission.Location:
                        return AndroidPermission.ACCESS_FINE_LOCATION;
                    case UserPermission.ReadPhoneState:
                        return AndroidPermission.READ_PHONE_STATE;
                    case UserPermission.RecordAudio:
                        return AndroidPermission.RECORD_AUDIO;
                    default:
                        throw new Exception("沒有對應的權限項目 : " + _p);
                }
            }
        }

        private static bool Inited = false;
        static void Init()
        {
            if (Inited)
                return;
            // 確保全部的 app 都適用
            smHandler = new PermMock();

            // The PermMock assigned above is replaced at once, so every call goes to the Android
            // handler.
            smHandler = new PermAn();
            Inited = true;
        }
        public static bool IsPermitted(UserPermission _p)
        {
            Init();
            return smHandler.GetPermitState(_p);
        }

        public static System.Collections.IEnumerator ReuestPermission_co(UserPermission _p,MonoBehaviour _mono)
        {
            // Yields one frame first, so the state is read no earlier than the next frame.
            yield return null;
            if (IsPermitted(_p))
            {
                yield break;
            }
            // smHandler is already set because IsPermitted ran Init. The inner coroutine runs on
            // the given MonoBehaviour, which must stay active until it finishes.
            yield return _mono.StartCoroutine(smHandler.RequestPermission_co(_p));
        }
    }
}

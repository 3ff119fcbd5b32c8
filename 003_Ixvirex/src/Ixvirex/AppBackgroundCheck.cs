/*
 * Keeps one persistent object under Undead.Root that reports when the app goes to the background
 * or comes back. Init creates it only when no instance is registered, and Awake and OnDestroy set
 * and clear the static reference. Each pause change is written to the socket when a network
 * manager exists.
 */
using UnityEngine;
using Ixvirex.Networking;



namespace Ixvirex
{
    class AppBackgroundCheck : MonoBehaviour
    {
        static AppBackgroundCheck Instance;

        public static void Init()
        {
            if (Instance == null)
            {
                GameObject _instance = new GameObject("AppBackgroundCheck");
                _instance.AddComponent<AppBackgroundCheck>();
                _instance.transform.SetParent(Undead.Root.transform);
            }
        }

        void Awake()
        {
            Tools._Static.InitStaticVariable(this, ref Instance);
        }

        void OnDestroy()
        {
            Tools._Static.DestroyStaticVariable(this, ref Instance);
        }

        void OnApplicationPause(bool _isPause)
        {
            if (Ixvirex.Networking.NetworkManager.Instance != null)
            {
                if (_isPause)
                {
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket("appGoBackground");
                }
                else
                {
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket("appGoForeground");
                }
            }

            // Only resuming raises the local foreground event; pausing only sends the socket
            // message.
            if (!_isPause)
                SystemEventDispatcher.AppForeground();
        }
    }
}

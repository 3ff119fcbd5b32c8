using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Ixvirex
{
	internal partial class GameNetwork : MonoBehaviour, GSNetworkMonitor {
        #region fields

        private static GameNetwork Instance;

        int rpcSerNum = 0;
        ushort mViewID = 0;
        GSNetwork mGSNetworking = null;
        #endregion fields

        #region Event
        
        public static event System.Action<int> Event_LoadSceneFinished = (int _id) => {};
        public static event System.Action Event_OnConnected = () => {};
        public static event System.Action Event_OnDisconnected = () => {};

        public static event System.Action<int> Event_OnPeerConnected = (int _id) => {};
        public static event System.Action<int> Event_OnPeerDisconnected = (int _id) => {};
        #endregion Event

        #region public methods
        public static bool Inited {
			get {
                return Instance != null;
            }
        }

        public static GSNetwork GSNetworking {
            get { return Instance.mGSNetworking; }
        }

        public static int MyRid {
            get { return Instance.mMyRid; }
        }

        public static GameNetwork Create(GameObject _parent) {
            GameObject go = new GameObject("[game] GameNetwork");
            go.transform.parent = _parent.transform;

            bool openReport = ClientData.Instance.IsToggle("dump_report", false);
            TrafficMonitor.Init(openReport);

            return go.AddComponent<GameNetwork> ();
        }

        public static void RPC(ushort viewId, string _methodName, GSRPCMode _rpcMode, params object[] _data) {
            Instance.RPC_Internal(viewId, _methodName, _rpcMode, _data);
        }

        public static void RPC(string _methodName, GSRPCMode _rpcMode, params object[] _data) {
            Instance.RPC_Internal(_methodName, _rpcMode, _data);
        }

        public static void SpecificRPC(ushort viewId, string _methodName, GSRPCMode _rpcMode, GSRPCInfo _rpcInfo, params object[] _data) {
            Instance.RPC_Internal(viewId, _methodName, _rpcMode, _rpcInfo, _data);
        }

        public static void SpecificRPC(string _methodName, GSRPCMode _rpcMode, GSRPCInfo _rpcInfo, params object[] _data) {
            Instance.RPC_Internal(_methodName, _rpcMode, _rpcInfo, _data);
        }

        public static IEnumerator Connect_co() {
            yield return Instance.StartCoroutine(Instance.Connect_Internal_co());
        }
        void GSNetworkMonitor.OnPeerConnected(int _rid) {
            if (_rid == MyRid) {
#if ENABLE_DEBUG_LOG
                LOG.Warning("成功連至Server : ", _rid);
#endif
                if (Event_OnConnected != null) Event_OnConnected();
            } else {
#if ENABLE_DEBUG_LOG
                LOG.Warning("其他玩家連線進入 - ", _rid);
#endif
                if(Event_OnPeerConnected != null) Event_OnPeerConnected(_rid);

            }
        }
        void GSNetworkMonitor.OnPeerDisconnected(int _rid) {
            if (_rid == MyRid) {
#if ENABLE_DEBUG_LOG
                LOG.Warning("斷線了...  ", _rid);
#endif
                if (Event_OnDisconnected != null) Event_OnDisconnected();
            } else {
#if ENABLE_DEBUG_LOG
                LOG.Warning("其他玩家斷線離開 - ", _rid);
#endif
                if (Event_OnPeerDisconnected != null) Event_OnPeerDisconnected(_rid);

            }
        }

        public void RPC_LoadSceneFinished(GSRPCInfo _info, int _playerRid)
        {
            LOG.Log("Others LoadSceneFinished : ", _playerRid);
            Event_LoadSceneFinished(_playerRid);
        }

        GSRPCInfo gsRPCInfoStamp {
            get { return new GSRPCInfo(mMyRid, ++rpcSerNum); }
        }
        #endregion public methods
        int mMyRid {
            get { return ClientData.Instance.GameRoom.Rid; }
        }
        #region Cycle
        void Awake() {
            Tools._Static.InitStaticVariable(this, ref Instance);
        }
        void OnDestroy() {
            ClearNetworking();
            Tools._Static.DestroyStaticVariable(this, ref Instance);
        }
		
		void OnApplicationPause(bool _isPause)
		{
			if (!_isPause)
			{
                 string api = "remainingTime";
                 SocketRequestFactory.Create(SocketReqMode.Background, api)
                    .Send();
			}
		}
        #endregion Cycle

        void ClearNetworking() {
            if (mGSNetworking != null) {
                mGSNetworking.Dispose();
                mGSNetworking = null;
            }
        }
		
		void RPC_Internal (ushort viewId, string _methodName, GSRPCMode _rpcMode, params object[] _data) {
			RPC_Internal (viewId, _methodName, _rpcMode, gsRPCInfoStamp, _data);
		}

        void RPC_Internal(ushort viewId, string _methodName, GSRPCMode _rpcMode, GSRPCInfo _rpcInfo, params object[] _data) {
            if (mGSNetworking == null) {
				return;
			}
			    mGSNetworking.RPC(viewId, _methodName, _rpcMode, _rpcInfo, _data);
		}
		
		
		void RPC_Internal(string _methodName, GSRPCMode _rpcMode, params object[] _data) {
			RPC_Internal (mViewID, _methodName, _rpcMode, gsRPCInfoStamp, _data);
		}
		
		void RPC_Internal(string _methodName, GSRPCMode _rpcMode, GSRPCInfo _rpcInfo, params object[] _data) {
			mGSNetworking.RPC(mViewID, _methodName, _rpcMode, _rpcInfo, _data);
		}
		
		IEnumerator Connect_Internal_co () {
			GameCmdProcessor ();
			yield break;
		}
		
		void GameCmdProcessor() {
			mViewID = (ushort)Convert.ToInt32 (ClientData.Instance.GameRoom.Rid);
			LOG.LogFormat ("Create GameNetwork : GameCmdProcessor");

            this.mGSNetworking = NetworkStatus.GetNetwork(ClientData.Instance.GameRoom.NetworkType, ClientData.Instance.GameRoom.Rid, 50);
			LOG.Log("network : ", this.mGSNetworking);
            this.mGSNetworking.SetMonitor(this);
            this.mGSNetworking.SetRPCTarget(0, this);
		}

        #region RPC_Functions

        public void RPC_IAmHost(GSRPCInfo _info, int _playerRid)
        {
        }

        #endregion
    }
}

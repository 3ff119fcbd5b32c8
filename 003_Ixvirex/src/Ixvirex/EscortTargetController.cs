/*
 * Singleton escort target that the network drives. After Awake it registers itself as both the RPC
 * target and the passive observer for the fixed id 999. OnObserve passes position and yaw through
 * the stream and keeps the results as the end position and rotation. The state RPC plays the
 * matching animator state.
 */
namespace Ixvirex
{
    using System.Collections;
    using UnityEngine;

    public class EscortTargetController : MonoSingletonBase<EscortTargetController>, GSObservable
    {
        private Animator animator;
        public EscortTargetEff effCtrl;
        private State mState;

        void GSObservable.OnObserve(GSStream _stream, bool _writing)
        {
            Vector3 position = base.transform.position;
            // Yaw is sent in radians: degrees × 0.01745329. It is turned back into degrees with ×
            // 57.29578, so 90° becomes 1.5708 and returns as 90°.
            float y = (base.transform.rotation.eulerAngles.y * 0.01745329f); 
            _stream.Serialize(ref position);
            _stream.Serialize(ref y);
            // Both end values are assigned on every call, whether the stream is writing or
            // reading.
            this.SetEndPosition = position;
            if (y != float.NaN)
            {
                this.SetEndQuaternion = Quaternion.Euler(new Vector3(0f, y * 57.29578f, 0f));
            }
        }

        public Quaternion SetEndQuaternion { get; set; }

        public Vector3 SetEndPosition { get; set; }
        
        public enum State
        {
            Stop,
            Move
        }

        private void Awake()
        {
            // Takes the first Animator on this object or its children; the state RPC uses it.
            this.animator = base.GetComponentInChildren<Animator>();
            base.StartCoroutine(Init());
        }

        private IEnumerator Init()
        {
            GameNetwork.GSNetworking.SetRPCTarget(999, this);
            GameNetwork.GSNetworking.SetPassiveObserver(999, this);
            yield break;
        }

        private void Update()
        {
        }

        public void RPC_SetEscortTargetState(GSRPCInfo _info, int _sender, int _state)
        {
            // The int is cast directly to State: 0 plays "Stop", 1 plays "Move", and any other
            // value changes mState without playing an animation.
            this.mState = (State)_state;
            switch (this.mState)
            {
                case State.Stop:
                    this.animator.Play("Stop");
                    break;

                case State.Move:
                    this.animator.Play("Move");
                    break;
            }
        }
    }
}

/*
 * Base class for camera-wide replacement-shader effects. Run marks an effector Running. Stop marks
 * it Exit and raises a static ending event, which makes the material manager choose again which
 * effector's shader the main camera uses. The shader comes from mApplyShader, which the base class
 * leaves null.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
    public class EffectorBase
    {
        public enum eEffectorState
        {
            Running = 0,
            Leave,
            Exit,
        }

        // data
        protected Shader            mApplyShader = null;
        protected eEffectorState    mState;

        public EffectorBase()
        {
            mState  = eEffectorState.Exit;
        }

        // ---------

        public static event Action  Event_EffectorEnding = delegate {};

        // ---------

        public Shader Effector
        {
            get
            {
                return (mApplyShader == null ? null : mApplyShader);
            }
        }

        public eEffectorState State
        {
            get { return mState; }
        }

        public virtual void Run()
        {
            mState  = eEffectorState.Running;
        }

        public virtual void Stop()
        {
            mState  = eEffectorState.Exit;
            // The event is static, so it fires for every instance; the empty default handler lets
            // it be raised with no subscribers.
            Event_EffectorEnding ();
        }

        public virtual void Update()
        {
        }
    }
}

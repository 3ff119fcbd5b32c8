/*
 * Fades a character out. Materials are copied onto an alpha-blended shader, and each fixed step
 * their _TintColor alpha eases toward 0 while running and back toward 1 after Stop. The effect
 * reaches Exit and raises the updater-ending event only once alpha is back to at least 0.9, so the
 * manager keeps it on screen during the fade-in.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	public class Transparent : UpdaterBase
	{
        private float   mAlpha  = 1.0f;

        public Transparent(int _owner, MaterialHandlerPair[] _handlePair)
            : base(_owner)
        {
            mAlpha  = 1.0f;
            Initial(Shader.Find("Mobile/Role/Alpha Blended Single"), _handlePair, TransparentMaterialSetting);
        }

        public override void Stop()
        {
            mState  = eUpdaterState.Leave;
        }

        public override void Update()
        {
            switch(mState)
            {
                case Ixvirex.UpdaterBase.eUpdaterState.Running:
                    LerpMaterialAlpha (0.0f);
                    break;
                case Ixvirex.UpdaterBase.eUpdaterState.Leave:
                    {
                        LerpMaterialAlpha (1.0f);

                        // The fade eases rather than snaps. With a fixedDeltaTime of 0.02, each
                        // step closes 4% of the gap, so starting from alpha 0 it takes 57 steps to
                        // pass 0.9.
                        if(mAlpha >= 0.9f)
                        {
                            mState = UpdaterBase.eUpdaterState.Exit;
                            base.Stop ();
                        }
                    }

                    break;
            }
        }

        private void LerpMaterialAlpha(float _endAlpha)
        {
            mAlpha  = Mathf.Lerp (mAlpha, _endAlpha, Time.fixedDeltaTime * 2.0f);

            for(int i = 0; i < mApplyMaterials.Count; ++i)
            {
                Material[]  materials   = mApplyMaterials [ i ];
                if(materials == null) continue;
                for(int j = 0; j < materials.Length; ++j)
                {
                    if(materials [ j ] == null) continue;
                    if(materials [ j ].HasProperty("_TintColor") == false) continue;
                    materials [ j ].SetColor ("_TintColor", new Color(1,1,1, mAlpha));
                }
            }
        }

        public override void ChangeMaterial(MaterialHandlerPair[] _handlePair)
        {
            Initial(Shader.Find("Mobile/Role/Alpha Blended Single"), _handlePair, TransparentMaterialSetting);
        }

        public void TransparentMaterialSetting(ref Material _mat)
        {
            if(_mat == null)
            {
                return;
            }

            if(_mat.HasProperty("_TintColor") == false)
            {
                return;
            }

            // Uses the current mAlpha, so materials rebuilt mid-fade start at the same
            // transparency.
            _mat.SetColor ("_TintColor", new Color(1, 1, 1, mAlpha));
        }
	}
}

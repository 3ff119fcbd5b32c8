/*
 * Stealth effect. Each original material is copied onto a stealth shader. Where the copy has a
 * _NoiseMap slot, it gets the noise texture from a Stealth material in an effect asset bundle.
 * Stop moves to Leave, and the next Update completes the stop and raises the updater-ending event.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Stealth : UpdaterBase
    {
        public Stealth(int _owner, MaterialHandlerPair[] _handlePair)
            : base(_owner)
        {
            Initial(Shader.Find("Shader Forge/SaxEffect/Mobile_Stealth"), _handlePair, StealthMaterialSetting);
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
                    break;
                case Ixvirex.UpdaterBase.eUpdaterState.Leave:
                    base.Stop ();
                    break;
            }
        }

        public override void ChangeMaterial(MaterialHandlerPair[] _handlePair)
        {
            // The callback is passed here too, so materials rebuilt after a model change also get
            // the noise texture.
            Initial(Shader.Find("Shader Forge/SaxEffect/Mobile_Stealth"), _handlePair, StealthMaterialSetting);
        }

        /// <summary>
        /// Used as the MaterialSetting callback, so it runs for each new material that Initial
        /// builds. It leaves the material unchanged when the slot or the texture is missing.
        /// </summary>
        public void StealthMaterialSetting(ref Material _mat)
        {
            if(_mat == null)
            {
                return;
            }

            if(_mat.HasProperty("_NoiseMap") == false)
            {
                return;
            }

            Texture    noiseMap    = GetNoiseMap();

            if(noiseMap == null)
            {
                return;
            }

            _mat.SetTexture("_NoiseMap", noiseMap);
        }

        private Texture GetNoiseMap()
        {
            AssetBundle     mainBundle  = null;
            // The bundle comes from AssetMan.TryGetAsset. A missing bundle, material or property
            // gives null, and the last two cases are logged.
            if(AssetMan.TryGetAsset("effect/other_effect", out mainBundle))
            {
                Material mainMat    = mainBundle.LoadAsset("Stealth", typeof(Material)) as Material;

                if(mainMat == null)
                {
                    DebugHelper.LogError("沒有對應的Asset物件：Stealth");
                    return null;
                }

                // The loaded material's shader is looked up again by its own name through
                // Shader.Find before its properties are read.
                mainMat.shader  = Shader.Find(mainMat.shader.name);

                if(mainMat.HasProperty("_NoiseMap") == false)
                {
                    DebugHelper.LogErrorFormat("沒有對應的Property：_NoiseMap\n使用的shader：{0}", mainMat.shader.name);
                    return null;
                }

                return mainMat.GetTexture("_NoiseMap");
            }

            return null;
        }
	}
}

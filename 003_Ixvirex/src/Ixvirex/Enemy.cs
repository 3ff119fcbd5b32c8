/*
 * Outlines a character. Each renderer's original materials are copied unchanged, and one material
 * on the outline shader with a dark red _OutlineColor is appended to the copies. The manager swaps
 * these arrays onto the renderers. Stop only moves to Leave; the next Update calls the base Stop,
 * which sets Exit and raises the updater-ending event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	public class Enemy : UpdaterBase
	{
        public Enemy(int _owner, MaterialHandlerPair[] _handlePair)
            : base(_owner)
        {
            Initial(Shader.Find("Ixvirex/Tank/Outline"), _handlePair);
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
                    // Stopping takes one Update tick after Stop. Until then the state is Leave,
                    // which still counts as active.
                    base.Stop ();
                    break;
            }
        }

        public override void ChangeMaterial(MaterialHandlerPair[] _handlePair)
        {
            Initial(Shader.Find("Ixvirex/Tank/Outline"), _handlePair);
        }

        protected override void Initial(Shader _shader, MaterialHandlerPair[] _handlePair, MaterialSetting _callback = null)
        {
            if(_shader == null || _handlePair == null)
            {
                return;
            }

            if(mApplyMaterials == null)
                mApplyMaterials     = new List<Material[]>();

            mApplyMaterials.Clear();

            for(int i = 0; i < _handlePair.Length; ++i)
            {
                if(_handlePair[i] == null)
                    continue;

                if(_handlePair[i].MaterialList == null)
                    continue;

                // make new material

                Color   outlineColor    = new Color(0.63f, 0f, 0f);
                int     materialCount   = _handlePair[i].MaterialList.Length;
                // The array is one slot longer than the originals. For example, two source
                // materials give a three-slot array with the outline at index 2. Unity draws a
                // renderer's last submesh again for each extra material.
                Material[]  materials   = new Material[materialCount + 1];

                for(int j = 0; j < materialCount; ++j)
                {
                    Material     newMat = new Material(_handlePair[i].MaterialList[j]);
                    materials[j]        = newMat;
                }

                Material newOutlineMat = new Material(_shader);
                newOutlineMat.SetColor("_OutlineColor", outlineColor);
                newOutlineMat.SetFloat("_Outline", 0.015f);

                materials[materialCount]    = newOutlineMat;
                mApplyMaterials.Add(materials);
            }
        }
	}
}

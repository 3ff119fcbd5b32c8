/*
 * Base for per-character material effects. Initial builds, for each usable renderer record, copies
 * of its original materials on the effect's shader, and ReplaceMaterial puts those arrays on the
 * renderers. Subclasses drive State from Running through Leave to Exit in Update. Stop sets Exit
 * and raises a static event carrying the owner id, which the material manager uses to choose the
 * materials again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    public class UpdaterBase
    {
        public enum eUpdaterState
        {
            Running = 0,
            Leave,
            Exit,
        }

        /// <summary>
        /// Lets a subclass adjust each copied material before it is stored.
        /// </summary>
        public delegate void MaterialSetting(ref Material _mat);

        // data

        protected int       mOwner                  = int.MinValue; // character unique id
        protected List<Material[]>  mApplyMaterials = null;
        protected eUpdaterState     mState          = eUpdaterState.Exit;

        public UpdaterBase(int _owner)
        {
            mOwner  = _owner;
            mState  = eUpdaterState.Exit;
        }

        // ---------

        public static event Action < int >  Event_UpdaterEnding = delegate {};

        // ---------

        public eUpdaterState State
        {
            get { return mState; }
        }

        public void Run()
        {
            mState  = eUpdaterState.Running;
        }

        // 播放Material變回材質的表演
        public virtual void Stop()
        {
            mState  = eUpdaterState.Exit;
            // The empty default handler means this event can be raised with no subscribers.
            Event_UpdaterEnding(mOwner);
        }

        // _callback ： 設定新材質需要的材質屬性
        //              e.g. 在使用自訂義的function前請先用HasProperty檢查有無所需材質屬性
        // 使用於建構子與ChangeMaterial
        protected virtual void Initial(Shader _shader, MaterialHandlerPair[] _handlePair, MaterialSetting _callback = null)
        {
            if(_shader == null || _handlePair == null)
            {
                return;
            }

            if(mApplyMaterials == null)
                mApplyMaterials     = new List<Material[]>();

            // Cleared so that a rebuild after a model change replaces the old arrays instead of
            // appending to them.
            mApplyMaterials.Clear();

            for(int i = 0; i < _handlePair.Length; ++i)
            {
                // Skipped records add no entry, so the list can be shorter than _handlePair;
                // ReplaceMaterial skips the same records to stay aligned.
                if(_handlePair[i] == null)
                    continue;

                if(_handlePair[i].MaterialList == null)
                    continue;

                // make new material

                int     materialCount   = _handlePair [ i ].MaterialList.Length;
                Material[]  materials   = new Material[materialCount];

                for(int j = 0; j < materialCount; ++j)
                {
                    // Copying leaves the shared originals untouched, so Restore can put them back.
                    Material    newMat  = new Material(_handlePair[i].MaterialList[j]);
                    newMat.shader       = _shader;

                    if(_callback != null)
                    {
                        _callback (ref newMat);
                    }

                    materials [ j ] = newMat;
                }

                mApplyMaterials.Add(materials);
            }
        }

        // 將材質置換為此著色效果所需之材質
        public void ReplaceMaterial(MaterialHandlerPair[] _handlePair)
        {
            if(_handlePair == null || mApplyMaterials == null)
            {
                return;
            }

            // Skipped pairs have no entry in the list, as in Initial, so they don't advance the
            // index.
            int     applyMatIndex       = 0;
            for(int i = 0; i < _handlePair.Length; ++i)
            {
                if(_handlePair[i] == null || _handlePair [ i ].MaterialList == null)
                {
                    continue;
                }

                // Assumes the same record array that Initial used. For example, records [A, null,
                // B] give list entries 0 and 1, which go to A and B.
                _handlePair [ i ].Render.sharedMaterials    = mApplyMaterials [ applyMatIndex ];
                ++applyMatIndex;
            }
        }

        // ---------

        // 製作新的材質用於顯示著色效果
        public virtual void ChangeMaterial(MaterialHandlerPair[] _handlePair)
        {
        }

        public virtual void Update()
        {
        }
    }
}

/*
 * Decides which material effect each character shows and swaps renderer materials to match. For
 * each character id it keeps the renderers' original materials in MaterialTable and one handler
 * slot per effect type in HandlerTable. Applying an effect records the originals, starts the
 * handler and puts the top-priority active effect's materials on the renderers. When an updater
 * finishes, its ending event makes the manager show the next active effect or restore the
 * originals. Camera and character-status events drive apply and revert, and FixedUpdate ticks the
 * handlers and the current camera effector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Pairs a renderer with the shared materials it had when wrapped, so they can be put back
    /// later. A null renderer leaves the list null, which makes Initial and ReplaceMaterial skip
    /// the pair.
    /// </summary>
    public class MaterialHandlerPair
    {
        private Renderer        mRender;
        private Material[]  mMaterialList;

        public MaterialHandlerPair(Renderer _render)
        {
            mRender = _render;

            if(mRender == null)
            {
                return;
            }

            mMaterialList   = mRender.sharedMaterials;
        }

        public Renderer Render
        {
            get { return mRender; }
        }

        public Material[] MaterialList
        {
            get { return mMaterialList; }
        }

        public void Restore()
        {
            if(mRender == null)
            {
                return;
            }

            // Puts back the array captured at construction, undoing any effect's materials.
            mRender.sharedMaterials = mMaterialList;
        }
    }

    /// <summary>
    /// Reference-counts one effect updater for a character. Each Run adds a user, and Stop stops
    /// the updater only when the last user leaves. For example, two Runs and then one Stop leave it
    /// running; a second Stop stops it.
    /// </summary>
    public class MaterialHandler
    {
        private UpdaterBase     mUpdater;
        private int             mReference;

        public MaterialHandler(int _owner, MaterialManager.eMaterialType _type, MaterialHandlerPair[] _pairList)
        {
            mUpdater    = UpdaterFactory.Factory(_owner, _type, _pairList);
            mReference  = 0;
        }

        public void Update()
        {
            if(IsActive())
            {
                mUpdater.Update();
            }
        }

        public bool IsActive()
        {
            if(mUpdater == null)
                return false;

            // Leave still counts as active, so a fading effect keeps being updated and keeps its
            // priority until its updater reaches Exit.
            return (mUpdater.State != UpdaterBase.eUpdaterState.Exit);
        }

        public void Run()
        {
            if(mUpdater == null)
            {
                return;
            }

            mUpdater.Run();
            ++mReference;
        }

        public void Stop()
        {
            // Extra Stops at zero are ignored, so the count never goes negative.
            if(mUpdater == null || mReference <= 0)
            {
                return;
            }

            --mReference;

            if(mReference == 0)
            {
                mUpdater.Stop();
            }
        }

        public void ReplaceMaterial(MaterialHandlerPair[] _handlePair)
        {
            // Materials are swapped in only for an effect that has users and is not yet at Exit.
            if(mUpdater == null || mReference <= 0 || IsActive() == false || _handlePair == null)
            {
                return;
            }

            mUpdater.ReplaceMaterial(_handlePair);
        }

        public void ChangeMaterial(MaterialHandlerPair[] _handlePair)
        {
            if(mUpdater == null || _handlePair == null)
            {
                return;
            }

            // Unlike ReplaceMaterial, this rebuilds even an inactive handler, so the effect's
            // materials match the new renderers when it next runs.
            mUpdater.ChangeMaterial(_handlePair);
        }
    }

    public class MaterialManager : MonoBehaviour
    {
        /// <summary>
        /// The values double as indices into each character's handler array. Lower values win in
        /// ReplaceMaterial, and Total is the array length.
        /// </summary>
        public enum eMaterialType
        {
            Stealth = 0,
            Transparent,
            Enemy,
            Total,
        }

        public enum eEffectorType
        {
            Total = 0,
        }

        // support buffer
        private Dictionary<int, MaterialHandler[]>      mHandlerTable   = null;
        private Dictionary<int, MaterialHandlerPair[]>  mMaterialTable  = null;

        // -----

        void Start()
        {
            // These events are static, so the handlers added here are removed in OnDestroy;
            // otherwise the events would keep referencing a destroyed manager.
            UpdaterBase.Event_UpdaterEnding     += OnUpdaterEnding;
            EffectorBase.Event_EffectorEnding   += OnEffectorEnding;
            CameraControlManager.Event_HidePlayer   += OnCameraCloseMine;
            CharacterStatus.Event_RoleBuffChanged   += OnRoleBuffChanged;
            CharacterStatus.Event_RoleModelChanged  += OnRoleModelChanged;
            CharacterStatus.Event_RoleTeamChanged   += OnRoleTeamChanged;
        }

        void OnDestroy()
        {
            UpdaterBase.Event_UpdaterEnding     -= OnUpdaterEnding;
            EffectorBase.Event_EffectorEnding   -= OnEffectorEnding;
            CameraControlManager.Event_HidePlayer   -= OnCameraCloseMine;
            CharacterStatus.Event_RoleBuffChanged   -= OnRoleBuffChanged;
            CharacterStatus.Event_RoleModelChanged  -= OnRoleModelChanged;
            CharacterStatus.Event_RoleTeamChanged   -= OnRoleTeamChanged;
        }

        /// <summary>
        /// Handlers step once per physics step, which matches Transparent's use of
        /// Time.fixedDeltaTime in its fade.
        /// </summary>
        void FixedUpdate()
        {
            foreach (MaterialHandler[] handlerList in HandlerTable.Values)
            {
                for(int i = 0; i < handlerList.Length; ++i)
                {
                    if(handlerList[i] == null)
                    {
                        continue;
                    }

                    if(handlerList[i].IsActive() == false)
                    {
                        continue;
                    }

                    handlerList[i].Update();
                }
            }

            UpdateEffector();
        }

        public  Dictionary<int, MaterialHandler[]> HandlerTable
        {
            get
            {
                if(mHandlerTable == null)
                {
                    mHandlerTable   = new Dictionary<int, MaterialHandler[]>();
                }

                return mHandlerTable;
            }
        }

        public  Dictionary<int, MaterialHandlerPair[]> MaterialTable
        {
            get
            {
                if(mMaterialTable == null)
                {
                    mMaterialTable  = new Dictionary<int, MaterialHandlerPair[]>();
                }

                return mMaterialTable;
            }
        }

        /// <summary>
        /// The order matters. RegisterHandler reads MaterialTable[_rid], which RegisterMaterial
        /// creates, and ReplaceMaterial needs the handler that was just started.
        /// </summary>
        public void ApplyMaterial(int _rid, eMaterialType _type)
        {
            RegisterMaterial(_rid);
            RegisterHandler(_rid, _type);
            ReplaceMaterial(_rid);
        }

        /// <summary>
        /// Drops only one user of the effect. The updater starts leaving when the count reaches
        /// zero, and its ending event then picks the materials again.
        /// </summary>
        public void RevertMaterial(int _rid, eMaterialType _type)
        {
            if(HandlerTable.ContainsKey(_rid) == false)
            {
                return;
            }

            MaterialHandler[]   handlerList = HandlerTable [ _rid ];

            if(handlerList [ (int)_type ] != null)
            {
                handlerList [ (int)_type ].Stop();
            }
        }

        private void RegisterHandler(int _rid, eMaterialType _type)
        {
            if(HandlerTable.ContainsKey(_rid) == false)
            {
                // A new character gets one empty slot per effect type, three in all.
                HandlerTable.Add(_rid, new MaterialHandler[(int)eMaterialType.Total]);
            }

            MaterialHandler[]   handlerList = HandlerTable [ _rid ];

            if(handlerList [ (int)_type ] == null)
            {
                // Built from the materials recorded by RegisterMaterial, so the effect copies the
                // originals, not another effect's materials.
                handlerList [ (int)_type ]  = new MaterialHandler(_rid, _type, MaterialTable [ _rid ]);
            }

            handlerList [ (int)_type ].Run();
        }

        // 建立材質載點用於處理材質
        private void RegisterMaterial(int _rid)
        {
            // The record is captured once per character. Later calls keep the first record, so the
            // originals are not overwritten by effect materials already on the renderers.
            if(MaterialTable.ContainsKey(_rid) == false)
            {
                Renderer[]              renderList  = null;

                if(MonoSingletonBase<CharacterStatus>.Instance != null)
                {
                    renderList = MonoSingletonBase<CharacterStatus>.Instance.GetAllRenders ( _rid );
                }

                // With no CharacterStatus or no renderers the entry is an empty array, so later
                // steps find nothing to swap.
                MaterialHandlerPair[] materialList  = new MaterialHandlerPair[(renderList == null ? 0 : renderList.Length)];
                
                for(int i = 0; i < materialList.Length; ++i)
                    materialList[i] = new MaterialHandlerPair(renderList [ i ]);

                MaterialTable.Add(_rid, materialList);
            }
        }

        // 把當前材質置換成著色效果
        // 有些著色器需要過遊戲狀態改變
        // 著色效果否成功
        private bool ReplaceMaterial(int _rid)
        {
            // Returns true once the first active handler, in effect-type order, has put its
            // materials on the renderers. For example, with Stealth and Enemy both active,
            // Stealth's materials are shown and Enemy's outline is not. False means no active
            // effect or no records for the id.
            if(MaterialTable.ContainsKey(_rid) == false)
            {
                return false;
            }

            if(HandlerTable.ContainsKey(_rid) == false)
            {
                return false;
            }

            MaterialHandlerPair[]   materialList    = MaterialTable [ _rid ];

            if(materialList == null)
            {
                return false;
            }

            MaterialHandler[]       handlerList = HandlerTable [ _rid ];

            if(handlerList == null)
            {
                return false;
            }

            for(int i = 0; i < handlerList.Length; ++i)
            {
                if(handlerList [ i ] == null)
                {
                    continue;
                }

                if(handlerList [ i ].IsActive() == false)
                {
                    continue;
                }

                handlerList [ i ].ReplaceMaterial(materialList);
                return true;
            }

            return false;
        }

        // -----

        private void OnUpdaterEnding(int _owner)
        {
            // 置換失敗時會恢復材質
            if(ReplaceMaterial(_owner) == false)
            {
                // Nothing else is active, so the renderers go back to their original materials.
                RestoreMaterial(_owner);
            }
        }

        protected void RestoreMaterial(int _rid)
        {
            if(MaterialTable.ContainsKey(_rid) == false)
            {
                return;
            }

            MaterialHandlerPair[]   materialList    = MaterialTable [ _rid ];

            if(materialList == null)
            {
                return;
            }

            for(int i = 0; i < materialList.Length; ++i)
            {
                if(materialList [ i ] != null)
                {
                    materialList [ i ].Restore();
                }
            }
        }

        /// <summary>
        /// The camera event only concerns the local player, whose id comes from CharacterStatus.
        /// </summary>
        private void OnCameraCloseMine(bool _isClose)
        {
            // local player

            if(MonoSingletonBase<CharacterStatus>.Instance != null)
            {
                if(_isClose)
                {
                    ApplyMaterial(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, eMaterialType.Transparent);
                }
                else
                {
                    RevertMaterial (MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID, eMaterialType.Transparent);
                }
            }
        }

        private void OnRoleBuffChanged(int _rid, BuffStatus _buffType, bool _isApply)
        {
            // Only the Stealth buff maps to an effect; any other buff returns before this default
            // is used.
            eMaterialType   materialType    = eMaterialType.Transparent;

            switch(_buffType)
            {
                case BuffStatus.Stealth:
                    materialType = eMaterialType.Stealth;
                    break;
                default:
                    return;
            }

            if(MonoSingletonBase<CharacterStatus>.Instance != null)
            {
                if(_isApply)
                {
                    ApplyMaterial(_rid, materialType);
                }
                else
                {
                    RevertMaterial(_rid, materialType);
                }
            }
        }

        /// <summary>
        /// A new model brings new renderers. The old renderers get their originals back, the record
        /// is rebuilt from the new renderers, every handler rebuilds its materials, and the top
        /// active effect is applied again.
        /// </summary>
        private void OnRoleModelChanged(int _playerID)
        {
            if(MonoSingletonBase<CharacterStatus>.Instance == null)
                return;

            // 恢復原本的材質
            RestoreMaterial(_playerID);

            // 並清除掉材質載點
            if(MaterialTable.ContainsKey(_playerID) == false)
            {
                return;
            }

            // The removal is needed because RegisterMaterial only builds a record for an id that
            // has none.
            MaterialTable.Remove(_playerID);

            // 然後重新建立材質載點用於管理材質
            RegisterMaterial(_playerID);
            MaterialHandlerPair[]   materialList    = MaterialTable [ _playerID ];

            if(materialList == null)
            {
                return;
            }

            if(HandlerTable.ContainsKey(_playerID) == false)
            {
                return;
            }

            MaterialHandler[]       handlerList = HandlerTable [ _playerID ];

            if(handlerList == null)
            {
                return;
            }

            for(int i = 0; i < handlerList.Length; ++i)
            {
                if(handlerList [ i ] == null)
                {
                    continue;
                }

                handlerList [ i ].ChangeMaterial(materialList);
            }

            // 最後再將狀態與材質效果做結合成新的材質效果
            ReplaceMaterial(_playerID);
        }

        private void OnRoleTeamChanged(int _playerID, int _team, bool _isTeammate)
        {
            if(MonoSingletonBase<CharacterStatus>.Instance == null)
                return;
            
            // Non-teammates get the enemy outline; becoming a teammate drops one user of it.
            if(_isTeammate == false)
            {
                ApplyMaterial(_playerID, eMaterialType.Enemy);
            }
            else
            {
                RevertMaterial(_playerID, eMaterialType.Enemy);
            }
        }

        // ---

        // support buffer
        private EffectorBase[]  mEffectorList   = null;
        /// <summary>
        /// The effector whose shader is on the main camera, or null if none is set.
        /// </summary>
        private EffectorBase    mCurEffector    = null;

        public EffectorBase[] EffectorList
        {
            get
            {
                // Sized by eEffectorType.Total, with one slot per effector type.
                if(mEffectorList == null)
                    mEffectorList   = new EffectorBase[( int )eEffectorType.Total];

                return mEffectorList;
            }
        }

        private void OpenEffector(int _rid, eEffectorType _type)
        {
            if(MonoSingletonBase<CharacterStatus>.Instance == null)
                return;

            // Camera effects apply only to the local player.
            if(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID != _rid)
                return;

            if(EffectorList[( int )_type] == null)
            {
                EffectorList[( int )_type]  = EffectorFactory.Factory(_type);
            }

            EffectorList [ ( int )_type ].Run();

            ReplaceEffector();
        }

        private void ReplaceEffector()
        {
            if (mCurEffector != null) {
                // Clears the previous effector's shader before choosing again, so a stopped
                // effector's shader does not stay on the camera.
                Camera.main.ResetReplacementShader ();
            }

            mCurEffector    = null;

            for(int i = 0; i < EffectorList.Length; ++i)
            {
                if(EffectorList[i] == null)
                {
                    continue;
                }

                // The first slot not at Exit wins, so lower effector types take priority.
                if(EffectorList [ i ].State != EffectorBase.eEffectorState.Exit)
                {
                    mCurEffector = EffectorList [ i ];
                    break;
                }
            }

            if (mCurEffector != null) {
                // The "RenderType" tag makes Unity render each object with the replacement
                // subshader whose RenderType tag matches the object's; objects with no match are
                // not drawn.
                Camera.main.SetReplacementShader (mCurEffector.Effector, "RenderType");
            }
        }

        private void CloseEffector(int _rid, eEffectorType _type)
        {
            if(MonoSingletonBase<CharacterStatus>.Instance == null)
                return;

            if(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID != _rid)
                return;

            if(EffectorList[( int )_type] == null)
            {
                return;
            }

            EffectorList [ ( int )_type ].Stop();

            ReplaceEffector();
        }

        private void UpdateEffector()
        {
            if (mCurEffector != null) {
                mCurEffector.Update ();
            }
        }

        private void OnEffectorEnding()
        {
            // Any effector's Stop raises this event, so the camera shader is chosen again.
            ReplaceEffector();  
        }
    }
}

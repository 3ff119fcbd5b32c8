/*
 * Runs a breakable crouch cover that becomes a rebuild interaction point once destroyed.
 * ZoneManager registers the zone and then calls Init, which sets up the climb and hit objects,
 * resets the shaders of the complete and defect models and shares lightmap data between them. Init
 * also records the starting durability as the maximum. ZoneBase's Durability setter then calls
 * OnDurabilityChange, which swaps the complete model for the defect model when damaged and hides
 * everything at zero. A destroyed zone lets a nearby local player interact for five seconds, after
 * which a rebuild RPC goes to all clients.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex
{
    public class CrouchZone : ZoneBase, IInteractableObj
    {
        public const string ZONE_TAG = "CrouchZone";

        #region Start

        [SerializeField]
        protected GameObject mClimbOB;

        public GameObject ClimbOB
        {
            get
            {
                return mClimbOB;
            }
        }
        [SerializeField]
        protected GameObject mHitOB;

        public GameObject HitOB
        {
            get
            {
                return mHitOB;
            }
        }
        [SerializeField]
        protected GameObject mCompleteOB;

        public GameObject CompleteOB
        {
            get
            {
                return mCompleteOB;
            }
        }
        [SerializeField]
        protected GameObject mDefectOB;

        public GameObject DefectOB
        {
            get
            {
                return mDefectOB;
            }
        }
        
        /// <summary>
        /// Starts at 100, but Init overwrites it with the inspector durability, so
        /// OnDurabilityChange compares against the value the zone began with.
        /// </summary>
        protected float mDurabilityMax = 100;

        #endregion

        #region Outline

        private Renderer mDestRender;
        private Renderer mSrcRender;

        #endregion

        #region OutlineShare

        /// <summary>
        /// OutLineShader adds outline materials only while this is false and then sets it, so any
        /// later call adds nothing.
        /// </summary>
        private bool mIsOutlineSet = true;

        #endregion

        /// <summary>
        /// A zone with no hit object cannot be damaged, because ZoneBase's Durability setter
        /// ignores every write while this is true.
        /// </summary>
        public override bool IsUnbreakable
        {
            get
            {
                return mHitOB == null;
            }
        }

        public override void Init()
        {
            if (null != mClimbOB)
            {
                mClimbOB.layer = LayerManager.ZoneLayerValue;
                mClimbOB.gameObject.tag = ZONE_TAG;
            }

            if (null != mHitOB)
            {
                mHitOB.gameObject.layer = LayerManager.FieldItemLayerValue;

                // Reuses an existing FieldItem so that calling Init again does not stack
                // components.
                if (null == mFieldItem)
                {
                    mFieldItem = mHitOB.gameObject.AddComponent<FieldItem>();
                }

                // ZoneManager registers the zone before calling Init, so this old ID is already in
                // its table. SetServerZoneID moves the entry to a serial ID built from the local
                // player's RID and calls SetNewID, which also updates this FieldItem's RID.
                if (GameLogic.IsSingleMode)
                {
                    ZoneManager.Instance.SetServerZoneID(RidManager.GetSerialRID(GameNetwork.MyRid), this.ZoneID);
                }
            }

            if (null != mCompleteOB)
            {
                Tools.ResetShaders(mCompleteOB);
            }

            if (null != mDefectOB)
            {
                Tools.ResetShaders(mDefectOB);
            }

            // Optimal must run first because it fills the renderer fields that OutLineShader
            // reads.
            Optimal();
            OutLineShader();
            // Recorded after setup so that the inspector value counts as undamaged.
            mDurabilityMax = mDurability;
        }

        protected override void OnDurabilityChange()
        {
            // Any durability above zero keeps the zone objects active. Exactly zero hides them,
            // and the setter in ZoneBase clamps negative values to that zero.
            bool isEnable = mDurability != 0;

            // 依照破壞狀態決定顯示物件
            if (mDurabilityMax != mDurability)
            {
                if (mCompleteOB != null)
                {
                    mCompleteOB.SetActive(false);
                }
                if (mDefectOB != null)
                {
                    mDefectOB.SetActive(true);
                }
            }
            else
            {
                if (mCompleteOB != null)
                {
                    mCompleteOB.SetActive(true);
                }
                if (mDefectOB != null)
                {
                    mDefectOB.SetActive(false);
                }
            }

            this.gameObject.SetActive(isEnable);

            if (mZoneOB != null)
            {
                mZoneOB.SetActive(isEnable);
            }

            if (mClimbOB != null)
            {
                mClimbOB.SetActive(isEnable);
            }

            if (mHitOB != null)
            {
                mHitOB.SetActive(isEnable);
            }

            // The break effect and sound play only when durability reaches zero and a SpawnManager
            // exists.
            if (!isEnable && SpawnManager.Instance != null)
            {
                // 被打到while(x<=0) 發出表層特效與聲音
                SpawnManager.Instance.SpawnUnit("effect/other_effect", "EF_Object_Break01", this.transform.position, this.transform.rotation);
                AudioMixerManager.Instance.PlaySound(this.transform.position, null, "K0003b", "sound/skill_sound");
            }
        }

        protected void Update()
        {
            if (Durability > 0)
            {
            }
        }

        //CrouchZone Outline 後處理
        private void OutLineShader()
        {
            if (!mIsOutlineSet)
            {
                List<Renderer> models = new List<Renderer>();
                if (mDestRender != null)
                {
                    models.Add(mDestRender);
                }
                if (mSrcRender != null)
                {
                    models.Add(mSrcRender);
                }
                // Each renderer keeps its first material and gets a copy of it switched to the
                // outline shader, with a dark red color and width 0.03. Any materials after the
                // first are dropped when the array is replaced.
                for (int i = 0; i < models.Count; i++)
                {
                    Renderer model = models[i];
                    List<Material> mats = new List<Material>();
                    mats.Add(model.materials[0]);

                    Material outline = new Material(model.materials[0]);
                    outline.shader = Shader.Find("Ixvirex/Tank/Outline");
                    outline.SetColor("_OutlineColor", new Color(0.63f, 0, 0));
                    outline.SetFloat("_Outline", 0.03f);

                    mats.Add(outline);

                    model.materials = mats.ToArray();
                }
                mIsOutlineSet = true;
            }
        }

        //CrouchZone 優化
        private void Optimal()
        {
            if (mDefectOB != null)
            {
                mDestRender = mDefectOB.GetComponent<Renderer>();
            }
            if (mCompleteOB != null)
            {
                mSrcRender = mCompleteOB.GetComponent<Renderer>();
            }
            // Copying the complete model's lightmap index and scale-offset onto the defect model
            // lets the swapped-in model use the same baked lighting.
            if (mSrcRender != null && mDestRender != null)
            {
                mDestRender.lightmapIndex = mSrcRender.lightmapIndex;
                mDestRender.lightmapScaleOffset = mSrcRender.lightmapScaleOffset;
            }
        }

        /// <summary>
        /// Reports the current ZoneID, so after the single-mode re-key in Init it returns the
        /// serial ID.
        /// </summary>
        public string GetItemID()
        {
            return this.ZoneID.ToString();
        }

        public InteractType GetItemType()
        {
            return InteractType.Construct;
        }

        public GameObject GetItemObj()
        {
            return this.gameObject;
        }

        /// <summary>
        /// Interaction is offered only when the zone is destroyed and the local player's shoot
        /// point is within 3.5 units of the zone's position.
        /// </summary>
        public bool CanInteract()
        {
            return this.Durability <= 0 && Vector3.Distance(this.transform.position, CharacterStatus.Instance.GetLocalPlayerShootPoint()) < 3.5f;
        }

        public float GetInteractTime()
        {
            return 5.0f;
        }

        public void RegisterInteractItem()
        {
            InteractionManager.Instance.AddInteractList(this);
        }

        public void RemoveInteractItem()
        {
            InteractionManager.Instance.RemoveInteractObj(this);
        }

        public void InteractInit()
        {
        }

        /// <summary>
        /// Broadcasts to all clients with the zone's current ID, which may be the serial ID
        /// assigned in Init.
        /// </summary>
        public void InteractSuccess()
        {
            GameNetwork.RPC("RPC_RebuildZone", GSRPCMode.All, this.ZoneID);
        }

        public void InteractCancel()
        {
        }

    }
}

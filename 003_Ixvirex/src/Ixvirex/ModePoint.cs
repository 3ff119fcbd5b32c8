/*
 * Base class for scene mode points. It holds the Inspector ID that point managers search by and an
 * Inited flag that stops LoadPointAsset from loading a point's asset twice. It also provides a
 * virtual Init and a SetVisible method that toggles the GameObject.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ModePoint : MonoBehaviour, IModePoint
    {
        #region 非公開成員
        [SerializeField]
        protected int m_ID = 1;
        #endregion

        #region 共用屬性
        public int ID
        {
            get { return m_ID; }
        }

        public bool Inited { get; set; }
        #endregion

        #region 共用函式
        public virtual void Init(params object[] args) { }
        #endregion

        public void SetVisible(bool _visible)
        {
            gameObject.SetActive(_visible);
        }
    }
}

/*
 * Controls a cell's border animation. Awake attaches an UltraAnim to the border object when an
 * animation asset is assigned, and SetBordeAnim plays or stops it.
 */
namespace Ixvirex.UI.Lobby.Information
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FreeChestCell : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Border;

        [SerializeField]
        private ScriptableObject m_BorderAnim;

        private UltraAnim mBorderAnim;

        /// <summary>
        /// The component is attached in Awake rather than Start, so SetBordeAnim works in any call
        /// made after Awake. Without an asset, SetBordeAnim stays a no-op.
        /// </summary>
        private void Awake()
        {
            if (this.m_BorderAnim != null)
            {
                this.AddBorderAnim(this.m_BorderAnim);
            }
        }

        public void SetBordeAnim(bool value)
        {
            if (value)
            {
                if (this.mBorderAnim != null)
                {
                    this.mBorderAnim.PlaySection("play", -1);
                }
            }
            else
            {
                if (this.mBorderAnim != null)
                {
                    this.mBorderAnim.Stop();
                }
            }
        }

        /// <summary>
        /// Runs once per cell. The new component is stopped so the border stays idle until
        /// SetBordeAnim(true).
        /// </summary>
        private void AddBorderAnim(ScriptableObject _bordeAnim)
        {
            if (null == this.mBorderAnim)
            {
                this.mBorderAnim = this.m_Border.AddComponent<UltraAnim>();
                this.mBorderAnim.UpdateAnimFile(_bordeAnim as UltraAnimFile);
                this.mBorderAnim.enabled = true;
                this.mBorderAnim.Stop();
            }
        }
    }
}

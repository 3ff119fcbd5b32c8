/*
 * Keeps a spawn safe area passable for its own team and solid for everyone else. SetTeamInfo
 * stores the owning team and moves the object to the body-blocking layer. It also creates, on the
 * first call only, a solid child collider on the attack-blocking layer. It shows the blue or red
 * marker by comparing the team with the local player's team, and it makes the main collider a
 * trigger only for allies. When the local player's object leaves the trigger on the forward side,
 * it gets a buff and every safe area of that team turns solid again.
 */
using UnityEngine;

namespace Ixvirex
{
    [RequireComponent(typeof(BoxCollider))]
    public class SafeArea : MonoBehaviour
    {
        [SerializeField]
        Transform m_BlueMark = null;

        [SerializeField]
        Transform m_RedMark = null;

        int mAreaTeam;
        BoxCollider mBlockAttackWall = null;

        public void SetTeamInfo(int _areaTeam)
        {
            this.mAreaTeam = _areaTeam;
            gameObject.layer = LayerManager.BlockBodyLayerValue;

            // Created only on the first call; later calls reuse the child, whose center and size
            // copy this area's own box.
            if(mBlockAttackWall == null)
            {
                var wall = new GameObject(string.Concat(gameObject.name, "_AttackBlock"));
                mBlockAttackWall = wall.AddComponent<BoxCollider>();
                mBlockAttackWall.transform.position = this.transform.position;
                mBlockAttackWall.transform.rotation = this.transform.rotation;
                mBlockAttackWall.transform.parent = this.transform;
                mBlockAttackWall.transform.localScale = Vector3.one;
                mBlockAttackWall.gameObject.layer = LayerManager.BlockAttackLayerValue;
                var org = GetComponent<BoxCollider>();
                mBlockAttackWall.center = org.center;
                mBlockAttackWall.size = org.size;
                mBlockAttackWall.isTrigger = false;
            }

            // The comparison uses the local player's team, so each client sees its own side as
            // blue and passable.
            int localTeam = CharacterStatus.Instance.GetPlayerTeam(CharacterStatus.Instance.MinePlayerID);
            if (m_BlueMark != null)
            {
                m_BlueMark.gameObject.SetActive(mAreaTeam == localTeam);
            }
            if (m_RedMark != null)
            {
                m_RedMark.gameObject.SetActive(!(mAreaTeam == localTeam));
            }
            SetWallPass(mAreaTeam == localTeam);
        }

        public void SetWallPass(bool _canPass)
        {
            // A trigger lets bodies walk through, while a non-trigger collider on the
            // body-blocking layer stops them.
            var wall = GetComponent<BoxCollider>();
            wall.isTrigger = _canPass;
        }

        void OnTriggerExit(Collider _col)
        {
            NetworkFrame nf = _col.gameObject.GetComponent<NetworkFrame>();

            // Only objects with a NetworkFrame owned by this client are handled.
            if (nf == null)
            {
                return;// "進入安全領域外牆的對象不擁有 NetworkFrame 腳本"
            }
            if (!nf.IsMine)
            {
                return;
            }

            // A positive dot product with forward means the player was in front of the area when
            // leaving. A player leaving straight out the back gives a negative value and nothing
            // happens.
            var colDir = (_col.transform.position - transform.position).normalized;

            if (Vector3.Dot(colDir, transform.forward) > 0)
            {
                BuffManager.Instance.SetPlayerBuff(nf.PlayerID, nf.PlayerID, "55006", 4);
                SpawnPointManager.Instance.SetAllWallPass(mAreaTeam, false);
            }
        }
    }
}

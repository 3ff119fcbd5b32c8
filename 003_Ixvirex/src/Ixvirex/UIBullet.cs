/*
 * Shows or hides the GameObject of a single serialized bullet Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class UIBullet : MonoBehaviour
    {
        [SerializeField] private Image m_Bullet;

        public void ShowBullet(bool _show)
        {
            m_Bullet.gameObject.SetActive(_show);
        }
    }
}

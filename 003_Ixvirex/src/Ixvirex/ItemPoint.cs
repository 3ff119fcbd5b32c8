/*
 * Marks a scene position whose Inspector ID keys the map item spawned there.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ItemPoint : MonoBehaviour
    {
        [SerializeField]
        int m_ID;

        public int ID
        {
            get { return this.m_ID; }
        }
    }
}

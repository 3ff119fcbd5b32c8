/*
 * Component holding an integer RID that only SetRID can change.
 */
using UnityEngine;

namespace Ixvirex
{
    public class FieldItem : MonoBehaviour
	{
        public int RID { get; private set; }

        public void SetRID( int _rid )
        {
            RID = _rid;
        }
	}
}

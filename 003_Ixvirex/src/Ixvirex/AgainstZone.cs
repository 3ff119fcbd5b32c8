/*
 * Turns this object into a lean-against zone with a shooting side set in the inspector. Start
 * calls Init, which tags the object with ZONE_TAG, puts it on the zone layer and makes its
 * required BoxCollider a trigger. ShootSide reports the side set in the inspector.
 */
using UnityEngine;

namespace Ixvirex
{
    [RequireComponent(typeof(BoxCollider))]
    public class AgainstZone : MonoBehaviour
    {
        public enum eShootSide
        {
            Left,
            Right,
        }

        public const string ZONE_TAG = "AgainstZone";

        [SerializeField]
        eShootSide mSide;

        public eShootSide ShootSide
        {
            get
            {
                return mSide;
            }
        }

        public void Start()
        {
            Init();
        }

        public void Init()
        {
            gameObject.tag = ZONE_TAG;
            gameObject.layer = LayerManager.ZoneLayerValue;
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }
    }
}

/*
 * Reports itself to TutorialStageManager on each physics step that a player-layer collider stays
 * inside its trigger.
 */
using UnityEngine;

namespace Ixvirex
{
    public class TutorialSensor : MonoBehaviour
    {
        void OnTriggerStay(Collider _collider)
        {
            if (_collider.gameObject.layer == LayerManager.PlayerLayerValue)
            {
                TutorialStageManager.Instance.DetectedSensorNotify(this);
            }
        }
    }
}

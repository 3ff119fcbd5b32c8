/*
 * Scene entry point that shows the serialized entrance panel, and so starts its intro animation,
 * as soon as this component wakes.
 */
using UnityEngine;

namespace Ixvirex
{
    public class Entrance : MonoBehaviour
    {
        [SerializeField]
        private EntrancePanel m_entrancePanel;
        private int mLoginType = 0;

        private void Awake()
        {
            m_entrancePanel.Show();
        }

        private void OnDestroy()
        {
        }
    }
}

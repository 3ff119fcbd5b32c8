/*
 * Reports players touching this object through both trigger and collision callbacks. When the
 * other object carries a `NetworkFrame`, the player's ID is stored in LastEnterOne or
 * LastLeaveOne, and then the matching event is raised with this reporter as its argument. Handlers
 * read the player from those properties and can use ID to tell several reporters apart.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
    internal class EventColliderReporter : MonoBehaviour
    {
        public int ID;
        /// <summary>
        /// Both events start with an empty handler, so Invoke works even when no one has
        /// subscribed.
        /// </summary>
        public event Action<EventColliderReporter> Event_OnSomeoneEnter = (EventColliderReporter a) => { };
        public event Action<EventColliderReporter> Event_OnSomeoneLeave = (EventColliderReporter a) => { };

        public int LastEnterOne { get; set; }
        public int LastLeaveOne { get; set; }

        private void OnTriggerExit(Collider other)
        {
            NetworkFrame info = other.gameObject.GetComponent<NetworkFrame>();

            if (info != null)
            {
                // The ID is stored before the event is raised, so handlers already see the player
                // who just left.
                LastLeaveOne = info.PlayerID;
                Event_OnSomeoneLeave.Invoke(this);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            NetworkFrame info = other.gameObject.GetComponent<NetworkFrame>();

            if (info != null)
            {
                LastEnterOne = info.PlayerID;
                Event_OnSomeoneEnter.Invoke(this);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            NetworkFrame info = collision.gameObject.GetComponent<NetworkFrame>();

            if (info != null)
            {
                LastEnterOne = info.PlayerID;
                Event_OnSomeoneEnter.Invoke(this);
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            NetworkFrame info = collision.gameObject.GetComponent<NetworkFrame>();

            if (info != null)
            {
                LastLeaveOne = info.PlayerID;
                Event_OnSomeoneLeave.Invoke(this);
            }
        }
    }
}

/*
 * Stores Mecanim event definitions on a GameObject, grouped into entries keyed by animator
 * controller, layer and state name hash. The copy constructor duplicates each event through
 * MecanimEvent's own copy constructor, so the copy gets new event objects.
 */
using UnityEngine;
using System;

public class MecanimEventData : MonoBehaviour
{
    public MecanimEventDataEntry[]  data;
    public UnityEngine.Object       lastEdit;
}

[Serializable]
public class MecanimEventDataEntry
{
    public UnityEngine.Object   animatorController;
    public int                  layer;
    public int                  stateNameHash;

    public MecanimEvent[]       events;

    /// <summary>
    /// Starts with an empty array so that events is not null after default construction.
    /// </summary>
    public MecanimEventDataEntry()
    {
        events = new MecanimEvent[0];
    }

    public MecanimEventDataEntry(MecanimEventDataEntry other)
    {
        this.animatorController = other.animatorController;
        this.layer = other.layer;
        this.stateNameHash = other.stateNameHash;

        // A source with a null array yields an empty array instead of null.
        if (other.events == null)
        {
            this.events = new MecanimEvent[0];
        }
        else
        {
            this.events = new MecanimEvent[other.events.Length];
            for (int i = 0; i < this.events.Length; ++i)
            {
                this.events[i] = new MecanimEvent(other.events[i]);
            }
        }
    }
}

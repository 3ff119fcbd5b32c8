// Stand-in for the Mecanim Event System's event and manager classes (global namespace): an event
// names a function to call, with an optional parameter, when an animator state passes a
// normalized time and its conditions hold. The tree carries the data, emitter and condition classes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LoadData merges the entries of one data object, or else of the sources set by
/// SetEventDataSource, into event lists keyed by controller instance id, layer and state hash,
/// appending in order as entries repeat. GetEvents then reads each layer's current state and
/// returns the events whose time lies after the time stored for that animator and layer on the
/// previous call (0 after a state change) and up to now, conditions permitting. For example, stored
/// 0.2 and current 0.5 pick an event at 0.5 but not one at 0.2.
/// </summary>
public enum EventConditionModes { Equal, NotEqual, GreaterThan, LessThan, GreaterEqualThan, LessEqualThan }

public enum EventConditionParamTypes { Int, Float, Boolean }

public enum EventParameterTypes { None, Int, Float, String, Boolean }

[Serializable]
public class MecanimEvent
{
    public float normalizedTime;
    public string functionName;
    public EventParameterTypes paramType;
    public int intParam;
    public float floatParam;
    public string stringParam;
    public bool boolParam;
    public EventCondition condition = new EventCondition();

    // The event being sent, for the receiving function.
    private static MecanimEvent context;

    public MecanimEvent() { }

    public MecanimEvent(MecanimEvent other)
    {
        normalizedTime = other.normalizedTime;
        functionName = other.functionName;
        paramType = other.paramType;
        intParam = other.intParam;
        floatParam = other.floatParam;
        stringParam = other.stringParam;
        boolParam = other.boolParam;
        condition = new EventCondition();
        if (other.condition != null) condition.conditions.AddRange(other.condition.conditions);
    }

    public object parameter
    {
        get
        {
            switch (paramType)
            {
                case EventParameterTypes.Int: return intParam;
                case EventParameterTypes.Float: return floatParam;
                case EventParameterTypes.String: return stringParam;
                case EventParameterTypes.Boolean: return boolParam;
                default: return null;
            }
        }
    }

    public static void SetCurrentContext(MecanimEvent e)
    {
        context = e;
    }
}

public static class MecanimEventManager
{
    private static MecanimEventData[] dataSources = new MecanimEventData[0];

    public static void SetEventDataSource(MecanimEventData dataSource)
    {
        if (dataSource != null) dataSources = new MecanimEventData[] { dataSource };
    }

    public static void SetEventDataSource(MecanimEventData[] sources)
    {
        if (sources != null) dataSources = sources;
    }

    // Events by animator controller id, layer and state (full path hash), from the given data or
    // else from the data sources set up.
    public static Dictionary<int, Dictionary<int, Dictionary<int, List<MecanimEvent>>>> LoadData(MecanimEventData data)
    {
        var result = new Dictionary<int, Dictionary<int, Dictionary<int, List<MecanimEvent>>>>();
        foreach (MecanimEventData source in data != null ? new MecanimEventData[] { data } : dataSources)
        {
            if (source == null || source.data == null) continue;
            foreach (MecanimEventDataEntry entry in source.data)
            {
                if (entry.animatorController == null) continue;
                int id = entry.animatorController.GetInstanceID();
                if (!result.ContainsKey(id)) result[id] = new Dictionary<int, Dictionary<int, List<MecanimEvent>>>();
                if (!result[id].ContainsKey(entry.layer)) result[id][entry.layer] = new Dictionary<int, List<MecanimEvent>>();
                if (!result[id][entry.layer].ContainsKey(entry.stateNameHash)) result[id][entry.layer][entry.stateNameHash] = new List<MecanimEvent>();
                result[id][entry.layer][entry.stateNameHash].AddRange(entry.events);
            }
        }
        return result;
    }

    // The events whose time the animator's current states passed since the last call.
    public static MecanimEvent[] GetEvents(Dictionary<int, Dictionary<int, Dictionary<int, List<MecanimEvent>>>> contextLoadedData,
        Dictionary<int, Dictionary<int, AnimatorStateInfo>> contextLastStates, int animatorControllerId, Animator animator)
    {
        var result = new List<MecanimEvent>();
        Dictionary<int, Dictionary<int, List<MecanimEvent>>> layers;
        if (contextLoadedData == null || !contextLoadedData.TryGetValue(animatorControllerId, out layers)) return result.ToArray();
        int animatorId = animator.GetInstanceID();
        if (!contextLastStates.ContainsKey(animatorId)) contextLastStates[animatorId] = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<int, AnimatorStateInfo> lastStates = contextLastStates[animatorId];
        for (int layer = 0; layer < animator.layerCount; layer++)
        {
            AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(layer);
            AnimatorStateInfo last;
            float from = lastStates.TryGetValue(layer, out last) && last.fullPathHash == current.fullPathHash ? last.normalizedTime : 0f;
            lastStates[layer] = current;
            Dictionary<int, List<MecanimEvent>> states;
            List<MecanimEvent> events;
            if (!layers.TryGetValue(layer, out states) || !states.TryGetValue(current.fullPathHash, out events)) continue;
            foreach (MecanimEvent e in events)
            {
                bool passed = e.normalizedTime > from && e.normalizedTime <= current.normalizedTime;
                if (passed && (e.condition == null || e.condition.Test(animator))) result.Add(e);
            }
        }
        return result.ToArray();
    }
}

/*
 * Decides whether an Animator's current parameters satisfy a serialized list of conditions. Test
 * reads each entry's parameter with the getter for its declared type, compares it using the
 * entry's mode, and returns false at the first mismatch. It returns true only if no checked entry
 * fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class EventCondition
{
    public List<EventConditionEntry> conditions = new List<EventConditionEntry>();

    public bool Test(Animator animator)
    {
        // An empty list places no constraint, so it passes.
        if (conditions.Count == 0)
            return true;

        foreach(var item in conditions)
        {
            // Entries with no parameter name are skipped and cannot cause a failure.
            if (String.IsNullOrEmpty(item.conditionParam))
                continue;

            switch(item.conditionParamType)
            {
                // The comparison is strict or inclusive according to the mode. For example, with
                // intValue 3, GreaterThan passes for a parameter of 4 and fails for 3, while
                // GreaterEqualThan passes for both.
                case EventConditionParamTypes.Int:
                    var intResult = animator.GetInteger(item.conditionParam);
                    switch(item.conditionMode)
                    {
                        case EventConditionModes.Equal:
                            if (intResult != item.intValue) return false;
                            break;

                        case EventConditionModes.NotEqual:
                            if (intResult == item.intValue) return false;
                            break;

                        case EventConditionModes.GreaterThan:
                            if (intResult <= item.intValue) return false;
                            break;

                        case EventConditionModes.LessThan:
                            if (intResult >= item.intValue) return false;
                            break;

                        case EventConditionModes.GreaterEqualThan:
                            if (intResult < item.intValue) return false;
                            break;

                        case EventConditionModes.LessEqualThan:
                            if (intResult > item.intValue) return false;
                            break;
                    }
                    break;

                case EventConditionParamTypes.Float:
                    var floatResult = animator.GetFloat(item.conditionParam);
                    // Only GreaterThan and LessThan are checked for floats. Any other mode matches
                    // no case, so such an entry never fails.
                    switch(item.conditionMode)
                    {
                        case EventConditionModes.GreaterThan:
                            if (floatResult <= item.floatValue) return false;
                            break;

                        case EventConditionModes.LessThan:
                            if (floatResult >= item.floatValue) return false;
                            break;
                    }
                    break;

                // For booleans, conditionMode is ignored and only equality with boolValue is
                // tested.
                case EventConditionParamTypes.Boolean:
                    var boolResult = animator.GetBool(item.conditionParam);
                    if (boolResult != item.boolValue)
                        return false;

                    break;
            }
        }

        return true;
    }
}

[Serializable]
public class EventConditionEntry
{
    /// <summary>
    /// The Animator parameter name, passed to the getter that conditionParamType selects.
    /// </summary>
    public string               conditionParam;
    public EventConditionParamTypes  conditionParamType;

    public EventConditionModes  conditionMode;

    /// <summary>
    /// Only the value field matching conditionParamType is read. The other two are ignored.
    /// </summary>
    public float                floatValue;
    public int                  intValue;
    public bool                 boolValue;
}

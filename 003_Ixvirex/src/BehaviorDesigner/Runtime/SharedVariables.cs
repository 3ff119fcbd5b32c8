/*
 * Wraps three game-side values, a bot path-finding object and two enums, as Behavior Designer
 * shared variables so tasks can read and write them through the SharedVariable base. Each wrapper
 * keeps its value in a serialized field. A typed Value property calls ValueChanged before storing
 * a different value, while the untyped GetValue and SetValue serve code that only knows the base
 * type. Implicit conversions let a raw value be assigned where a shared variable is expected,
 * creating a new wrapper each time.
 */
namespace BehaviorDesigner.Runtime
{
    [System.Serializable]
    public class SharedBotPathFinding : SharedVariable
    {
        [UnityEngine.SerializeField]
        private Ixvirex.AI.Bots.BotPathFinding mValue;

        public Ixvirex.AI.Bots.BotPathFinding Value
        {
            get { return mValue; }
            set
            {
                // Inequality is checked before the assignment, so ValueChanged runs only on a real
                // change, and setting the same value again raises nothing.
                if (mValue != value)
                    ValueChanged();
                mValue = value;
            }
        }

        public override object GetValue()
        {
            return mValue;
        }

        public override void SetValue(object value)
        {
            // SetValue writes the field directly, so unlike the Value setter it does not call
            // ValueChanged.
            mValue = (Ixvirex.AI.Bots.BotPathFinding)value;
        }

        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedBotPathFinding(Ixvirex.AI.Bots.BotPathFinding value)
        {
            // The object initializer sets the field rather than Value, so creating a wrapper this
            // way never calls ValueChanged.
            return new SharedBotPathFinding { mValue = value };
        }
    }

    [System.Serializable]
    public class SharedBotSkillCheckPointType : SharedVariable
    {
        [UnityEngine.SerializeField]
        private Ixvirex.BotSkillCheckPointType mValue;

        public Ixvirex.BotSkillCheckPointType Value
        {
            get { return mValue; }
            set
            {
                if (mValue != value)
                    ValueChanged();
                mValue = value;
            }
        }

        public override object GetValue()
        {
            return mValue;
        }

        public override void SetValue(object value)
        {
            // The object is unboxed to int before the enum cast, so a boxed int is accepted here.
            mValue = (Ixvirex.BotSkillCheckPointType)(int)value;
        }

        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedBotSkillCheckPointType(Ixvirex.BotSkillCheckPointType value)
        {
            return new SharedBotSkillCheckPointType { mValue = value };
        }
    }

    [System.Serializable]
    public class SharedCrowdControlType : SharedVariable
    {
        [UnityEngine.SerializeField]
        private Ixvirex.CrowdControlType mValue;

        public Ixvirex.CrowdControlType Value
        {
            get { return mValue; }
            set
            {
                if (mValue != value)
                    ValueChanged();
                mValue = value;
            }
        }

        public override object GetValue()
        {
            return mValue;
        }

        public override void SetValue(object value)
        {
            // As above, the value is unboxed to int first and then cast to the enum.
            mValue = (Ixvirex.CrowdControlType)(int)value;
        }

        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedCrowdControlType(Ixvirex.CrowdControlType value)
        {
            return new SharedCrowdControlType { mValue = value };
        }
    }
}

/// <summary>Names of the events that EventData dispatches; none is defined yet.</summary>
public enum EventDef
{
}

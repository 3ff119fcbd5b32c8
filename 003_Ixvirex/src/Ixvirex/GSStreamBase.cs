namespace Ixvirex
{
    /// <summary>
    /// Base of GSActiveStream (writes) and GSPassiveStream (reads): an observer serializes its
    /// fields through it the same way in both directions.
    /// </summary>
    public abstract class GSStream
    {
        public void Serialize(ref float d)
        {
            if (this is GSActiveStream a) a.Serialize(ref d); else ((GSPassiveStream)this).Serialize(ref d);
        }

        public void Serialize(ref UnityEngine.Vector3 d)
        {
            // the reader has no Vector3 of its own: the writer's three floats
            if (this is GSActiveStream a) a.Serialize(ref d); else { Serialize(ref d.x); Serialize(ref d.y); Serialize(ref d.z); }
        }
    }
}

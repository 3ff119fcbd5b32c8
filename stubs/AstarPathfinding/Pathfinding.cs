// Stand-in for the A* Pathfinding Project parts the tree does not carry (namespace Pathfinding):
// there is no navigation graph, so a path is the straight line from start to end. Seeker and
// OnPathDelegate stand in the global namespace, where the tree's callers find them.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public enum GraphUpdateThreading { UnityThread, SeparateThread, SeparateAndUnityInit }

    public struct Int3
    {
        public int x, y, z;
    }

    public class GraphNode { }

    public struct GraphHitInfo
    {
        public Vector3 point;
        public GraphNode node;
    }

    public class GraphUpdateObject
    {
        public Bounds bounds;
    }

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }
}

public delegate void OnPathDelegate(Pathfinding.Path p);

// Path requests are answered on the next frame, as a search would be.
public class Seeker : MonoBehaviour
{
    private readonly List<KeyValuePair<Pathfinding.Path, OnPathDelegate>> pending =
        new List<KeyValuePair<Pathfinding.Path, OnPathDelegate>>();

    public Pathfinding.Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
    {
        Pathfinding.Path path = new Pathfinding.Path();
        path.vectorPath.Add(start);
        path.vectorPath.Add(end);
        pending.Add(new KeyValuePair<Pathfinding.Path, OnPathDelegate>(path, callback));
        return path;
    }

    void Update()
    {
        KeyValuePair<Pathfinding.Path, OnPathDelegate>[] done = pending.ToArray();
        pending.Clear();
        foreach (KeyValuePair<Pathfinding.Path, OnPathDelegate> request in done)
        {
            if (request.Value != null) request.Value(request.Key);
        }
    }
}

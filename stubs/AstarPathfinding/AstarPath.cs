// Stand-in for the A* Pathfinding Project's AstarPath component and its graph data. Plain: the
// cached graph data is kept; there is no graph to load.
using UnityEngine;

namespace Pathfinding
{
    public class AstarData
    {
        public TextAsset file_cachedStartup;

        public void LoadFromCache() { }
    }
}

// The scene's pathfinding object; it is the active one while enabled.
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public Pathfinding.AstarData astarData = new Pathfinding.AstarData();

    void OnEnable()
    {
        active = this;
    }

    void OnDisable()
    {
        if (active == this) active = null;
    }
}

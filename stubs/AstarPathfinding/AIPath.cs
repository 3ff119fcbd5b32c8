// Stand-in for the A* Pathfinding Project's AIPath agent (global namespace): while it may
// move, it walks its transform along the straight line to its target at its speed, slowing inside
// the slowdown distance, and says when it has reached the target.
using UnityEngine;

public class AIPath : MonoBehaviour
{
    public Transform target;
    public float speed = 3f;
    public float slowdownDistance = 0.6f;
    public float endReachedDistance = 0.2f;
    public bool canSearch = true;
    public bool canMove = true;

    public bool TargetReached { get; private set; }

    void Update()
    {
        if (target == null) return;
        Vector3 toTarget = target.position - transform.position;
        float distance = toTarget.magnitude;
        TargetReached = distance <= endReachedDistance;
        if (!canMove || TargetReached) return;
        float slowdown = slowdownDistance > 0f ? Mathf.Clamp(distance / slowdownDistance, 0.1f, 1f) : 1f;
        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * slowdown * Time.deltaTime);
    }
}

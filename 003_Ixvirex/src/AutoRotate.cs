/*
 * Spins its object every frame by Velocity degrees per second, scaled by frame time, around the
 * axes given by m_Space.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour {

    private Transform mCacheTs;
    private void Awake()
    {
        mCacheTs = transform;
    }
    [SerializeField]
    private Space m_Space = Space.Self;
    public Vector3 Velocity = new Vector3(0.0f, 200.0f, 0.0f);
    private void Update()
    {
        // Rotate around y - axis
        mCacheTs.Rotate(Velocity * Time.deltaTime, m_Space);
    }
}

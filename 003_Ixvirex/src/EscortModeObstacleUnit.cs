/*
 * Spawn unit that carries an integer obstacle id and a float HP value.
 */
using UnityEngine;

public class EscortModeObstacleUnit : Ixvirex.SpawnUnit
{
    public int ObstacleId { get; set; }
    public float HP { get; set; }

    public virtual void SetData()
    { 
    }

    public void SetHP(float _hp)
    {
    }
}

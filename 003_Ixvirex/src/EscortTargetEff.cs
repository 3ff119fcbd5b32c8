/*
 * Component that holds two effect objects assigned in the inspector, one for moving and one for
 * stopped.
 */
using UnityEngine;

public class EscortTargetEff : MonoBehaviour
{
    [SerializeField]
    private GameObject moveEff;
    [SerializeField]
    private GameObject stopEff;
}

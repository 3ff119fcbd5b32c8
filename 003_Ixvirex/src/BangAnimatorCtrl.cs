/*
 * Both the Start and Update hooks are empty, so this component adds no behavior of its own.
 */
using UnityEngine;

public class BangAnimatorCtrl : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}

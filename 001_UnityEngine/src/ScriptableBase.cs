/*
 * Unity asset base that serializes a list of T entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptableBase<T> : ScriptableObject
{
    public List<T> Content = new List<T>();
}

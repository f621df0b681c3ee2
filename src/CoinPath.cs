/*
 * Returns the world positions of the assigned path transforms as a new array, in the same order as
 * paths.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CoinPath : MonoBehaviour
{
    [Header("[ Path Transforms ]")]
    public Transform[] paths;

    public Vector3[] GetVectors()
    {
        List<Vector3> vlist = new List<Vector3>();

        foreach (var t in paths)
        {
            vlist.Add(t.position);
        }

        return vlist.ToArray();
    }
}

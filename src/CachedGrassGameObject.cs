/*
 * Pairs a grass GameObject with a byte id and caches its transform once.
 */
using UnityEngine;

public class CachedGrassGameObject
{
    public GameObject Go;
    public Transform Trans;
    public byte ID = 255;

    public CachedGrassGameObject(byte id, GameObject go)
    {
        ID = id;
        Go = go;
        // Caching here means later callers read Trans instead of repeating go.transform.
        Trans = go.transform;
    }
}

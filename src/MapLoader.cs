/*
 * Loads the scene named by MapName whenever an object on layer 11 enters this trigger.
 */
using UnityEngine;

public class MapLoader : MonoBehaviour
{
    public string MapName = string.Empty;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 11)
        {
            GameClient.S.LoadScene(MapName, false);
        }
    }
}

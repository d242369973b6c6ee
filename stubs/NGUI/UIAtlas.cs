// Stand-in for NGUI's UIAtlas: a sprite atlas asset that holds nothing here (the art is absent).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

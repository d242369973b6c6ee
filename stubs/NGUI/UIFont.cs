// Stand-in for NGUI's UIFont: a bitmap font asset that holds nothing here (the art is absent).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// The HUD's sound component, found on the HUD object (HUD.AudioManager).
/// </summary>
public class AudioManager : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Turned off while its truck is idle and on again when the truck gets control.
/// </summary>
public class Rotation : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// The driving component: the truck whose controller is enabled is the one the player drives.
/// </summary>
public class CarController : MonoBehaviour
{
    public bool gameStarted;

    public void isGameStarted(bool started)
    {
        gameStarted = started;
    }
}

/*
 * Only stores the value passed to ActiveAgain in the public field activeAgain.
 */
using UnityEngine;

public class ParkingController : MonoBehaviour
{
    public bool activeAgain;

    public void ActiveAgain(bool active)
    {
        activeAgain = active;
    }
}

using UnityEngine;

public class BarrelScript : MonoBehaviour
{
    Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
    }

    /// <summary>
    /// Puts the barrel back, when change is true, on the spot it stood on when the level started.
    /// </summary>
    public void ChangeLocationBarrel(bool change)
    {
        if (change)
        {
            transform.position = startPosition;
        }
    }
}

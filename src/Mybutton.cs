using UnityEngine;

public class Mybutton : MonoBehaviour
{
    /// <summary>
    /// True when the mouse, turned into a world point by cam, lies inside the button's sprite.
    /// </summary>
    public static bool HitChecker(GameObject button, Camera cam)
    {
        Vector3 point = cam.ScreenToWorldPoint(Input.mousePosition);
        Bounds bounds = button.GetComponent<SpriteRenderer>().bounds;
        return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
    }
}

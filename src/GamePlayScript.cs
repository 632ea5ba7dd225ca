using UnityEngine;

/// <summary>
/// On the object tagged GamePlay: the level's state, the hand-over of control between trucks, and
/// the exit dialog, which the Escape key (the phone's back key) shows.
/// </summary>
public class GamePlayScript : MonoBehaviour
{
    public static bool isCrashed, isGameOver, isGamePaused;

    ConfirmationExitDialog exitDialog;

    void Start()
    {
        isCrashed = false;
        isGameOver = false;
        isGamePaused = false;

        exitDialog = new ConfirmationExitDialog();
        exitDialog.Exit_Button_Yes_OnClick += Application.Quit;
        exitDialog.Exit_Button_No_OnClick += ExitNo;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            exitDialog.Show();
            StopGameObjects(true);
        }
    }

    void OnGUI()
    {
        exitDialog.OnGUI();
    }

    void ExitNo()
    {
        exitDialog.Hide();
        StopGameObjects(false);
    }

    /// <summary>
    /// Ends the level: 2 means done, 3 means crashed.
    /// </summary>
    public void SetGameOverWithCrash(int code)
    {
        isGameOver = true;
        isCrashed = code == 3;
        Debug.Log(isCrashed ? "Level failed" : "Level done");
    }

    public void ChangeCar(string carName)
    {
        GameObject.Find("Cars/" + carName).GetComponent<CarController>().enabled = true;
    }

    /// <summary>
    /// Hands control to a truck that started idle.
    /// </summary>
    public void ChangeCarb(string carName)
    {
        GameObject car = GameObject.Find("Cars/" + carName);
        car.GetComponent<CarController>().enabled = true;
        car.GetComponent<Rotation>().enabled = true;
        car.GetComponent<Detection>().enabled = true;
    }

    public void StopGameObjects(bool stop)
    {
        isGamePaused = stop;
    }
}

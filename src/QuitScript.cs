/*
 * Quits the application on the frame the Start button goes down.
 */
using UnityEngine;

public class QuitScript : MonoBehaviour
{

    void Update()
    {
        if (InputManager.GetButtonDown("Start"))
        {
            Application.Quit();
        }
    }
}

/*
 * Quits the application on the frame the Escape key is pressed.
 */
using UnityEngine;

public class Quit : MonoBehaviour
{
    private void Start()
    {
        
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}

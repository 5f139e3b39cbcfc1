/*
 * Reads the gamepad each frame and drives the PHPlayerController beside it: the Horizontal and
 * Vertical axes move, button 0 jumps and its release cuts the jump short, button 2 shoots and
 * button 1 dashes along the stick. A tilt or a button makes the gamepad the device in use.
 */
using UnityEngine;

public class PHPlayerInputXBox : MonoBehaviour
{
    PHPlayerController playerController;

    void Start()
    {
        playerController = GetComponent<PHPlayerController>();
    }

    void Update()
    {
        Vector2 direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

        if(Mathf.Abs(direction.x) > 0.5f || Mathf.Abs(direction.y) > 0.5f || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.JoystickButton2)){
            playerController.EnableGamepad();
        }

        PHPlayerInputKeyboard.DrivePlayer(playerController, !GameManager.instance.useKeyboard, direction,
            Input.GetKeyDown(KeyCode.JoystickButton0), Input.GetKeyUp(KeyCode.JoystickButton0), Input.GetKeyDown(KeyCode.JoystickButton2), Input.GetKeyDown(KeyCode.JoystickButton1));
    }
}

/*
 * Reads the keyboard each frame and drives the PHPlayerController beside it: the arrows move,
 * Space jumps and its release cuts the jump short, X shoots and C dashes toward the held arrow.
 * Any of these keys makes the keyboard the device in use, and only the device in use moves the
 * player, and only while the game is in play.
 */
using UnityEngine;

public class PHPlayerInputKeyboard : MonoBehaviour
{
    PHPlayerController playerController;

    void Start()
    {
        playerController = GetComponent<PHPlayerController>();
    }

    void Update()
    {
        Vector2 direction = new Vector2(KeyAxis(KeyCode.LeftArrow, KeyCode.RightArrow), KeyAxis(KeyCode.DownArrow, KeyCode.UpArrow));

        if(direction.x != 0 || direction.y != 0 || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.C)){
            playerController.EnableKeyboard();
        }

        DrivePlayer(playerController, GameManager.instance.useKeyboard, direction,
            Input.GetKeyDown(KeyCode.Space), Input.GetKeyUp(KeyCode.Space), Input.GetKeyDown(KeyCode.X), Input.GetKeyDown(KeyCode.C));
    }

    float KeyAxis(KeyCode _negative, KeyCode _positive)
    {
        return (Input.GetKey(_positive) ? 1 : 0) - (Input.GetKey(_negative) ? 1 : 0);
    }

    /// <summary>
    /// Hands one device's frame of input to the controller. A device not in use does nothing, and
    /// outside play the player is held still.
    /// </summary>
    public static void DrivePlayer(PHPlayerController _controller, bool _inUse, Vector2 _direction, bool _jump, bool _stopJump, bool _shoot, bool _dash)
    {
        if(!_inUse){
            return;
        }

        if(GameManager.instance.gameState != GameManager.GameState.GAME){
            _controller.PlayerMove(Vector2.zero);
            return;
        }

        _controller.PlayerMove(_direction);

        if(_jump){
            _controller.PlayerJump();
        }
        if(_stopJump){
            _controller.PlayerStopJump();
        }
        if(_shoot){
            _controller.PlayerShoot();
        }
        if(_dash){
            _controller.PlayerDash(_direction.x);
        }
    }
}

/*
 * Drives a 2D platformer character from input callbacks and per-frame physics. PlayerMove only
 * stores the stick direction, which FixedUpdate turns into forces, sprite flips and animator
 * flags, while PlayerJump, PlayerDash and PlayerShoot act as soon as they are called. Update
 * refreshes onTheGround through IsOnGround, a set of short linecasts around the feet that also
 * detects walls and starts a timed wall grab by zeroing gravity. Trigger and collision callbacks
 * apply hazard damage, record checkpoints and track two water zones, and CheckPlayerDeath turns
 * zero health into a single death that respawns at the checkpoint or reloads the scene, depending
 * on the game mode. Dash stamina is refilled by DOTween tweens that broadcast their progress, and
 * each sound is played by spawning an sfx_player prefab.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Expects a Rigidbody2D and an AudioSource on the same GameObject, because many methods fetch them
/// with GetComponent on every call, and a PHPlayerManager either on it or assigned in the
/// inspector.
/// </summary>
public class PHPlayerController : MonoBehaviour
{
    [Header("Basic Properties")]
    public Vector2 moveDirection;
    /// <summary>
    /// Horizontal speed cap used by FixedUpdate: below it input pushes with defaultXMovementForce,
    /// and at or beyond it the x velocity is clamped to plus or minus this value.
    /// </summary>
    public float maxSpeed;
    private float _maxSpeed;

    [Header("Object References")]
    public PHPlayerManager playerManager;
    public Animator playerAnimator;
    public SpriteRenderer playerRenderer;
    public GameObject playerObject;
    public GameObject victoryRenderer;

    [Header("Player Performance Properties")]
    public bool canDoubleJump;
    /// <summary>
    /// Written by Update from IsOnGround only while the player is alive, then read by PlayerJump,
    /// PlayerDash and FixedUpdate, so it can be up to one frame old when input arrives.
    /// </summary>
    public bool onTheGround;
    /// <summary>
    /// Set by IsOnGround when only the outward or corner rays hit, and cleared in FixedUpdate
    /// whenever the player is airborne or dead.
    /// </summary>
    public bool isOnTheWall;
    public bool inDash;
    /// <summary>
    /// Holds "left" or "right" as written by IsOnGround and compared by PlayerJump; it keeps its
    /// last value after the wall is left.
    /// </summary>
    public string wallSide;
    /// <summary>
    /// Horizontal part of the wall jump, pointing away from the wall: positive for a wall on the
    /// left, negative for one on the right.
    /// </summary>
    public float wallForce;
    public float maxStamina;
    /// <summary>
    /// Gravity scale captured in Start and restored after each dash and wall grab, both of which
    /// set gravity to zero for a while.
    /// </summary>
    public float playerGravityScale;

    #region Basic Movement Properties
    /// <summary>
    /// Jump forces go through AddForce in its default Force mode, while the dash and thrown weapons
    /// use Impulse mode, so these values are not on the same scale as defaultDashForce.
    /// </summary>
    public float defaultWallSideForce = 1350f;
    public float defaultWallJumpForce = 4000f;
    public float defaultDoubleJumpForce = 2000f;
    public float defaultJumpForce = 3500f;
    public float defaultXMovementForce = 100f;
    public float defaultDashForce = 300f;
    /// <summary>
    /// Seconds the dash keeps gravity at zero; dashRefillDuration is the number of seconds stamina
    /// takes to climb from 0 back to 100.
    /// </summary>
    public float dashDuration = 0.25f;
    public float dashRefillDuration = 3f;
    #endregion

    [Header("Player States")]
    public PlayerState playerState;
    //Player states
    public enum PlayerState
    {
        IDLE,   //when the player is on the ground ready to do action
        JUMP,   //when the player press jump and go for the air
        DOUBLEJUMP, //when the player press jump in the air if thay have double jump
        WALLJUMP,   //when the player press jump near a wall
        DEAD,       //when the player die (obvious)
    }

    //Player controller 
    public int side; //Player side where player is facing in this case (-1) left, (1) right
    /// <summary>
    /// Cleared only by CheckPlayerDeath and set again only by SpawnPlayer, and it gates movement,
    /// jumping, shooting, dashing and the ground check.
    /// </summary>
    public bool playerAlive;
    /// <summary>
    /// Name of the animator bool for the current death, stored by CheckPlayerDeath and set again by
    /// FixedUpdate and IsOnGround while the player is dead.
    /// </summary>
    public string lastTypeOfDeath;
    //Player respawn
    public GameObject checkPoint;

    //Player particle
    public ParticleSystem dustParticle;
    public ParticleSystem dashParticle;

    /// <summary>
    /// Copied from playerManager.currentWeapon in SpawnPlayer, so a change to the manager's weapon
    /// only takes effect after the next spawn.
    /// </summary>
    private PHPlayerManager.CurrentWeapon weapon;

    [Header("Player Effects")]
    public bool stabPlayed;
    public bool acidPlayed;
    public bool waterSplashPlayed;

    #region Player Call Properties
    public PHPlayerInputKeyboard keyboardInput;
    public PHPlayerInputXBox xboxInput;
    /// <summary>
    /// Shot cooldown flag, cleared by PlayerShoot and set again by EnableShooting 0.65 seconds
    /// later.
    /// </summary>
    public bool canShoot;
    #endregion

    #region Wall Grab

    /// <summary>
    /// Seconds that gravity stays at zero after each WallGrab call before WallGrabTimeout restores
    /// it.
    /// </summary>
    public float wallGrabTimeout;

    #endregion

    #region Player Collider

    #endregion

    #region Water Behaviour

    /// <summary>
    /// Two separate water zones, water_top and water_fill; the swim animation is switched off only
    /// when both flags are false.
    /// </summary>
    public bool inWaterTop;
    public bool inWaterBottom;

    #endregion

    //Start method
    private void Start()
    {
        // Opens shooting before any input can call PlayerShoot.
        canShoot = true;

        //When using the procedural generation
        if (GameObject.Find("SpawnPoint") != null)
        {
            // When the scene has an object named SpawnPoint, it becomes the first checkpoint, so
            // SpawnPlayer places the player there instead of at the fixed fallback position.
            checkPoint = GameObject.Find("SpawnPoint");
        }

        if (GetComponent<PHPlayerManager>() != null)
        {
            // A manager on this same object replaces the inspector reference; it must be resolved
            // before SpawnPlayer, which calls SetHealth and reads currentWeapon on it.
            playerManager = GetComponent<PHPlayerManager>();
        }

        SpawnPlayer();
        // Zeroes the level time half a second after spawning.
        StartCoroutine(SetTimer());


        //Set the trails over the player
        TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>();
        foreach (var item in trails)
        {
            // Draws every child trail at sorting order 5.
            item.sortingOrder = 5;
        }

        // Dash refill
        DOTween.To(x => playerManager.currentStamina = x, 0, 100, dashRefillDuration)
            .OnUpdate(UpdateStaminaSlider)
            .SetEase(Ease.Linear)
            .OnComplete(ShowDashGlow);

        // Read after SpawnPlayer but before any dash or wall grab can run, so it holds the
        // Rigidbody2D's configured gravity scale.
        playerGravityScale = GetComponent<Rigidbody2D>().gravityScale;
    }

    #region Player Spawn and set timer

    /// <summary>
    /// Resets the per-life state and moves the player to the checkpoint. Start calls it, and so
    /// does RespawnPlayer in the checkpoint game modes.
    /// </summary>
    public void SpawnPlayer()
    {
        // Player effects
        stabPlayed = false;
        acidPlayed = false;
        waterSplashPlayed = false;


        canDoubleJump = true;
        playerState = PlayerState.IDLE;
        side = 1;
        playerAlive = true;
        // Health goes back to 100, which is the value CheckPlayerDeath compares against zero.
        playerManager.SetHealth(100);
        // Rebind returns the animator to its default state, clearing the death bool set by
        // CheckPlayerDeath and the air and wall bools.
        playerAnimator.Rebind();

        if (checkPoint != null)
        {
            transform.position = checkPoint.transform.position;
        }
        else
        {
            // Fixed world position (1.5, 8, 0) used when no SpawnPoint or CheckPoint has been
            // found.
            transform.position = new Vector3(1.5f, 8f, 0);
        }

        weapon = playerManager.currentWeapon;
    }

    #endregion

    #region Player Timer

    /// <summary>
    /// Started from Start: after 0.5 seconds it resets GameManager.levelTime to 0 and broadcasts
    /// "update time" with 0 to listeners.
    /// </summary>
    public IEnumerator SetTimer()
    {
        yield return new WaitForSeconds(0.5f);

        GameManager.instance.levelTime = 0;
        Messenger.Broadcast<int>("update time", 0);
    }

    #endregion

    #region Player Movement

    //Input from the Action script PlayerMove
    public void PlayerMove(Vector2 _moveDirection)
    {
        // Only stores the direction; FixedUpdate reads it each physics step, so movement keeps
        // going until a new value, such as zero, arrives.
        moveDirection = _moveDirection;
    }

    //Input from the Action script PlayerJump
    public void PlayerJump()
    {
        // If KKhan is alive
        if (playerAlive)
        {
            // If the player touch the ground
            if (onTheGround)
            {
                //if touch the wall as well
                if (isOnTheWall)
                {
                    // Because IsOnGround also reports true for contact with a wall alone, a wall
                    // jump is handled inside the grounded branch. When wall jumping is disabled,
                    // pressing jump against a wall does nothing, with no fallback to a normal
                    // jump.
                    if (playerManager.wallJumpEnabled)
                    {
                        dustParticle.Stop();

                        //left side
                        if (wallSide == "left")
                        {
                            // Example: for a wall on the left the force becomes (1350, 4000),
                            // pushing up and to the right; for a wall on the right it becomes
                            // (-1350, 4000).
                            wallForce = defaultWallSideForce;
                        }

                        //right side
                        if (wallSide == "right")
                        {
                            wallForce = -defaultWallSideForce;
                        }

                        //Add force for the wall jump
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(wallForce, defaultWallJumpForce)); //State WallJump

                        PlayJumpSfx();
                    }
                }
                else
                {
                    dustParticle.Stop();
                    //Apply Jump state
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(0, defaultJumpForce)); //Normal Jump enum state
                    PlayJumpSfx();
                }
            }
            else if (canDoubleJump && playerManager.doubleJumpEnabled)
            {
                // Reached only in the air; canDoubleJump is set back to true by FixedUpdate and
                // IsOnGround once ground is detected again.
                dustParticle.Stop();
                //Apply the double jump state.
                canDoubleJump = false;
                GetComponent<Rigidbody2D>().AddForce(new Vector2(0, defaultDoubleJumpForce)); // Double Jump enum state
                PlayJumpSfx();

                // Completes any spin still running before starting a new one, so the sprite ends
                // at a whole turn instead of a partial angle.
                playerObject.transform.DOKill(true);

                // Spins one full turn over 0.5 seconds, adding +360 degrees on z when moving left
                // and -360 otherwise; WorldAxisAdd adds to the current rotation.
                if (moveDirection.x < 0)
                {
                    playerObject.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.WorldAxisAdd);
                }
                else
                {
                    playerObject.transform.DOLocalRotate(new Vector3(0, 0, -360), 0.5f, RotateMode.WorldAxisAdd);
                }
            }
        }
    }

    //Make the jump smoller when press jump like Hollow knight.
    public void PlayerStopJump()
    {
        // Called when jump is released: upward velocity is cut to zero, so a short press gives a
        // lower jump, and falling velocity is left alone. Example: a velocity of (3, 8) becomes
        // (3, 0), while (3, -4) is unchanged.
        if (GetComponent<Rigidbody2D>().velocity.y >= 0)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, 0f);
        }
    }

    #endregion

    #region Player Shoot

    //Input from the Acton script PlayerShoot
    public void PlayerShoot()
    {
        if (playerAlive && canShoot)
        {
            // The cooldown starts before the weapon is checked, so even with the None weapon
            // another shot is blocked for 0.65 seconds.
            canShoot = false;
            StartCoroutine(EnableShooting());
            //Player shoot state and instantiate
            switch (weapon.ToString())
            {
                // The switch compares the enum's name as a string, so each case label must match a
                // CurrentWeapon member name exactly.
                case "None":
                    return;

                case "Dagger":
                    {
                        // Loads the prefab from Resources and spawns it at the player's position
                        // and rotation on every shot.
                        GameObject ammo = Instantiate(Resources.Load<GameObject>("ammo_dagger"),
                        transform.position, transform.rotation);

                        //Change the ammo side
                        if (side == 1)
                        {
                            // The sprite's flipX is chosen from side, facing right with side 1 and
                            // left with side -1.
                            ammo.GetComponent<SpriteRenderer>().flipX = true;
                        }
                        else
                        {
                            ammo.GetComponent<SpriteRenderer>().flipX = false;
                        }
                        // Impulse of 30 along the facing direction: side -1 gives (-30, 0).
                        ammo.GetComponent<Rigidbody2D>().AddForce(side * Vector2.right * 30f, ForceMode2D.Impulse);

                        PlayWeaponSfx();
                    }
                    break;

                case "Shuriken":
                    {
                        GameObject ammo = Instantiate(Resources.Load<GameObject>("ammo_shuriken_cross"),
                        transform.position, transform.rotation);

                        // The shuriken gets the same impulse as the dagger but no sprite flip.
                        ammo.GetComponent<Rigidbody2D>().AddForce(side * Vector2.right * 30f, ForceMode2D.Impulse);
                    }
                    PlayWeaponSfx();
                    break;
            }
        }
    }

    #endregion

    #region Dash Movement

    public void PlayerDash(float _xAxisValue)
    {
        // A dash is allowed only in the air and only when stamina is exactly 100, the value at
        // which the refill tween ends.
        if (playerAlive && playerManager.currentStamina == 100 && !onTheGround)
        {
            float dashSide = 0;

            // A dead zone of 0.05 on the axis: with input inside it, dashSide stays 0, nothing
            // happens and no stamina is spent.
            if(_xAxisValue > 0.05f)
            {
                dashSide = 1;
            }

            if (_xAxisValue < -0.05f)
            {
                dashSide = -1;
            }
            
            if(dashSide != 0)
            {
                // Velocity is zeroed first so every dash has the same speed whatever the motion
                // before it. Example: dashSide -1 with the default force gives an impulse of
                // (-300, 0).
                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                GetComponent<Rigidbody2D>().AddForce(new Vector2(dashSide * defaultDashForce, 0f), ForceMode2D.Impulse);
                dashParticle.Play();

                // Stamina is emptied and a new 0 to 100 refill tween starts, broadcasting progress
                // on each update and showing the glow when it finishes.
                playerManager.currentStamina = 0f;
                DOTween.To(x => playerManager.currentStamina = x, 0, 100, dashRefillDuration)
                    .OnUpdate(UpdateStaminaSlider)
                    .OnComplete(ShowDashGlow);

                PlayDashSfx();

                StartCoroutine(DashTime());
            }
        }
    }

    /// <summary>
    /// For dashDuration seconds gravity is zero and inDash stops FixedUpdate from adding or capping
    /// horizontal speed. Afterwards gravity is restored and all velocity is zeroed, so the dash
    /// ends in a dead stop in mid-air.
    /// </summary>
    public IEnumerator DashTime()
    {
        inDash = true;
        GetComponent<Rigidbody2D>().gravityScale = 0f;
        yield return new WaitForSeconds(dashDuration);
        GetComponent<Rigidbody2D>().gravityScale = playerGravityScale;
        GetComponent<Rigidbody2D>().velocity = Vector3.zero;
        inDash = false;
    }

    public void UpdateStaminaSlider()
    {
        // Broadcasts the current stamina to any listeners under "update stamina"; it runs on every
        // update of a refill tween.
        Messenger.Broadcast<float>("update stamina", playerManager.currentStamina);
    }

    public void ShowDashGlow()
    {
        Messenger.Broadcast("show dash glow");
    }

    #endregion

    #region Player Shoot Timer

    /// <summary>
    /// Sets canShoot back to true 0.65 seconds after PlayerShoot cleared it.
    /// </summary>
    public IEnumerator EnableShooting()
    {
        yield return new WaitForSeconds(0.65f);
        canShoot = true;
    }

    #endregion

    //Update is called once per frame
    private void Update()
    {
        if (playerAlive)
        {
            // Skipped after death, so onTheGround keeps its last value until the player respawns.
            onTheGround = IsOnGround();
        }

        if(!inWaterTop && !inWaterBottom)
        {
            // Repeats the check in OnTriggerExit2D each frame, so swimming also stops if no exit
            // event arrived.
            playerAnimator.SetBool("inSwim", false);
        }
    }

    //Fixed Update "like Physics" is called once per fixed update after the update 
    private void FixedUpdate()
    {
        //Move the player
        if (playerAlive)
        {
            //If the velocity is negative
            if (moveDirection.x < -0.1f)
            {
                playerRenderer.flipX = true; //Flip side x 
                // side changes only when input passes the 0.1 threshold, so the player keeps
                // facing the last direction while idle.
                side = -1;

                //Player state
                playerAnimator.SetBool("inMove", true);

                //Particle Idle
                if (!dustParticle.isPlaying && IsOnGround())
                {
                    // Footsteps start only when the dust is not already playing and the player is
                    // not against a wall; PlayFootstepsSfx also stays quiet in water.
                    if (!isOnTheWall)
                    {
                        PlayFootstepsSfx(true);
                    }
                    dustParticle.Play();
                }

                //when no moving and to attack the velocity
                if (GetComponent<Rigidbody2D>().velocity.x > -maxSpeed)
                {
                    // Below the cap the move force is added. At or beyond it the x velocity is
                    // clamped, for example from -9 to -8 when maxSpeed is 8. Both steps are
                    // skipped during a dash, so the dash impulse can go past the cap.
                    if (!inDash)
                    {
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(-defaultXMovementForce, 0));
                    }
                }
                else
                {
                    if (!inDash)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(-maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
                    }
                }
            }
            else if (moveDirection.x > 0.1f)
            {
                //Player controller
                side = 1;
                // Mirror of the left branch: face right, push with positive force up to maxSpeed.
                playerRenderer.flipX = false;
                //Player state
                playerAnimator.SetBool("inMove", true);

                //Particle Idle
                if (!dustParticle.isPlaying && IsOnGround())
                {
                    if (!isOnTheWall)
                    {
                        PlayFootstepsSfx(true);
                    }
                    dustParticle.Play();
                }

                if (GetComponent<Rigidbody2D>().velocity.x < maxSpeed)
                {
                    if (!inDash)
                    {
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(defaultXMovementForce, 0));
                    }
                }
                else
                {
                    if (!inDash)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
                    }
                }
            }
            else
            {
                //Player state
                playerAnimator.SetBool("inMove", false);

                // With no input, dust and footsteps stop and x velocity eases toward zero by 10%
                // each physics step: 10, then 9, then 8.1.
                dustParticle.Stop();
                PlayFootstepsSfx(false);

                //Move to zero and stop
                GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Lerp(GetComponent<Rigidbody2D>().velocity.x, 0, 0.1f),
                    GetComponent<Rigidbody2D>().velocity.y);
            }

            //For animations the player on the ground is rebinded and return to IDLE with the run animation
            //If player is not on the ground
            if (onTheGround)
            {
                // Landing restores the double jump and clears both air animation flags.
                canDoubleJump = true;
                playerAnimator.SetBool("inAirUp", false);
                playerAnimator.SetBool("inAirDown", false);
            }
            else //if is in the air
            {
                // In the air, footsteps stop and the wall flag is cleared; IsOnGround sets it
                // again on the next frame if the wall is still touched.
                PlayFootstepsSfx(false);

                playerAnimator.SetBool("onWall", false);
                isOnTheWall = false;

                //if y velocity is positive jump animation
                if (GetComponent<Rigidbody2D>().velocity.y >= 0)
                {
                    //Start Jump animation
                    playerAnimator.SetBool("inAirUp", true);
                    // Rising or at the apex (y velocity of zero or more) plays the up animation;
                    // only negative y velocity plays the falling one.
                    playerAnimator.SetBool("inAirDown", false);
                }
                else // if y is negative down animation before fall
                {
                    //start falling animation
                    playerAnimator.SetBool("inAirUp", false);
                    playerAnimator.SetBool("inAirDown", true);
                }
            }
        }
        else
        {
            // While dead, the wall flag is cleared and the death animation bool is set again if
            // anything reset it before the respawn.
            playerAnimator.SetBool("onWall", false);
            isOnTheWall = false;

            //Fallback to deaths
            if (!playerAnimator.GetBool(lastTypeOfDeath))
            {
                playerAnimator.SetBool(lastTypeOfDeath, true);
            }
        }
    }

    #region Raycast from the body

    //Raycast  to identified if the gameObject is a collider or not
    public bool IsOnGround()
    {
        // distance is the length of each ray; addDistance moves the ray starts just past the
        // renderer's bounds.
        float distance = 0.1f;
        float addDistance = 0.001f;

        //Left and Right of body represent each direction from the body

        //Get the lower part of the body
        Vector2 bottomMiddleLine = new Vector2(GetComponent<Rigidbody2D>().position.x,
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance);
        // The left and right rays start 0.1 above the feet and run sideways outward from about
        // 0.25 to 0.35 from the centre. They detect walls rather than floors.
        Vector2 bottomLeftLine = new Vector2(GetComponent<Rigidbody2D>().position.x - 0.25f - addDistance,
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance + 0.1f);
        Vector2 bottomRightLine = new Vector2(GetComponent<Rigidbody2D>().position.x + 0.25f + addDistance,
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance + 0.1f);

        //Get a lowest line of the body
        Vector2 lowestLeftLine = new Vector2(GetComponent<Rigidbody2D>().position.x - 0.2f - addDistance, //To fix the weird car bug 
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance);
        // The lowest rays start at ±0.2 just below the feet and point straight down by distance.
        Vector2 lowestRightLine = new Vector2(GetComponent<Rigidbody2D>().position.x + 0.2f + addDistance,  //To fix the weird car bug 
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance);

        //Get the sides of the body
        Vector2 sideLeftLine = new Vector2(GetComponent<Rigidbody2D>().position.x - playerObject.GetComponent<Renderer>().bounds.extents.x - addDistance,
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance);
        // The side rays point down from the bottom corners of the renderer bounds, so standing on
        // a ledge by one corner still counts as ground.
        Vector2 sideRightLine = new Vector2(GetComponent<Rigidbody2D>().position.x + playerObject.GetComponent<Renderer>().bounds.extents.x + addDistance,
            GetComponent<Rigidbody2D>().position.y - playerObject.GetComponent<Renderer>().bounds.extents.y - addDistance);

        

        //Get the lower part bottom ray line
        Vector2 bottomRayMiddle = new Vector2(GetComponent<Rigidbody2D>().position.x, bottomMiddleLine.y - distance);
        Vector2 bottomRayLeft = new Vector2(GetComponent<Rigidbody2D>().position.x - 0.25f - distance, bottomLeftLine.y);
        Vector2 bottomRayRight = new Vector2(GetComponent<Rigidbody2D>().position.x + 0.25f + distance, bottomRightLine.y);

        //Get a lowest ray line
        Vector2 lowestRayLeft = new Vector2(GetComponent<Rigidbody2D>().position.x - 0.2f, lowestLeftLine.y - distance);
        Vector2 lowestRayRight = new Vector2(GetComponent<Rigidbody2D>().position.x + 0.2f, lowestRightLine.y - distance);

        //Get the sides of the ray
        Vector2 sideRayLeft = new Vector2(GetComponent<Rigidbody2D>().position.x - playerObject.GetComponent<Renderer>().bounds.extents.x,
            sideLeftLine.y - distance);
        Vector2 sideRayRight = new Vector2(GetComponent<Rigidbody2D>().position.x + playerObject.GetComponent<Renderer>().bounds.extents.x,
            sideRightLine.y - distance);

        //Chek if touch something
        RaycastHit2D middle = Physics2D.Linecast(bottomMiddleLine, bottomRayMiddle);

        RaycastHit2D left = Physics2D.Linecast(bottomLeftLine, bottomRayLeft);

        RaycastHit2D right = Physics2D.Linecast(bottomRightLine, bottomRayRight);

        RaycastHit2D lowestLeft = Physics2D.Linecast(lowestLeftLine, lowestRayLeft);

        RaycastHit2D lowestRight = Physics2D.Linecast(lowestRightLine, lowestRayRight);

        RaycastHit2D leftSide = Physics2D.Linecast(sideLeftLine, sideRayLeft);

        RaycastHit2D rightSide = Physics2D.Linecast(sideRightLine, sideRayRight);

        //Draw a line that represent the ray
        Debug.DrawLine(bottomMiddleLine, bottomRayMiddle, Color.green, 2f, false);
        Debug.DrawLine(bottomLeftLine, bottomRayLeft, Color.green, 2f, false);
        Debug.DrawLine(bottomRightLine, bottomRayRight, Color.green, 2f, false);
        Debug.DrawLine(lowestLeftLine, lowestRayLeft, Color.green, 2f, false);
        Debug.DrawLine(lowestRightLine, lowestRayRight, Color.green, 2f, false);
        Debug.DrawLine(sideLeftLine, sideRayLeft, Color.green, 2f, false);
        Debug.DrawLine(sideRightLine, sideRayRight, Color.green, 2f, false);

        // If any of the rays hit something
        if (middle || left || right || lowestLeft || lowestRight || leftSide || rightSide)
        {
            //reset jump to double jump
            canDoubleJump = true;

            //Test if it's the wall if on the left or right where touching
            if (!middle && !lowestLeft && !lowestRight)
            {
                if (playerAlive)
                {
                    //Player near the wall animation
                    playerAnimator.SetBool("onWall", true);

                    //Mark the player as on the wall
                    isOnTheWall = true;

                    //Right side or left side
                    if (left)
                    {
                        // If both sideways rays hit, as in a narrow shaft, right is checked last,
                        // so wallSide ends as "right" and WallGrab runs twice. If only a corner
                        // ray hit, onWall is set but wallSide and gravity stay unchanged.
                        wallSide = "left";
                        WallGrab();
                    }

                    if (right)
                    {
                        wallSide = "right";
                        WallGrab();
                    }
                }
                else
                {
                    playerAnimator.SetBool("onWall", false);
                    isOnTheWall = false;
                    // A dead player never shows the wall pose; the death bool is set again
                    // instead.
                    playerAnimator.SetBool(lastTypeOfDeath, true);
                }
            }
            else
            {
                playerAnimator.SetBool("onWall", false);
                isOnTheWall = false;
            }

            //Return true if we hit something
            return true;
        }
        else
        {
            //Return false if not
            return false;
        }
    }

    #endregion

    #region Reset player Gravity
    /// <summary>
    /// Sets gravity to zero and starts a restore after wallGrabTimeout. IsOnGround calls it on
    /// every frame that the wall condition holds, and each call starts its own timeout coroutine.
    /// </summary>
    public void WallGrab()
    {
        GetComponent<Rigidbody2D>().gravityScale = 0f;
        StartCoroutine(WallGrabTimeout());
    }




    //If the player remain in the wall fall down
    public IEnumerator WallGrabTimeout()
    {
        yield return new WaitForSeconds(wallGrabTimeout);
        // Restores the gravity captured in Start, which is the same value the dash restores.
        GetComponent<Rigidbody2D>().gravityScale = playerGravityScale;
    }
    #endregion

    #region Player Collider

    public void OnCollisionStay2D(Collision2D other)
    {
    }
    #endregion

    #region Player Trigger

    //Make kkhan collide or not with the trigger/collider
    public void OnTriggerEnter2D(Collider2D other)
    {
        #region Spikes
        // Hazards are matched by a case-sensitive substring of the object's name, and the checks
        // are separate ifs, so a name containing several keywords triggers each of them.
        if (other.gameObject.name.Contains("spike"))
        {
            // Blood particles spawn even when the player is already dead; only the hurt sound
            // checks playerAlive.
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            if (playerAlive)
            {
                PlayHurtSfx();
            }
            PlaySpikeSfx();
            // A change of -100 from the full health set at spawn reaches zero, so CheckPlayerDeath
            // kills the player; its playerAlive guard stops further hits from killing again.
            playerManager.ChangeHealth(-100);
            CheckPlayerDeath("inDeathSpikes");
        }
        #endregion

        #region Acid
        //If the player touch the acid the player playerHealth decrease
        if (other.gameObject.name.Contains("acid"))
        {
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            // Acid, lava and the snake share PlayAcidSfx and its once-per-life flag, so only the
            // first of them in a life plays the sound.
            PlayAcidSfx();

            if (playerAlive)
            {
                PlayHurtSfx();
            }
            playerManager.ChangeHealth(-100);
            //Player death is he has no health
            CheckPlayerDeath("inDeathAcid");
        }
        #endregion

        #region Lava
        if (other.gameObject.name.Contains("lava"))
        {
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            PlayAcidSfx();

            if (playerAlive)
            {
                PlayHurtSfx();
            }
            playerManager.ChangeHealth(-100);
            //Player death is he has no health
            CheckPlayerDeath("inDeathLava");
        }
        #endregion

        #region Check for transform with the tag EnemyWeapon
        if (other.gameObject.tag == "EnemyWeapon")
        {
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            if (playerAlive)
            {
                PlayHurtSfx();
            }
            // Damage is read from AmmoBehaviour and passed to ChangeHealth exactly as stored;
            // without that component the value stays 0.
            int playerDamage = 0; // Make sure the player take no damage if he take no projectile or the enemy weapon has no ammo

            if(other.gameObject.GetComponent<AmmoBehaviour>() != null)
            {
                playerDamage = other.gameObject.GetComponent<AmmoBehaviour>().ammoDamage;
            }

            playerManager.ChangeHealth(playerDamage);
            //Player death is he has no health
            CheckPlayerDeath("inDeathProjectile");

        }
        #endregion

        #region snake
        if (other.gameObject.name.Contains("snake"))
        {
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            PlayAcidSfx();
            if (playerAlive)
            {
                PlayHurtSfx();
            }
            // The snake changes health by -30 per trigger entry and uses the acid death animation.
            playerManager.ChangeHealth(-30);
            //Player death is he has no health
            CheckPlayerDeath("inDeathAcid");
        }
        #endregion

        #region CheckPoint
        if (other.gameObject.name.Contains("CheckPoint"))
        {
            // Turning off the checkpoint's BoxCollider2D means it registers only once; its child
            // particle system plays and it becomes the respawn point.
            other.gameObject.GetComponent<BoxCollider2D>().enabled = false;
            other.gameObject.GetComponentInChildren<ParticleSystem>().Play();
            checkPoint = other.gameObject;


        }
        #endregion

        //Player level start timer
        if (other.gameObject.name == "LevelStart")
        {
            // Disabling this trigger collider means the level start fires only once per scene
            // load.
            GameManager.instance.StartLevel();
            other.enabled = false;
        }

        #region Water
        if (other.gameObject.name.Contains("water"))
        {
            if (other.gameObject.name == "water_top")
            {
                // The splash spawns at the player's x, one unit below the surface object's y.
                Instantiate(Resources.Load<GameObject>("water_particle"), new Vector3(transform.position.x, other.transform.position.y - 1f, transform.position.z), transform.rotation);
                inWaterTop = true;

                StartCoroutine(PlayWaterSfx()); 
            }

            if (other.gameObject.name == "water_fill")
            {
                inWaterBottom = true;
            }

            // Any object whose name contains "water" turns swimming on; only the exact names
            // water_top and water_fill set the zone flags.
            playerAnimator.SetBool("inSwim", true);
        }
        #endregion
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        // Leaving one zone clears only its own flag, so swimming continues while the other zone is
        // still overlapped.
        if (other.gameObject.name == "water_top")
        {
            inWaterTop = false;
        }

        if (other.gameObject.name == "water_fill")
        {
            inWaterBottom = false;
        }

        if (!inWaterTop && !inWaterBottom)
        {
            playerAnimator.SetBool("inSwim", false);
        }
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        // Sets the zone flags again while the overlap lasts, keeping them true after entry.
        if (other.gameObject.name == "water_top")
        {
            inWaterTop = true;
        }

        if (other.gameObject.name == "water_fill")
        {
            inWaterBottom = true;
        }
    }

    public void OnCollisionEnter2D(Collision2D other)
    {
        #region Check for transform with the tag EnemyWeapon
        // Same damage path as the trigger version, for enemy weapons that use solid colliders.
        if (other.gameObject.tag == "EnemyWeapon")
        {
            Instantiate(Resources.Load<GameObject>("blood_hit_particle"), transform.position, transform.rotation);
            if (playerAlive)
            {
                PlayHurtSfx();
            }
            int playerDamage = 0; // Make sure the player take no damage if he take no projectile or the enemy weapon has no ammo

            if (other.gameObject.GetComponent<AmmoBehaviour>() != null)
            {
                playerDamage = other.gameObject.GetComponent<AmmoBehaviour>().ammoDamage;
            }

            playerManager.ChangeHealth(playerDamage);
            //Player death is he has no health
            CheckPlayerDeath("inDeathProjectile");

        }
        #endregion
    }

    #endregion

    #region Player Death

    public void CheckPlayerDeath(string _typeOfDeath)
    {
        // Acts only on the first call at zero or below in a life: playerAlive is cleared at once,
        // so later hazard hits pass over this block until SpawnPlayer sets it again.
        if (playerManager.playerHealth <= 0) // If the players have 0 health
        {
            if(playerAlive)
            {
                PlayFootstepsSfx(false);
                lastTypeOfDeath = _typeOfDeath;
                playerAlive = false;
                // Stops coroutines running on the GameManager component only; this object's own
                // coroutines, such as the dash and wall grab timers, keep running.
                GameManager.instance.StopAllCoroutines();
                StartCoroutine(RespawnPlayer());
                playerAnimator.SetBool(_typeOfDeath, true);

                // Records where the player died with DeathEchoManager.
                DeathEchoManager.instance.AddDeathEchoLocation(gameObject.transform.position);
            }
        }
    }

    #endregion

    #region Respawn Player
    public IEnumerator RespawnPlayer()
    {
        // A 1.5 second pause lets the death animation play before anything resets.
        yield return new WaitForSeconds(1.5f);

        // The procedural and checkpoint modes respawn in place through SpawnPlayer; every other
        // mode falls through to a full scene reload.
        if (GameManager.instance.gameMode == GameManager.GameMode.PROCEDURAL ||
            GameManager.instance.gameMode == GameManager.GameMode.REGULAR_CHECKPOINT)
        {

            SpawnPlayer();

        }
        else
        {
            //Fallback
            playerState = PlayerState.DEAD;

            //Wait again with the sprite of the player on the screen with the pissed message
            Messenger.Broadcast("show pissed off");

            // A further 2 seconds with the dead sprite on screen after broadcasting "show pissed
            // off", then the active scene is reloaded by name.
            yield return new WaitForSeconds(2f);
            //Respawn player into the same scene 
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
    #endregion

    #region Player Sounds

    #region Jump Sfx

    public void PlayJumpSfx()
    {

        // Every sound spawns its own sfx_player prefab at the player's position and passes a clip
        // name to OnSFXPlay.
        GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
        sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("jump1");
    }

    #endregion

    #region Weapon Sfx

    public void PlayWeaponSfx()
    {
        GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
        sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("swoosh");
    }

    #endregion

    #region Acid Sfx

    public void PlayAcidSfx()
    {
        // Plays once per life, because acidPlayed is reset only in SpawnPlayer.
        if (!acidPlayed)
        {
            GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
                transform.position, Quaternion.identity);
            sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("acid_dissolve");

            acidPlayed = true;
        }
    }

    #endregion

    #region Spike Sfx

    public void PlaySpikeSfx()
    {
        // Plays once per life, because stabPlayed is reset only in SpawnPlayer.
        if (!stabPlayed)
        {
            GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
            sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("spike_stab");

            stabPlayed = true;
        }
    }

    #endregion

    #region Hurt Sfx

    public void PlayHurtSfx()
    {
        GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
        sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("hurt");
    }

    #endregion

    #region Water Sfx

    public IEnumerator PlayWaterSfx()
    {
        // Blocks a second splash for 0.25 seconds, so entering water_top again in quick succession
        // plays the sound only once.
        if (!waterSplashPlayed) 
        {
            GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
            sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("water_splash");

            waterSplashPlayed = true;
            yield return new WaitForSeconds(0.25f);
            waterSplashPlayed = false;
        }

        yield return new WaitForSeconds(0);
    }

    #endregion

    #region Footsteps Sfx

    public void PlayFootstepsSfx(bool _toPlay)
    {
        if (_toPlay)
        {
            // Footsteps use this object's AudioSource; in water a request to play stops them
            // instead, and a clip already playing on dry ground is left to continue.
            if (!GetComponent<AudioSource>().isPlaying && !inWaterBottom && !inWaterTop)
            {
                GetComponent<AudioSource>().Play();
            }
            else if (inWaterBottom || inWaterTop)
            {
                GetComponent<AudioSource>().Stop();
            }
        }
        else
        {
            // A stop request only calls Stop when the source is playing.
            if (GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Stop();
            }
        }
    }

    #endregion

    #region Dash Sfx

    public void PlayDashSfx()
    {
        GameObject sfxPlayerGO = Instantiate(Resources.Load<GameObject>("sfx_player"),
            transform.position, Quaternion.identity);
        sfxPlayerGO.GetComponent<SFX_Player>().OnSFXPlay("dash");
    }

    #endregion
    #endregion

    #region Player Inputs

    public void EnableKeyboard()
    {
        // Sets the shared GameManager flag to keyboard; EnableGamepad clears it.
        GameManager.instance.useKeyboard = true;
    }

    public void EnableGamepad()
    {
        GameManager.instance.useKeyboard = false;
    }

    #endregion
}

/*
 * Checks player movement, jumps, dashes, shots, hazards, checkpoints and water on level3 and
 * level_random. Most tests wait 80 steps before sending input. Loops that wait for a state change
 * stop at 300 steps. Hazards are built at the player's body so they overlap it at once.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Holds Space for the first held of 90 steps and returns the highest body y reached, minus the
    /// start.
    /// </summary>
    float Peak(int held)
    {
        float start = Body.position.y, peak = start;
        for (int i = 0; i < 90; i++) { Do(i < held ? "1 Space" : "1"); peak = Math.Max(peak, Body.position.y); }
        return peak - start;
    }

    [Fact]
    public void TheKeyboardAndTheGamepadMoveThePlayerUpToItsSpeedWhileTheirDeviceIsInUse()
    {
        Open("level3");
        Do("80", "60 RightArrow");
        // After 60 steps of RightArrow the x speed is about 6, to one digit, facing right.
        Assert.Equal(6f, Body.velocity.x, 1);
        Assert.Equal(1, Player.side);
        Assert.False(Player.playerRenderer.flipX);
        // A stick value of -0.3 does not switch input to the gamepad, and the body does not move
        // left. A value of -1 switches, reaches -6 and flips the sprite. One RightArrow switches
        // back.
        Do("20 Horizontal=-0.3");
        Assert.True(Game.useKeyboard);
        Assert.True(Body.velocity.x >= 0);
        Do("40 Horizontal=-1");
        Assert.False(Game.useKeyboard);
        Assert.Equal(-6f, Body.velocity.x, 1);
        Assert.True(Player.playerRenderer.flipX);
        Do("1 RightArrow");
        Assert.True(Game.useKeyboard);
    }

    [Fact]
    public void AReleasedJumpIsShortAndADoubleJumpSpinsTheSpriteOneTurn()
    {
        Open("level3");
        Do("80");
        // A one-step tap rises 0.05 to 0.3, and a 30-step hold rises 1 to 1.5.
        Assert.InRange(Peak(1), 0.05f, 0.3f);
        Assert.InRange(Peak(30), 1f, 1.5f);
        // A second Space after a one-step release uses up the double jump. Twelve steps in, the z
        // angle is part way through a turn, and 20 steps later it is exactly -360.
        Do("10 Space", "1", "1 Space", "12");
        Assert.False(Player.canDoubleJump);
        Assert.InRange(Player.playerObject.transform.rotation.eulerAngles.z, -359f, -1f);
        Do("20");
        Assert.Equal(-360f, Player.playerObject.transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void AJumpAgainstAWallPushesAwayFromItOnlyWhenWallJumpsAreEnabled()
    {
        Open("level3");
        Player.playerManager.wallJumpEnabled = false;
        // After 20 steps the player rests against a left wall. With wall jumps off, Space leaves
        // the y speed negative.
        Do("20");
        Assert.True(Player.isOnTheWall);
        Assert.Equal("left", Player.wallSide);
        Do("2 Space");
        Assert.True(Body.velocity.y < 0);
        Player.playerManager.wallJumpEnabled = true;
        Do("1");
        float falling = Body.velocity.y;
        // With wall jumps on, Space pushes right faster than 2 and raises the y speed by more than
        // 6 over the falling value.
        Do("2 Space");
        Assert.True(Body.velocity.x > 2 && Body.velocity.y > falling + 6);
    }

    [Fact]
    public void ADashNeedsTheAirAndFullStaminaWhichRefillsToExactlyAHundred()
    {
        Open("level3");
        // On the ground, C with RightArrow leaves stamina full. In the air, JoystickButton1 with a
        // stick value of 0.03 also leaves it full, while C with RightArrow spends all 100.
        Do("160", "1 C RightArrow");
        Assert.Equal(100f, Player.playerManager.currentStamina);
        Do("10 Space", "1 JoystickButton1 Horizontal=0.03");
        Assert.Equal(100f, Player.playerManager.currentStamina);
        Do("1 C RightArrow");
        Assert.Equal(0f, Player.playerManager.currentStamina);
        Do("1");
        // One step into the dash, gravity is 0, x speed is over 20 and particles play. Thirteen
        // steps later the dash ends and gravity is 2 again.
        Assert.True(Player.inDash && Body.gravityScale == 0 && Body.velocity.x > 20);
        Assert.True(Player.dashParticle.isPlaying);
        Do("13");
        Assert.False(Player.inDash);
        Assert.Equal(2f, Body.gravityScale);
        // Stamina is still below 100 after 135 steps and is exactly 100 three steps later.
        Do("135");
        Assert.True(Player.playerManager.currentStamina < 100);
        Do("3");
        Assert.Equal(100f, Player.playerManager.currentStamina);
    }

    [Fact]
    public void ShotsFlyTheFacingWayWithAWeaponAndWaitOutTheCooldown()
    {
        Open("level3");
        Do("80", "1 X");
        GameObject dagger = GameObject.Find("ammo_dagger(Clone)");
        // The first dagger is flipped and flies at 30 along x. It is destroyed by hand so later
        // finds see only new shots.
        Assert.True(dagger.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(30f, dagger.GetComponent<Rigidbody2D>().velocity.x);
        UnityEngine.Object.DestroyImmediate(dagger);
        // X one step after the first shot leaves no dagger 31 steps later, but the next X spawns
        // one.
        Do("1", "1 X", "31");
        Assert.Null(GameObject.Find("ammo_dagger(Clone)"));
        Do("1 X");
        Assert.NotNull(GameObject.Find("ammo_dagger(Clone)"));
        Player.playerManager.currentWeapon = PHPlayerManager.CurrentWeapon.Shuriken;
        // SpawnPlayer runs after each weapon change. Shuriken then fires a shuriken cross, and
        // None leaves canShoot false.
        Do("40", "call Player SpawnPlayer", "1 X");
        Assert.NotNull(GameObject.Find("ammo_shuriken_cross(Clone)"));
        Player.playerManager.currentWeapon = PHPlayerManager.CurrentWeapon.None;
        Do("40", "call Player SpawnPlayer", "1 X");
        Assert.False(Player.canShoot);
    }

    [Fact]
    public void SpikesKillAndTheRegularModeShowsThePissedOffMessageThenReloads()
    {
        Open("level3");
        // Walking left for 60 steps lands on spikes: health 0, spike death flag and a blood
        // particle. The message shows 75 steps later, and level3 reloads 100 steps after that.
        Do("80", "60 LeftArrow");
        Assert.Equal(0, Player.playerManager.playerHealth);
        Assert.False(Player.playerAlive);
        Assert.True(Player.playerAnimator.GetBool("inDeathSpikes"));
        Assert.NotNull(GameObject.Find("blood_hit_particle(Clone)"));
        Do("75");
        Assert.Contains("text pissed_off_text", Show());
        Do("100");
        Assert.Equal(2, screen.ToString().Split("scene: level3").Length - 1);
        Assert.True(Player.playerAlive);
    }

    /// <summary>
    /// Acid and lava triggers kill and a snake trigger leaves 70. An EnemyWeapon arrow with damage
    /// -25 as a trigger leaves 75, but with -100 as a solid collider it kills. An empty death name
    /// skips the animator check.
    /// </summary>
    [Theory]
    [InlineData("acid", true, 0, "inDeathAcid")]
    [InlineData("lava", true, 0, "inDeathLava")]
    [InlineData("snake", true, 70, "")]
    [InlineData("arrow", true, 75, "")]
    [InlineData("arrow", false, 0, "inDeathProjectile")]
    public void HazardsChangeHealthAndKillAtZero(string name, bool trigger, int health, string death)
    {
        Open("level3");
        Do("80");
        var hazard = new GameObject(name);
        hazard.transform.position = Body.position;
        var box = hazard.AddComponent<BoxCollider2D>();
        box.isTrigger = trigger;
        if (name == "arrow")
        {
            hazard.tag = "EnemyWeapon";
            hazard.AddComponent<AmmoBehaviour>().ammoDamage = trigger ? -25 : -100;
        }
        Do("2");
        Assert.Equal(health, Player.playerManager.playerHealth);
        Assert.Equal(health > 0, Player.playerAlive);
        if (death != "") Assert.True(Player.playerAnimator.GetBool(death));
    }

    [Fact]
    public void ACheckpointRegistersOnceAndADeathRespawnsThereInTheProceduralMode()
    {
        Open("level_random");
        // In the procedural level, walking right registers the checkpoint and turns off its
        // collider so it fires once.
        Do("80", "80 RightArrow");
        GameObject checkPoint = Player.checkPoint;
        Assert.Equal("CheckPoint", checkPoint.name);
        Assert.False(checkPoint.GetComponent<BoxCollider2D>().enabled);
        Assert.True(checkPoint.GetComponentInChildren<ParticleSystem>().isPlaying);
        // Walks left until death, for at most 300 steps.
        for (int i = 0; i < 300 && Player.playerAlive; i++) Do("1 LeftArrow");
        Assert.Equal("inDeathSpikes", Player.lastTypeOfDeath);
        // 75 steps later the player respawns at the checkpoint's x with 100 health, and no second
        // scene line appears.
        Do("75");
        Assert.True(Player.playerAlive);
        Assert.Equal(100, Player.playerManager.playerHealth);
        Assert.Equal(checkPoint.transform.position.x, Body.position.x);
        Assert.Single(screen.ToString().Split("scene: level_random").Skip(1));
    }

    [Fact]
    public void WaterMakesThePlayerSwimWithOneSplash()
    {
        Open("level3");
        Do("80");
        // Walks right for at most 300 steps until the water top is reached. The single splash
        // spawns 1 below water_top, within 3 digits.
        for (int i = 0; i < 300 && !Player.inWaterTop; i++) Do("1 RightArrow");
        Assert.True(Player.playerAnimator.GetBool("inSwim"));
        GameObject splash = GameObject.Find("water_particle(Clone)");
        Assert.Equal(GameObject.Find("water_top").transform.position.y - 1f, splash.transform.position.y, 3);
        Assert.True(Player.inWaterBottom);
        Do("5 RightArrow");
        // Five steps on, the player's audio is not playing.
        Assert.False(Player.GetComponent<AudioSource>().isPlaying);
        // Walks until the player is out of both water zones, for at most 300 steps, and swimming
        // ends.
        for (int i = 0; i < 300 && (Player.inWaterTop || Player.inWaterBottom); i++) Do("1 RightArrow");
        Assert.False(Player.playerAnimator.GetBool("inSwim"));
    }
}

/*
 * Holds the player's health, stamina, weapon and unlocked moves. Every health change is broadcast
 * as "update health", which the HUD listens for.
 */
using UnityEngine;

public class PHPlayerManager : MonoBehaviour
{
    public enum CurrentWeapon { None, Dagger, Shuriken }

    public int playerHealth;
    public float currentStamina;
    public CurrentWeapon currentWeapon;
    public bool wallJumpEnabled;
    public bool doubleJumpEnabled;

    public void SetHealth(int _health){
        playerHealth = _health;
        Messenger.Broadcast<int>("update health", playerHealth);
    }

    /// <summary>
    /// Adds the change as given, so damage comes in as a negative number.
    /// </summary>
    public void ChangeHealth(int _change){
        SetHealth(playerHealth + _change);
    }
}

/*
 * An enemy weapon's damage, handed to PHPlayerManager.ChangeHealth as it is stored, so it is
 * negative.
 */
using UnityEngine;

public class AmmoBehaviour : MonoBehaviour
{
    public int ammoDamage;
}

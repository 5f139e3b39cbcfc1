/*
 * Remembers, across scene loads, where the player died in the current level session. A retry of
 * the same level places a death_echo at each of those places; another level forgets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathEchoManager : MonoBehaviour
{
    public static DeathEchoManager instance = null;

    public string previousLevel;
    public string currentLevel;
    public List<Vector3> deathEchoLocations = new List<Vector3>();

    void Awake(){
        if (instance == null){
            instance = this;
        } else if (instance != this) {
            Destroy (gameObject);
        }
        DontDestroyOnLoad (gameObject);
    }

    public void AddDeathEchoLocation(Vector3 _location){
        deathEchoLocations.Add(_location);
    }

    public void InstantiateDeathEchos(){
        foreach(Vector3 location in deathEchoLocations){
            Instantiate(Resources.Load<GameObject>("death_echo"), location, Quaternion.identity);
        }
    }

    public void ResetLevelSession(){
        deathEchoLocations.Clear();
    }
}

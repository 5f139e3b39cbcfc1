/*
 * Holds the game's state across scene loads: the play state, the game mode the scene sets, the
 * level time in tenths of a second and the input device in use. StartLevel, called when the
 * player enters the LevelStart trigger, runs the level timer, which counts only while the state is
 * GAME and broadcasts each new time as "update time".
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    public enum GameState { GAME, IDLE, INGAME_OPTIONS }
    public GameState gameState;

    /// <summary>
    /// A death in REGULAR reloads the scene; the other two respawn at the checkpoint.
    /// </summary>
    public enum GameMode { REGULAR, REGULAR_CHECKPOINT, PROCEDURAL }
    public GameMode gameMode;

    public int levelTime;
    public bool useKeyboard = true;

    void Awake(){
        if (instance == null){
            instance = this;
        } else if (instance != this) {
            Destroy (gameObject);
        }
        DontDestroyOnLoad (gameObject);
    }

    /// <summary>
    /// Zeroes the time and restarts the timer, so a timer left from an earlier level never counts
    /// twice.
    /// </summary>
    public void StartLevel(){
        StopAllCoroutines();
        levelTime = 0;
        StartCoroutine(LevelTimer());
    }

    IEnumerator LevelTimer(){
        while(true){
            yield return new WaitForSeconds(0.1f);
            if(gameState == GameState.GAME){
                levelTime++;
                Messenger.Broadcast<int>("update time", levelTime);
            }
        }
    }
}

/*
 * Ends a level when the player touches the gong. The trigger freezes play, hides any open option
 * canvases, swaps the player to a victory sprite and pulls the camera back with a tilt, then
 * starts a coroutine. On numbered levels, NextLevel unlocks the next level and turns the clear
 * time into a score. It stores the best score and best time in PHreferences, waits two seconds and
 * hands the results to HUDManager's end-of-level dialog. On the random level the scene is simply
 * reloaded after three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Cinemachine;

public class GongManager : MonoBehaviour
{
    Animator gongAnim;
    public int levelScore;

    /// <summary>
    /// Best clear time shown in the dialog, in the same tenth-of-a-second units as
    /// GameManager.levelTime; only NextLevel sets it.
    /// </summary>
    public int bestTime;
    /// <summary>
    /// Set only when this run beats the stored score; otherwise it keeps its previous value.
    /// </summary>
    public int bestScore;

    // Use this for initialization
    void Start()
    {
        gongAnim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any object whose name contains "Player" counts, so the player's GameObject name must
        // keep that text.
        if(other.gameObject.name.Contains("Player")){

            // Setting IDLE first stops normal play while the victory sequence and the dialog run.
            GameManager.instance.gameState = GameManager.GameState.IDLE;
            gongAnim.SetBool("gongEntered", true);

            // GameObject.Find returns only active objects, so a canvas is found, and hidden, only
            // while it is showing.
            if(GameObject.Find("Canvas_options") != null){
                GameObject.Find("Canvas_options").SetActive(false);
            }

            if(GameObject.Find("Canvas_controls") != null){
                GameObject.Find("Canvas_controls").SetActive(false);
            }

            if(GameObject.Find("Canvas_howtoplay") != null){
                GameObject.Find("Canvas_howtoplay").SetActive(false);
            }

            if(SceneManager.GetActiveScene().name != "level_random"){
                StartCoroutine( NextLevel() );
            }
            else{
                StartCoroutine( NextRandomLevel() );
            }

            // The player object must carry PHPlayerController, or this throws after the coroutine
            // has already been started.
            other.gameObject.GetComponent<PHPlayerController>().playerRenderer.enabled = false;
            other.gameObject.GetComponent<PHPlayerController>().victoryRenderer.SetActive(true);

            if(GameObject.Find("MainCamera") != null && GameObject.Find("MainCamera").GetComponent<CameraSmooth>() != null){
                GameObject.Find("MainCamera").GetComponent<CameraSmooth>().cameraZ = -60f;
                GameObject.Find("MainCamera").GetComponent<CameraSmooth>().verticalOffset = 0f;
                GameObject.Find("MainCamera").GetComponent<CameraSmooth>().sideOffset = 0f;
                // Tilts the camera to -5 degrees around Z over one second with DOTween.
                GameObject.Find("MainCamera").transform.DOLocalRotate(new Vector3(GameObject.Find("MainCamera").transform.rotation.x, GameObject.Find("MainCamera").transform.rotation.y, -5f), 1);
            }

            if(GameObject.Find("CM vcam1") != null && GameObject.Find("CM vcam1").GetComponent<CinemachineVirtualCamera>() != null){
                GameObject.Find("CM vcam1").transform.position = new Vector3(GameObject.Find("CM vcam1").transform.position.x, GameObject.Find("CM vcam1").transform.position.y, -60f);
                GameObject.Find("CM vcam1").transform.DOLocalRotate(new Vector3(GameObject.Find("CM vcam1").transform.rotation.x, GameObject.Find("CM vcam1").transform.rotation.y, -5f), 1);
            }
        }
    }

    public IEnumerator NextLevel(){

        // saves in player prefs
        int currentClearingTime = GameManager.instance.levelTime;

        // Scene names are "level" plus a number, and Remove(0,5) drops the five letters, so
        // "level7" unlocks "level8". Level 60 is the last and unlocks nothing.
        if(SceneManager.GetActiveScene().name != "level60"){
            PHreferences.instance.SetInt("level" + (Convert.ToInt32(SceneManager.GetActiveScene().name.Remove(0,5))+1), 1);
        }

        SetLevelFinishedAchievements();

        // SCORE SYSTEM
        float levelScoreFloat = 1000 * (1000 / (float) GameManager.instance.levelTime);
        levelScore = Mathf.FloorToInt(levelScoreFloat);

        // BEST SCORE COMPARISON
        if(levelScore > PHreferences.instance.GetInt(SceneManager.GetActiveScene().name + "score")){
            bestScore = levelScore;
            PHreferences.instance.SetInt(SceneManager.GetActiveScene().name + "score", levelScore);
        }

        // BEST TIME COMPARISON
        if(PHreferences.instance.GetInt(SceneManager.GetActiveScene().name + "time") != 0){
            if(currentClearingTime < PHreferences.instance.GetInt(SceneManager.GetActiveScene().name + "time")){
                bestTime = currentClearingTime;
                PHreferences.instance.SetInt(SceneManager.GetActiveScene().name + "time", GameManager.instance.levelTime);
            }else{
                bestTime = PHreferences.instance.GetInt(SceneManager.GetActiveScene().name + "time");
            }
        }else{
            bestTime = currentClearingTime;
            PHreferences.instance.SetInt(SceneManager.GetActiveScene().name + "time", GameManager.instance.levelTime);
        }

        PHreferences.instance.LoadPHreferences();

        // The dialog opens two seconds after the gong is struck, while the victory state is
        // showing.
        yield return new WaitForSeconds(2f);

        int totalScore = GetPoints();

        GameObject.Find("HUD").GetComponent<HUDManager>().OnNextLevelDialog(
            GameManager.instance.levelTime,
            bestTime,
            levelScore,
            totalScore
        );

    }

    public IEnumerator NextRandomLevel(){
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("level_random");
    }

    // get points to score final screen
    public int GetPoints(){
        int total = 0;

        for(int i = 1; i <= 60; i++){
            total = total + PHreferences.instance.GetInt("level" + i + "score");
        }

        return total;
    }

    public void SetLevelFinishedAchievements(){
    }
}

/*
 * Restores play after each scene load. StartInGameMenuManager runs from Start for the first scene
 * and from sceneLoaded afterwards. It closes any open how-to-play, controls and options windows,
 * waits half a second, returns the game state to GAME in playable levels and tells
 * DeathEchoManager which scene was entered. Options open through the "show options" broadcast,
 * which also sets whatever state the caller passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InGameMenuManager : MonoBehaviour
{

    [Header("MMenu Canvases")]
    public GameObject optionsMenu;
    public GameObject exitMenu;

    void StartInGameMenuManager(Scene _currentScene, LoadSceneMode _sceneMode){
        StartCoroutine(SetGameState(_currentScene));
        CheckDeathEchos();
    }

    void OnEnable(){
        Messenger.AddListener<GameManager.GameState>("show options", OptionsShow);
        Messenger.MarkAsPermanent("show options");

        Messenger.AddListener("close options", OptionsHide);
        Messenger.MarkAsPermanent("close options");
    }

    void OnDisable(){
        Messenger.RemoveListener<GameManager.GameState>("show options", OptionsShow);

        Messenger.RemoveListener("close options", OptionsHide);

        SceneManager.sceneLoaded -= StartInGameMenuManager;
    }

    // Use this for initialization
    void Start()
    {
        StartInGameMenuManager(SceneManager.GetActiveScene(), LoadSceneMode.Single);

        // Joined only now, as the first scene's sceneLoaded comes before Start.
        SceneManager.sceneLoaded += StartInGameMenuManager;
    }

    // Update is called once per frame
    void Update()
    {
        // When the selection is lost, for example after a click on empty space, this puts it back
        // on firstSelectedGameObject so gamepad and keyboard navigation keep working.
        if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null){
            EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        }
    }

    public void OptionsShow(GameManager.GameState _state){
        GameManager.instance.gameState = _state;
        // OPTIONS
        optionsMenu.SetActive(true);
    }

    public void OptionsHide(){
    }

    public IEnumerator SetGameState(Scene _currentScene){
        // close how to play window
        if(optionsMenu.GetComponent<OptionsManager>().howtoplayDialog.activeInHierarchy){
            optionsMenu.GetComponent<OptionsManager>().OnHideHowToPlay();
        }

        // close controls window
        if(optionsMenu.GetComponent<OptionsManager>().controllerDialog.activeInHierarchy){
            optionsMenu.GetComponent<OptionsManager>().OnHideController();
        }

        if(optionsMenu.activeInHierarchy){
            optionsMenu.GetComponent<OptionsManager>().OptionsHide();
        }

        // The state check runs after the half-second wait, so if options were reopened in that
        // time, INGAME_OPTIONS is kept.
        yield return new WaitForSeconds(0.5f);

        // Matches "level7" and "level_random" but not "level_select"; menus and other scenes keep
        // their current state.
        if(_currentScene.name.Contains("level") && !_currentScene.name.Contains("select") && GameManager.instance.gameState != GameManager.GameState.INGAME_OPTIONS){
            GameManager.instance.gameState = GameManager.GameState.GAME;
        }
    }

    public void CheckDeathEchos(){
        if(DeathEchoManager.instance != null){
            // Comparing with the previous scene tells a restart of the same level from arriving at
            // a new one. A repeat spawns the death echos, except on level_random, and a change
            // resets the session.
            DeathEchoManager.instance.previousLevel = DeathEchoManager.instance.currentLevel;
            DeathEchoManager.instance.currentLevel = SceneManager.GetActiveScene().name;

            if(DeathEchoManager.instance.previousLevel == DeathEchoManager.instance.currentLevel){
                if(SceneManager.GetActiveScene().name != "level_random"){
                    DeathEchoManager.instance.InstantiateDeathEchos();
                }
            }else{
                DeathEchoManager.instance.ResetLevelSession();
            }
        }
    }
}

/*
 * Keeps the in-level heads-up display in step with gameplay. Health, stamina, time and two effects
 * arrive as Messenger broadcasts, subscribed in OnEnable and removed in OnDisable. GongManager
 * calls OnNextLevelDialog at the end of a level, and the dialog's buttons lead to LoadNextLevel or
 * LoadLevelSelect. Times are whole numbers of tenths of a second throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class HUDManager : MonoBehaviour
{
    public Slider healthSlider;
    public Slider staminaSlider;
    public Image dashGlow;
    public Text timeCounter;
    public GameObject nextLevelDialog;
    public GameObject nextLevelButton;
    public GameObject pissedOffObject;
    public Text hudLevelName;
    public Text totalScore;
    public Text levelScore;
    public Text currentTime;
    public Text bestTime;

    void OnEnable(){
        // Event names and parameter types must match the broadcasters exactly, and OnDisable must
        // remove the same handler with the same type.
        Messenger.AddListener<int>("update health", UpdateHealthSlider);
        Messenger.MarkAsPermanent("update health");

        Messenger.AddListener<float>("update stamina", UpdateStaminaSlider);
        Messenger.MarkAsPermanent("update stamina");

        Messenger.AddListener<int>("update time", UpdateTimeCounter);
        Messenger.MarkAsPermanent("update time");

        Messenger.AddListener("show pissed off", ShowPissedOff);
        Messenger.MarkAsPermanent("show pissed off");

        Messenger.AddListener("show dash glow", ShowDashGlow);
        Messenger.MarkAsPermanent("show dash glow");
    }

    void OnDisable(){
        Messenger.RemoveListener<int>("update health", UpdateHealthSlider);
        Messenger.RemoveListener<float>("update stamina", UpdateStaminaSlider);
        Messenger.RemoveListener<int>("update time", UpdateTimeCounter);
        Messenger.RemoveListener("show pissed off", ShowPissedOff);
        Messenger.RemoveListener("show dash glow", ShowDashGlow);
    }

    // Use this for initialization
    void Start()
    {
        // Drops the five letters of "level", so scene "level12" shows "Level 12".
        hudLevelName.text = "Level " + SceneManager.GetActiveScene().name.Substring(5);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowPissedOff(){
        pissedOffObject.SetActive(true);
        pissedOffObject.GetComponent<Animator>().SetTrigger("ninja_pissed_off");
    }

    public void UpdateHealthSlider(int _healthValue){
        healthSlider.value = _healthValue;
    }
    public void UpdateStaminaSlider(float _staminaValue){
        staminaSlider.value = _staminaValue;
    }
    public void UpdateTimeCounter(int _timeValue){
        // Integer division splits tenths into seconds and one digit: 137 gives 137 / 10 = 13 and
        // 137 - 130 = 7, shown as "13.7".
        timeCounter.text = Mathf.FloorToInt(_timeValue / 10) + "." + (_timeValue - Mathf.FloorToInt(_timeValue / 10) * 10);
    }

    public void ShowDashGlow(){
        // Four 0.2-second fades start at 0, 0.21, 0.41 and 0.61 seconds and run back to back. They
        // flash the glow twice over about 0.8 seconds and leave it fully transparent.
        dashGlow.DOFade(1.0f, 0.2f);
        dashGlow.DOFade(0.3f, 0.2f).SetDelay(0.21f);
        dashGlow.DOFade(1.0f, 0.2f).SetDelay(0.41f);
        dashGlow.DOFade(0f, 0.2f).SetDelay(0.61f);
    }

    public void OnNextLevelDialog(int _currentTime, int _bestTime, int _currentScore, int _totalScore){
        nextLevelDialog.SetActive(true);
        // Setting both the first and the current selection lets gamepad or keyboard navigation
        // start on the next-level button.
        EventSystem.current.firstSelectedGameObject = nextLevelButton;
        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);

        totalScore.text = _totalScore.ToString();
        levelScore.text = _currentScore.ToString();
        currentTime.text = Mathf.FloorToInt(_currentTime / 10) + "." + (_currentTime - Mathf.FloorToInt(_currentTime / 10) * 10);
        bestTime.text = Mathf.FloorToInt(_bestTime / 10) + "." + (_bestTime - Mathf.FloorToInt(_bestTime / 10) * 10);
    }

    public void LoadNextLevel(){

        // From "level59" this loads "level60"; from "level60" the number 61 is past the last
        // level, so end_game loads.
        if(Convert.ToInt32(SceneManager.GetActiveScene().name.Remove(0,5)) + 1 <= 60){
            SceneManager.LoadScene("level" + (Convert.ToInt32(SceneManager.GetActiveScene().name.Remove(0,5))+1));
        }else{
            SceneManager.LoadScene("end_game");
        }

    }

    public void LoadLevelSelect(){
        SceneManager.LoadScene("level_select");
    }
}

/*
 * Drives the level-select screen over four stage canvases of fifteen levels each. On start it
 * picks the furthest unlocked level that has no score yet, shows that level's stage through
 * GoToStage and selects its button for gamepad and keyboard navigation. GoToStage also rebinds the
 * info texts to the shown stage, so UpdateLevelInfo, fired by the "update level info" broadcast,
 * writes into the visible canvas. PlayLevel loads a level only when PHreferences marks it
 * unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectManager : MonoBehaviour
{
    public GameObject selectedButton;
    public string selectedButtonName;

    public Text levelNumber;
    public Text levelTime;
    public Text levelScore;

    [Header("Stage Canvases")]
    public GameObject[] stageCanvas; // 0- stage 1 | 1 - stage 2 | 2 - stage 3 |
                          // 3 - stage 4
    public bool rewiredObjectInitialized;

    void OnEnable(){
        Messenger.AddListener<int>("update level info", UpdateLevelInfo);
        Messenger.MarkAsPermanent("update level info");
    }

    void OnDisable(){
        Messenger.RemoveListener<int>("update level info", UpdateLevelInfo);
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(GetSelectedButton());
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Spans two frames: the selection is cleared at once and the given object is selected on the
    /// next frame.
    /// </summary>
    public IEnumerator PHFirstSelectedObject(GameObject _objToSelect){

        EventSystem.current.SetSelectedGameObject(null);
        yield return null;
        EventSystem.current.SetSelectedGameObject(_objToSelect);
    }

    public void BackToMainMenu(){
        SceneManager.LoadScene("mainmenu");
    }

    // level menu
    public void PlayLevel(int _lvlNum){

        // Locked levels are ignored silently. Level 1 starts through the intro scene instead of
        // loading "level1" directly.
        if(PHreferences.instance.GetInt("level" + _lvlNum) == 1){
            if(_lvlNum == 1){
                SceneManager.LoadScene("intro");
            }else{
                SceneManager.LoadScene("level" + _lvlNum);
            }
        }
    }

    public IEnumerator GetSelectedButton(){

        // The short wait runs before any button is looked up by name.
        yield return new WaitForSeconds(0.1f);

        selectedButtonName = "";

        // Each match overwrites the previous one, so across all four loops the pick is the
        // highest-numbered level that is unlocked but has score 0. With levels 1 to 17 unlocked
        // and 1 to 16 scored, only level17 matches, in stage 2.
        for (int i = 1; i <= 15; i++) {
            if((PHreferences.instance.GetInt("level" + i) == 1) && (PHreferences.instance.GetInt("level" + i + "score") == 0)){
                // GoToStage runs before GameObject.Find because Find sees only active objects, and
                // the button lies on that stage's canvas.
                GoToStage(1);
                selectedButtonName = "level" + i;
                selectedButton = GameObject.Find(selectedButtonName);
            }
        }

        for (int i = 16; i <= 30; i++) {
            if((PHreferences.instance.GetInt("level" + i) == 1) && (PHreferences.instance.GetInt("level" + i + "score") == 0)){
                GoToStage(2);
                selectedButtonName = "level" + i;
                selectedButton = GameObject.Find(selectedButtonName);
            }
        }

        for (int i = 31; i <= 45; i++) {
            if((PHreferences.instance.GetInt("level" + i) == 1) && (PHreferences.instance.GetInt("level" + i + "score") == 0)){
                GoToStage(3);
                selectedButtonName = "level" + i;
                selectedButton = GameObject.Find(selectedButtonName);
            }
        }

        for (int i = 46; i <= 60; i++) {
            if((PHreferences.instance.GetInt("level" + i) == 1) && (PHreferences.instance.GetInt("level" + i + "score") == 0)){
                GoToStage(4);
                selectedButtonName = "level" + i;
                selectedButton = GameObject.Find(selectedButtonName);
            }
        }

        // A scored level 60 overrides any earlier pick and selects the last level.
        if(PHreferences.instance.GetInt("level60") == 1 && PHreferences.instance.GetInt("level60score") > 0){
            GoToStage(4);
            selectedButtonName = "level60";
            selectedButton = GameObject.Find(selectedButtonName);            
        }

        // When nothing matched, for example when no level is unlocked, stage 1 and level1 are
        // shown.
        if(selectedButtonName == ""){
            GoToStage(1);
            selectedButtonName = "level1";
            selectedButton = GameObject.Find(selectedButtonName);
        }

        EventSystem.current.firstSelectedGameObject = selectedButton;

        StartCoroutine(PHFirstSelectedObject(EventSystem.current.firstSelectedGameObject));
    }

    public void UpdateLevelInfo(int _lvlNum){
        levelNumber.text = _lvlNum.ToString();
        int time = PHreferences.instance.GetInt("level" + _lvlNum + "time");
        // Uses the same tenths format as the HUD: 137 shows "13.7", and a stored 0 shows "0.0".
        levelTime.text = Mathf.FloorToInt(time / 10) + "." + (time - Mathf.FloorToInt(time / 10) * 10);
        levelScore.text = PHreferences.instance.GetInt("level" + _lvlNum + "score").ToString();
    }

    public IEnumerator SetSelectedButtonLeft(){
        // Used when a stage's first level is locked. After 0.2 seconds the "btn_left" button gets
        // the selection instead, and the remembered level button stays as firstSelectedGameObject.
        yield return new WaitForSeconds(0.2f);
        EventSystem.current.SetSelectedGameObject(GameObject.Find("btn_left"));
        EventSystem.current.firstSelectedGameObject = selectedButton;
    }

    // stage buttons canvas - 4 in total
    public void GoToStage(int _stageNum){

        // A stage number outside 1 to stageCanvas.Length matches no index, so every canvas is
        // hidden.
        for(int i = 0; i < stageCanvas.Length; i++){
            if(i == (_stageNum - 1)){
                stageCanvas[i].SetActive(true);

                // Each stage canvas needs a StageProperties component, because the level info
                // texts now point at its fields.
                levelNumber = stageCanvas[i].GetComponent<StageProperties>().levelNum;
                levelTime = stageCanvas[i].GetComponent<StageProperties>().levelTime;
                levelScore = stageCanvas[i].GetComponent<StageProperties>().levelScore;

                switch(_stageNum){
                    case 1:
                        // Level 1 is selected without checking whether it is interactable.
                        EventSystem.current.SetSelectedGameObject(GameObject.Find("level1"));
                        // firstSelectedGameObject gets selectedButton, which during
                        // GetSelectedButton can still be the button found by an earlier call.
                        EventSystem.current.firstSelectedGameObject = selectedButton;
                    break;

                    case 2:
                        if(GameObject.Find("level16").GetComponent<Button>().interactable){
                            EventSystem.current.SetSelectedGameObject(GameObject.Find("level16"));
                            EventSystem.current.firstSelectedGameObject = selectedButton;
                        }else{
                            StartCoroutine(SetSelectedButtonLeft());
                        }
                    break;

                    case 3:
                        if(GameObject.Find("level31").GetComponent<Button>().interactable){
                            EventSystem.current.SetSelectedGameObject(GameObject.Find("level31"));
                            EventSystem.current.firstSelectedGameObject = selectedButton;
                        }else{
                            StartCoroutine(SetSelectedButtonLeft());
                        }
                    break;

                    case 4:
                        if(GameObject.Find("level46").GetComponent<Button>().interactable){
                            EventSystem.current.SetSelectedGameObject(GameObject.Find("level46"));
                            EventSystem.current.firstSelectedGameObject = selectedButton;
                        }else{
                            StartCoroutine(SetSelectedButtonLeft());
                        }
                    break;
                }

            }else{
                stageCanvas[i].SetActive(false);
            }
        }

    }
}

/*
 * Makes a level-select button clickable only when its level is unlocked, checked each time the
 * button is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    void OnEnable(){
        RefreshButton();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Reads the number from the child Text, so a label of "7" checks key "level7"; any value but 1
    /// leaves the button locked.
    /// </summary>
    public void RefreshButton(){
        // LEVEL BUTTON UNBLOCK
        if(PHreferences.instance.GetInt("level" + GetComponentInChildren<Text>().text) == 1){
            GetComponent<Button>().interactable = true;
        }else{
            GetComponent<Button>().interactable = false;
        }
    }


}

/*
 * The in-game options menu and its how-to-play and controls dialogs. Hiding the menu returns the
 * game from INGAME_OPTIONS to play.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    public GameObject howtoplayDialog;
    public GameObject controllerDialog;

    public void OnHideHowToPlay(){
        howtoplayDialog.SetActive(false);
    }

    public void OnHideController(){
        controllerDialog.SetActive(false);
    }

    public void OptionsHide(){
        gameObject.SetActive(false);
        if(GameManager.instance.gameState == GameManager.GameState.INGAME_OPTIONS){
            GameManager.instance.gameState = GameManager.GameState.GAME;
        }
    }
}

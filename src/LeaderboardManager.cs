/*
 * Holds the leaderboard's table and row objects behind a static instance; a later duplicate
 * destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// Unlike InGameMenus, this object is not kept across scene loads.
    /// </summary>
    public static LeaderboardManager instance = null;

	// leaderboard
	public GameObject scoreTable; // the table with all available score rows
	public GameObject scoreRow; // each row

    void Awake(){
        if (instance == null){
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Keeps a single InGameMenus object alive across scene loads; a second copy arriving with a new
 * scene destroys itself in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameMenus : MonoBehaviour
{
	public static InGameMenus instance = null;

    void Awake(){
        if (instance == null){
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		DontDestroyOnLoad (gameObject);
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

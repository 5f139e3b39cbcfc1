/*
 * Holds the current language code, which other code reads through the static instance. A language
 * picked with the "custom flag language" broadcast is saved in PHreferences and wins on later
 * starts. Otherwise SteamDetectLanguage decides, and it always returns "en".
 */
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    public bool waitForSteamInit;

    public string gameLanguage = "en";

    void OnEnable(){
        Messenger.AddListener<string>("custom flag language", SetCustomLanguage);
        Messenger.MarkAsPermanent("custom flag language");
    }

    void OnDisable(){
        Messenger.RemoveListener<string>("custom flag language", SetCustomLanguage);
    }

    // Use this for initialization
    void Start()
    {
        // The instance is claimed in Start, so code that reads it from Awake, or from a Start that
        // runs earlier, may see null.
        if (instance == null){
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

        GetLanguage();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void GetLanguage(){

        if(PHreferences.instance.HasKey("customFlagLanguage")){
            SetLanguage(PHreferences.instance.GetString("customFlagLanguage"));
        }else{
            SetLanguage(SteamDetectLanguage());
        }

    }

    public void SetCustomLanguage(string _language){
        SetLanguage(_language);
        PHreferences.instance.SetString("customFlagLanguage", _language);
    }

    /// <summary>
    /// Changes only the current session; SetCustomLanguage is the path that also saves the choice.
    /// </summary>
    public void SetLanguage(string _language){
        gameLanguage = _language;
    }

    public string SteamDetectLanguage(){

        return "en";

    }
}

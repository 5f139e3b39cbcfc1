/*
 * The game's saved values, kept across scene loads: ints and strings by key, held in one JSON file
 * under Application.persistentDataPath. Each Set writes the file and LoadPHreferences reads it
 * back. A new save starts with level1 unlocked, since nothing else unlocks the first level.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class PHreferences : MonoBehaviour
{
    public static PHreferences instance = null;

    class SavedValues
    {
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public Dictionary<string, string> strings = new Dictionary<string, string>();
    }

    SavedValues savedValues = new SavedValues();

    string SavePath { get { return Path.Combine(Application.persistentDataPath, "phreferences.json"); } }

    void Awake(){
        if (instance == null){
            instance = this;
        } else if (instance != this) {
            Destroy (gameObject);
        }
        DontDestroyOnLoad (gameObject);
        LoadPHreferences();
    }

    public void LoadPHreferences(){
        if(File.Exists(SavePath)){
            savedValues = JsonConvert.DeserializeObject<SavedValues>(File.ReadAllText(SavePath));
        }else{
            savedValues = new SavedValues();
            savedValues.ints["level1"] = 1;
        }
    }

    void Save(){
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(savedValues));
    }

    public int GetInt(string _key){
        return savedValues.ints.TryGetValue(_key, out int value) ? value : 0;
    }

    public void SetInt(string _key, int _value){
        savedValues.ints[_key] = _value;
        Save();
    }

    public string GetString(string _key){
        return savedValues.strings.TryGetValue(_key, out string value) ? value : "";
    }

    public void SetString(string _key, string _value){
        savedValues.strings[_key] = _value;
        Save();
    }

    public bool HasKey(string _key){
        return savedValues.ints.ContainsKey(_key) || savedValues.strings.ContainsKey(_key);
    }
}

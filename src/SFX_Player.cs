/*
 * One sound effect: OnSFXPlay plays the AudioClip of that name from Resources on this object's
 * AudioSource, and the object removes itself once the sound has played.
 */
using UnityEngine;

public class SFX_Player : MonoBehaviour
{
    public void OnSFXPlay(string _clipName){
        GetComponent<AudioSource>().clip = Resources.Load<AudioClip>(_clipName);
        GetComponent<AudioSource>().Play();
    }

    void Update(){
        if(!GetComponent<AudioSource>().isPlaying){
            Destroy(gameObject);
        }
    }
}

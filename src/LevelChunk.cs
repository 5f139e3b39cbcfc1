/*
 * Holds two inspector-set values, a difficulty and a length, for one level piece, with no logic of
 * its own.
 */
using UnityEngine;

public class LevelChunk : MonoBehaviour
{
    public int chunkDifficulty;
    public int chunkLength;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

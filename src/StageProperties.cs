/*
 * The level info texts of one level-select stage canvas, which LevelSelectManager writes into
 * while that stage shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageProperties : MonoBehaviour
{
    public Text levelNum;
    public Text levelTime;
    public Text levelScore;
}

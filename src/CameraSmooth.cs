/*
 * Follows the object named Player each frame, easing toward it shifted by sideOffset and
 * verticalOffset, at depth cameraZ.
 */
using UnityEngine;

public class CameraSmooth : MonoBehaviour
{
    public float cameraZ = -10f;
    public float verticalOffset;
    public float sideOffset;

    void LateUpdate()
    {
        GameObject player = GameObject.Find("Player");
        if(player != null){
            Vector3 target = new Vector3(player.transform.position.x + sideOffset, player.transform.position.y + verticalOffset, cameraZ);
            transform.position = Vector3.Lerp(transform.position, target, 5f * Time.deltaTime);
        }
    }
}

/*
 * Stand-in for Cinemachine's virtual camera: a component the scripts look for, with no behaviour.
 */
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }
}

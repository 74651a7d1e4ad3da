/*
 * Each frame copies only the yaw (Y Euler angle) of _sample onto _destination, keeping the
 * destination's own pitch and roll.
 */
using UnityEngine;

namespace Albezo.Zenvirel.MainScene.Scripts
{
    public class FollowRotation : MonoBehaviour
    {
        [SerializeField] private Transform _sample;
        [SerializeField] private Transform _destination;

        private void Update()
        {
            var destEuler = _destination.eulerAngles;
            _destination.eulerAngles = new Vector3(destEuler.x, _sample.eulerAngles.y, destEuler.z);
        }
    }
}

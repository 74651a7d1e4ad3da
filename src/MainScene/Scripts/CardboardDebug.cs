/*
 * Returns from VR to AR when Escape is pressed, which Unity also reports for the Android back
 * button.
 */
using UnityEngine;

namespace Albezo.Zenvirel.MainScene.Scripts
{
    public class CardboardDebug : MonoBehaviour
    {
        [SerializeField] private TransitionManager _transitionManager;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                _transitionManager.GoToAr();
        }
    }
}

/*
 * Casts a ray forward from the camera each frame and treats a hit ButtonInfo as gaze focus,
 * highlighting it and adding up focus time. After three seconds on the same button, it requests
 * that button's transition from TransitionManager on every later frame the gaze stays there.
 * TransitionManager ignores requests for the mode it is already in. Looking away, or at another
 * button, unhighlights the previous button and resets the timer.
 */
using System;
using UnityEngine;

namespace Albezo.Zenvirel.MainScene.Scripts
{
    public class ButtonTrigger : MonoBehaviour
    {
        [SerializeField] private Transform _cameraTransform;
        [SerializeField] private TransitionManager _transitionManager;

        private float _focusedTime;
        private ButtonInfo _lastButton;

        private void Update()
        {
            var ray = new Ray(_cameraTransform.position, _cameraTransform.forward);
            var hit = Physics.Raycast(ray, out RaycastHit hitInfo, Mathf.Infinity);
            var button = hit ? hitInfo.collider.GetComponent<ButtonInfo>() : null;

            if (!hit || button == null || !button)
            {
                DisableFocus();
                return;
            }

            if (_lastButton != button)
                DisableFocus();

            _lastButton = button;
            _lastButton.SetFocused(true);

            _focusedTime += Time.deltaTime;

            if (_focusedTime < 3f)
                return;

            switch (_lastButton.TransitionMode)
            {
                case ButtonInfo.Mode.Ar2Vr:
                    _transitionManager.GoToVr(_lastButton.Clip);
                    break;
                case ButtonInfo.Mode.Vr2Ar:
                    _transitionManager.GoToAr();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DisableFocus()
        {
            // Starting at minus this frame's delta cancels the delta added later in the same
            // Update when the gaze moves to a new button, so the new button's time begins at 0.
            _focusedTime = -Time.deltaTime;

            if (_lastButton == null)
                return;

            _lastButton.SetFocused(false);
            _lastButton = null;
        }
    }
}

/*
 * Marks a gaze target with the transition it requests, either into VR with Clip or back to AR. It
 * swaps its renderer's material to show whether the gaze is on it.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Albezo.Zenvirel.MainScene.Scripts
{
    public class ButtonInfo : MonoBehaviour
    {
        public enum Mode
        {
            Ar2Vr,
            Vr2Ar
        }

        public Mode TransitionMode;
        public VideoClip Clip;

        [SerializeField] private Material _focusedMaterial;
        [SerializeField] private Material _nonFocusedMaterial;
        [SerializeField] private Renderer _renderer;

        public void SetFocused(bool focused)
        {
            _renderer.material = focused ? _focusedMaterial : _nonFocusedMaterial;
        }
    }
}

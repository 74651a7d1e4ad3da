/*
 * Switches the main scene between Vuforia AR and Cardboard VR video playback. GoToVr turns off AR
 * tracking and objects, enables the VR camera and objects, and loads the cardboard XR device. It
 * then prepares the clip, and playback and a skybox exposure fade-in start once preparation
 * completes. When the clip ends, or GoToAr is called, the skybox fades out and the video stops.
 * The Vuforia device is then loaded, and AR is restored one step per frame. _activeMode turns a
 * request for the current mode into a no-op.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.XR;
using Vuforia;

namespace Albezo.Zenvirel.MainScene.Scripts
{
    public class TransitionManager : MonoBehaviour
    {
        public enum Mode
        {
            Ar,
            Vr
        }

        [SerializeField] private Camera _arCamera;
        [SerializeField] private GameObject[] _arOnlyObjects;
        [SerializeField] private Camera _vrCamera;
        [SerializeField] private GameObject[] _vrOnlyObjects;
        [SerializeField] private VideoPlayer _player;

        /// <summary>
        /// Starts as Ar, the enum's default, so GoToAr does nothing until the first GoToVr.
        /// </summary>
        private Mode _activeMode;

        [SerializeField] private float _showVideoTime = 2.0f;
        [SerializeField] private float _hideVideoTime = .5f;

        public void GoToAr()
        {
            if (_activeMode == Mode.Ar)
                return;

            _activeMode = Mode.Ar;
            // A VR switch, prepare or fade still under way would otherwise finish in AR.
            StopAllCoroutines();
            // If GoToAr arrives before preparation finished, unhooking here keeps the clip from
            // starting to play after the return to AR.
            _player.prepareCompleted -= _player_prepareCompleted;
            StartCoroutine(GoToArCoroutine());
        }

        public void GoToVr(VideoClip clip)
        {
            if (_activeMode == Mode.Vr)
                return;

            _activeMode = Mode.Vr;
            StartCoroutine(GoToVrCoroutine(clip));
        }

        private void ActivateDatasets(bool enableDataset)
        {
            // Acts on every dataset the object tracker holds, so no target is tracked while in VR.
            var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            var dataSets = objectTracker.GetDataSets();

            foreach (var dataset in dataSets)
                if (enableDataset)
                    objectTracker.ActivateDataSet(dataset);
                else
                    objectTracker.DeactivateDataSet(dataset);
        }

        private IEnumerator EnableCardboardCoroutine(Action callback)
        {
            Debug.LogFormat("Current active device: {0}", XRSettings.loadedDeviceName);
            // When the device is already loaded, the callback runs at once in the same frame.
            if (XRSettings.loadedDeviceName == "cardboard")
            {
                callback();
                yield break;
            }

            Debug.Log("Activating cardboard");

            XRSettings.LoadDeviceByName("cardboard");
            // A device requested by LoadDeviceByName is loaded at the start of the next frame, so
            // XR is enabled only after this yield.
            yield return null;

            Debug.LogFormat("loadedDeviceName: {0}, isDeviceActive: {1}", XRSettings.loadedDeviceName, XRSettings.isDeviceActive);
            XRSettings.enabled = true;
            
            callback();
        }
        
        private IEnumerator EnableVuforiaCoroutine(Action callback)
        {
            Debug.LogFormat("Current active device: {0}", XRSettings.loadedDeviceName);
            // Same flow as EnableCardboardCoroutine, with the Vuforia device.
            if (XRSettings.loadedDeviceName == "Vuforia")
            {
                callback();
                yield break;
            }
            
            Debug.Log("Activating Vuforia");

            XRSettings.LoadDeviceByName("Vuforia");
            yield return null;
            
            Debug.LogFormat("loadedDeviceName: {0}, isDeviceActive: {1}", XRSettings.loadedDeviceName, XRSettings.isDeviceActive);
            XRSettings.enabled = true;
            
            callback();
        }

        private IEnumerator GoToArCoroutine()
        {
            var elapsed = 0f;

            while (true)
            {
                yield return null;

                elapsed += Time.deltaTime;
                // With _hideVideoTime 0.5, exposure is 1 - 0.25/0.5 = 0.5 after 0.25 s and reaches
                // 0 at 0.5 s.
                var exposure = 1f - Mathf.Clamp01(elapsed / _hideVideoTime);
                
                RenderSettings.skybox.SetFloat("_Exposure", exposure);
                // Keeps fading until elapsed reaches _hideVideoTime. The last pass then pins
                // exposure at exactly 0.
                if (_hideVideoTime - elapsed > float.Epsilon)
                    continue;

                RenderSettings.skybox.SetFloat("_Exposure", 0f);
                // Drops the render texture's contents, so the last video frame is not kept in it.
                _player.targetTexture.DiscardContents(true, true);
                break;
            }

            _player.Stop();

            foreach (var vrOnlyObject in _vrOnlyObjects)
                vrOnlyObject.SetActive(false);

            yield return null;
            
            // AR parts come back only from the callback, after the Vuforia device has loaded.
            StartCoroutine(EnableVuforiaCoroutine(() => StartCoroutine(CompleteArActivation())));
        }
        
        /// <summary>
        /// Restores AR over four frames, in this order: VR camera off, AR objects on, datasets on,
        /// then the AR camera and the video background. This mirrors the order GoToVrCoroutine used
        /// to take them down.
        /// </summary>
        private IEnumerator CompleteArActivation()
        {
            yield return null;
            _vrCamera.gameObject.SetActive(false);

            yield return null;
            foreach (var arOnlyObject in _arOnlyObjects)
                arOnlyObject.SetActive(true);

            yield return null;
            ActivateDatasets(true);
            
            yield return null;
            _arCamera.enabled = true;
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);
        }

        private IEnumerator GoToVrCoroutine(VideoClip clip)
        {
            // Exposure 0 keeps the skybox dark until ShowVideoCoroutine fades it in once the clip
            // is ready.
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
            ActivateDatasets(false);

            foreach (var arOnlyObject in _arOnlyObjects)
                arOnlyObject.SetActive(false);
            
            RenderSettings.skybox.SetFloat("_Exposure", 0f);
            yield return null;
            
            _arCamera.enabled = false;
            _vrCamera.gameObject.SetActive(true);
            foreach (var vrOnlyObject in _vrOnlyObjects)
                vrOnlyObject.SetActive(true);
            
            yield return null;
            
            // The clip is assigned and prepared only after the cardboard device has loaded. The
            // prepareCompleted handler then starts playback.
            StartCoroutine(EnableCardboardCoroutine(() =>
            {
                _player.clip = clip;
                _player.prepareCompleted += _player_prepareCompleted;
                _player.Prepare();
            }));
        }

        private IEnumerator ShowVideoCoroutine()
        {
            var elapsed = 0f;

            while (true)
            {
                yield return null;

                elapsed += Time.deltaTime;
                // With _showVideoTime 2, exposure is 0.5 after 1 s and stays clamped at 1 from 2 s
                // on.
                var exposure = Mathf.Clamp01(elapsed / _showVideoTime);

                RenderSettings.skybox.SetFloat("_Exposure", exposure);

                if (elapsed - _showVideoTime >= float.Epsilon)
                    yield break;
            }
        }

        private void _player_loopPointReached(VideoPlayer source)
        {
            // Unsubscribing here keeps handlers from piling up, since each VR visit adds one more
            // in _player_prepareCompleted.
            source.loopPointReached -= _player_loopPointReached;

            GoToAr();
        }

        private void _player_prepareCompleted(VideoPlayer source)
        {
            // Removed so that the Prepare of a later VR visit triggers exactly one handler. The
            // end-of-clip handler is hooked only once playback begins.
            source.prepareCompleted -= _player_prepareCompleted;

            source.Play();
            source.loopPointReached += _player_loopPointReached;
            StartCoroutine(ShowVideoCoroutine());
        }
    }
}

/*
 * Switches to landscape and spins a loading image half a turn per second. Meanwhile the next scene
 * in build order loads asynchronously, so frames and the spinner keep running during the load.
 */
using System.Collections;
using Albezo.Zenvirel.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Albezo.Zenvirel.LoadingScene.Graphics
{
    public class LoadingManager : MonoBehaviour
    {
        [SerializeField] private RawImage _rawImage;

        private void Start()
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            StartCoroutine(RotateImage());
            StartCoroutine(SceneUtilities.LoadNextSceneAsyncCoroutine());
        }

        private IEnumerator RotateImage()
        {
            while (true)
            {
                yield return null;
                _rawImage.rectTransform.Rotate(Vector3.forward, 180f * Time.deltaTime);
            }
        }
    }
}

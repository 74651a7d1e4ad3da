/*
 * Sets portrait orientation, then loads the next scene in build order once the extractor reports
 * done, and not before the loading delay has passed.
 */
using Albezo.Zenvirel.Utilities;
using UnityEngine;

namespace Albezo.Zenvirel.IntroScene
{
    public class IntroManager : MonoBehaviour
    {
        [SerializeField] private ObbExtractor _extractor;
        [SerializeField] private float _loadingDelay = 3.0f;

        private void Start()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            StartCoroutine(SceneUtilities.LoadNextSceneCoroutine(() => _extractor.AreExtracted, _loadingDelay));
        }
    }
}

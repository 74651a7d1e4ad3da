/*
 * Loads either the next scene in build order or one chosen by name, from inside a coroutine. An
 * optional delay comes first, and some overloads then wait for a condition. A delay of zero or
 * below is skipped. After the delay, WaitUntil polls the condition once per frame, so both the
 * delay and the condition must pass. Only LoadNextSceneAsyncCoroutine loads asynchronously; the
 * others call SceneManager.LoadScene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Albezo.Zenvirel.Utilities
{
    public static class SceneUtilities
    {
        public static IEnumerator LoadNextSceneCoroutine(Func<bool> until, float delaySeconds = 0f)
        {
            if (delaySeconds > float.Epsilon)
                yield return new WaitForSeconds(delaySeconds);

            yield return new WaitUntil(until);

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }

        public static IEnumerator LoadNextSceneCoroutine(float delaySeconds = 0f)
        {
            if (delaySeconds > float.Epsilon)
                yield return new WaitForSeconds(delaySeconds);

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }

        public static IEnumerator LoadNextSceneAsyncCoroutine(float delaySeconds = 0f)
        {
            if (delaySeconds > float.Epsilon)
                yield return new WaitForSeconds(delaySeconds);

            var operation = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
            // With activation allowed, the new scene replaces the current one as soon as it
            // finishes loading. The yield resumes after that.
            operation.allowSceneActivation = true;
            yield return operation;
        }

        public static IEnumerator LoadSceneCoroutine(string sceneName, Func<bool> until, float delaySeconds = 0f)
        {
            if (delaySeconds > float.Epsilon)
                yield return new WaitForSeconds(delaySeconds);

            yield return new WaitUntil(until);

            SceneManager.LoadScene(sceneName);
        }

        public static IEnumerator LoadSceneCoroutine(string sceneName, float delaySeconds = 0f)
        {
            if (delaySeconds > float.Epsilon)
                yield return new WaitForSeconds(delaySeconds);

            SceneManager.LoadScene(sceneName);
        }
    }
}

/*
 * Steps a portrait tutorial through its page images one at a time. Going past the last page, like
 * skipping, disables every interaction button and loads the next scene in build order.
 */
using Albezo.Zenvirel.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Albezo.Zenvirel.Instruction
{
    public class InstructionManager : MonoBehaviour
    {
        [SerializeField] private Button[] _interactionButtons;
        [SerializeField] private Image[] _pages;

        private int _activePageIndex;

        private void Start()
        {
            Screen.orientation = ScreenOrientation.Portrait;
            SetActivePage(0);
        }

        public void MoveToNextPage()
        {
            if (_activePageIndex + 1 < _pages.Length)
            {
                SetActivePage(_activePageIndex + 1);
                return;
            }

            MoveToNextScene();
        }

        public void MoveToNextScene()
        {
            // Turning the buttons off first stops further taps from starting a second scene load
            // while this one is pending.
            foreach (var interactionButton in _interactionButtons) interactionButton.interactable = false;

            StartCoroutine(SceneUtilities.LoadNextSceneCoroutine());
        }

        private void SetActivePage(int idx)
        {
            if (idx >= _pages.Length)
                return;

            // Exactly one image stays enabled: page 2 of 4 leaves pages 0, 1 and 3 hidden.
            for (var x = 0; x < _pages.Length; x++) _pages[x].enabled = idx == x;

            _activePageIndex = idx;
        }
    }
}

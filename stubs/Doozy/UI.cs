// Stand-in for the Doozy UI kit's popups, toggles and buttons (Doozy.Engine.UI): only the members
// the project's files call. A popup shows while its GameObject is active; Hide deactivates it.
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIPopup : MonoBehaviour
    {
        public void Hide()
        {
            Debug.Log("[popup] " + name + " hidden");
            gameObject.SetActive(false);
        }
    }

    public class UIToggle : MonoBehaviour
    {
        public bool IsOn { get; private set; }

        /// <summary>What the toggle runs when it is switched on and off (wired in the scene).</summary>
        public System.Action OnToggleOn, OnToggleOff;

        public void ToggleOn() { IsOn = true; OnToggleOn?.Invoke(); }
        public void ToggleOff() { IsOn = false; OnToggleOff?.Invoke(); }
    }

    public class UIButton : MonoBehaviour
    {
        /// <summary>Whether a tap reaches the button's onClick.</summary>
        public bool Interactable { get; private set; } = true;

        public RectTransform RectTransform => transform as RectTransform;

        public void EnableButton() => Interactable = true;
        public void DisableButton() => Interactable = false;
    }
}

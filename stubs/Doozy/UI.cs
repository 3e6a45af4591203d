// Stand-in for the Doozy UI kit's popups and toggles (Doozy.Engine.UI): only the members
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

        public void ToggleOn() => IsOn = true;
        public void ToggleOff() => IsOn = false;
    }
}

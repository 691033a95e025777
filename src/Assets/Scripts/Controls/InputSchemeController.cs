/*
 * Binds a UI toggle to the control scheme. At Start the toggle is set from ControlSchemeManager's
 * default-drag state, and each click then switches between the drag scheme and the side-button
 * scheme. With no toggle assigned, nothing is set and no listener is added.
 */
using Assets.Runtime.Data;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Controls
{
    public class InputSchemeController : Singleton<InputSchemeController>
    {
        public CommonToggle InputToggle;

        public void Start()
        {
            if (InputToggle == null) return;

            InputToggle.InitToggle(ControlSchemeManager.IsDefaultDrag());
            InputToggle.SetToggleState(ControlSchemeManager.IsDefaultDrag());

            InputToggle.onClick.AddListener(HandleInputChange);
        }

        private void HandleInputChange(bool drag_requested)
        {
            // On means drag, off means side buttons.
            var target_scheme = drag_requested
                ? ControlSchemeManager.DefaultDragKey
                : ControlSchemeManager.SideInputKey;

            ControlSchemeManager.SetScheme(target_scheme);
        }
    }
}

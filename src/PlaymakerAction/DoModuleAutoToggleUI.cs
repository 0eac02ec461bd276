/*
 * Binds UI toggles to two bool flags on a module's ModuleData. DoModuleAutoToggleUI covers autoOn
 * and DoModulePowerToggleUI covers turnedOn. On enter and every frame, the toggle is shown only
 * for a module that uses the setting, is not packed for storing and is owned by Me, and the toggle
 * is made to mirror the module's flag. The onValueChanged listener added on enter and removed on
 * exit copies user changes back into the module.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using UnityEngine.UI;
    using HutongGames.PlayMaker;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class DoModuleAutoToggleUI : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [ObjectType(typeof(UnityEngine.UI.Toggle))]
        public FsmObject onOffToggle;

        public override void OnEnter()
        {
            (onOffToggle.Value as UnityEngine.UI.Toggle).onValueChanged.AddListener(ToggleChanged);
            DoIt(false);
        }

        public override void OnUpdate()
        {
            DoIt(false);
        }

        public override void OnExit()
        {
            (onOffToggle.Value as UnityEngine.UI.Toggle).onValueChanged.RemoveListener(ToggleChanged);
        }

        /// <summary>
        /// Runs when the toggle's value changes, and switches DoIt into the UI-to-module direction.
        /// </summary>
        void ToggleChanged(bool newValue)
        {
            DoIt(true);
        }

        void DoIt(bool toggleChanged)
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // If the owner object, its ModuleData or the toggle is missing, nothing is shown,
            // hidden or synced.
            ModuleData md = (null == go ? null : go.GetComponent<ModuleData>());
            UnityEngine.UI.Toggle toggle = (onOffToggle.Value as UnityEngine.UI.Toggle);
            if (null == go || null == md || null == toggle)
            {
                return;
            }

            // All three conditions must hold, so enemy modules and modules packed for storing
            // never show the toggle.
            bool shouldShow = md.UsesAutoOn && !md.IsPackedForStoring && md.Ownership.GetOwner() == Ownership.Owner.Me;
            // SetActive is called only when visibility actually changes, not every frame.
            if (toggle.gameObject.activeSelf != shouldShow)
            {
                toggle.gameObject.SetActive(shouldShow);
            }
            // Assigning isOn from code raises onValueChanged. That runs ToggleChanged, which
            // writes the same value straight back into md.autoOn. The inequality check keeps this
            // from happening every frame.
            if (!toggleChanged)
            {
                if (toggle.isOn != md.autoOn)
                {
                    toggle.isOn = md.autoOn;
                }
            }
            else
            {
                // Here the change came from the user, so the module takes the toggle's value.
                md.autoOn = toggle.isOn;
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as DoModuleAutoToggleUI, but gated by UsesTurnedOn and synced with
    /// turnedOn.
    /// </summary>
    [ActionCategory("SOLRETOR")]
    [Tooltip("...")]
    public class DoModulePowerToggleUI : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(ModuleData))]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [ObjectType(typeof(UnityEngine.UI.Toggle))]
        public FsmObject powerOnOffToggle;

        public override void OnEnter()
        {
            (powerOnOffToggle.Value as UnityEngine.UI.Toggle).onValueChanged.AddListener(ToggleChanged);
            DoIt(false);
        }

        public override void OnUpdate()
        {
            DoIt(false);
        }

        public override void OnExit()
        {
            (powerOnOffToggle.Value as UnityEngine.UI.Toggle).onValueChanged.RemoveListener(ToggleChanged);
        }

        void ToggleChanged(bool newValue)
        {
            DoIt(true);
        }

        void DoIt(bool toggleChanged)
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            ModuleData md = (null == go ? null : go.GetComponent<ModuleData>());
            UnityEngine.UI.Toggle toggle = (powerOnOffToggle.Value as UnityEngine.UI.Toggle);
            if (null == go || null == md || null == toggle)
            {
                return;
            }

            // The toggle is shown only when the module uses power switching, is not packed for
            // storing and belongs to Me.
            bool shouldShow = md.UsesTurnedOn && !md.IsPackedForStoring && md.Ownership.GetOwner() == Ownership.Owner.Me;
            if (toggle.gameObject.activeSelf != shouldShow)
            {
                toggle.gameObject.SetActive(shouldShow);
            }
            if (!toggleChanged)
            {
                if (toggle.isOn != md.turnedOn)
                {
                    toggle.isOn = md.turnedOn;
                }
            }
            else
            {
                // A user change writes the toggle state into md.turnedOn.
                md.turnedOn = toggle.isOn;
            }
        }
    }
}

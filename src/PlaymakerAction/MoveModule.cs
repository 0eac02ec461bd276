/*
 * Places a module GameObject into a target module slot and decides what happens to any module
 * already in that slot. The slot is found by looking for a transform tagged "Module slot root"
 * from the target. An empty slot simply receives the module, while an occupied one is handled
 * according to where the incoming module comes from: a storage container, another slot, or
 * neither. Every placement goes through Move, which unassigns crew from the module's operator and
 * repair spots, reparents it with a reset local transform and unpacks it if it is packed.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("...")]
public class MoveModule : FsmStateAction
{
    [CheckForComponent(typeof(ModuleData))]
    public FsmOwnerDefault gameObject;
    public FsmGameObject targetSlot;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        DoIt();
        Finish();
    }

    //---------------------------------------------------------------------------

    void DoIt()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        GameObject targetSlotGO = targetSlot.Value;

        // A missing module or target makes the action a silent no-op; the action still finishes.
        if (go == null || targetSlotGO == null)
        {
            return;
        }

        ModuleData module = go.GetComponent<ModuleData>();
        if (module == null)
        {
            Debug.LogError("\"" + go + "\" should have ModuleData component on it. Can't move such a thing");
            return;
        }

        // A null result sends control to the fallback branch, which parents the module directly
        // under the target.
        Transform root = targetSlotGO.transform.FindUpwards<Transform>(t => t.tag == "Module slot root");
        if (root != null)
        {
            ModuleSlotRoot slotRoot = root.GetComponent<ModuleSlotRoot>();

            if (slotRoot.Module == null)
            {
                Move(module, slotRoot.Slot);
            }
            else
            {
                // Do nothing if moving the same module to the same slot
                if (slotRoot.Module == module)
                {
                    return;
                }

                // If we're moving module from storage push currently stored module into storage
                Transform sourceGo = go.transform.FindUpwards<Transform>(t => t.tag == "Module" && t.GetComponent<ModuleData>().type == ModuleData.Type.StorageContainer);
                if (sourceGo != null)
                {
                    StorageModule storage = sourceGo.GetComponent<StorageModule>();
                    Move(module, slotRoot.Slot);
                    storage.AddToStorage(slotRoot.Module.gameObject);
                }
                else
                {
                    // Do a simple slot swap if moving from slot to slot
                    Transform source = go.transform.FindUpwards<Transform>(t => t.tag == "Module slot root");
                    if (source != null)
                    {
                        ModuleSlotRoot sourceRoot = source.GetComponent<ModuleSlotRoot>();
                        // Both modules already sit in slots, so they trade places.
                        Swap(sourceRoot.Slot, slotRoot.Slot);
                    }
                    else
                    {
                        // Drop currently stored module on ground
                        ModuleData tmp = slotRoot.Module;
                        // The displaced module takes the incoming module's parent and position and
                        // has its crew unassigned before the incoming module fills the slot.
                        tmp.transform.SetParent(go.transform.parent);
                        tmp.transform.position = module.transform.position;
                        tmp.transform.localRotation = module.transform.rotation;
                        tmp.transform.localScale = Vector3.one;
                        foreach (var spot in tmp.operatorSpots)
                        {
                            spot.UnassignCrew();
                        }
                        foreach (var spot in tmp.repairSpots)
                        {
                            spot.UnassignCrew();
                        }

                        // Put new module into slot
                        Move(module, slotRoot.Slot);
                    }
                }
            }
        }
        else
        {
            // The target has no slot root, yet the module is still parented under it with a reset
            // local transform; no crew is unassigned and nothing is unpacked on this path.
            Debug.LogError("Module move target \"" + TransformUtil.GetPath(targetSlotGO.transform) + "\" isn't proper ModuleSlot. Moving \"" + go + "\" under it anyway, but it may cause problems later");
            go.transform.SetParent(targetSlotGO.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }
    }

    static void Move(ModuleData module, ModuleSlot slot)
    {
        if (module == null || slot == null)
        {
            return;
        }

        // Crew assignments on the module's spots are cleared before it is reparented.
        foreach (var spot in module.operatorSpots)
        {
            spot.UnassignCrew();
        }
        foreach (var spot in module.repairSpots)
        {
            spot.UnassignCrew();
        }

        module.transform.SetParent(slot.transform);
        module.transform.localPosition = Vector3.zero;
        module.transform.localRotation = Quaternion.identity;
        module.transform.localScale = Vector3.one;

        // A packed module is unpacked once it sits in the slot.
        if (module.IsPackedForStoring)
        {
            module.UnpackForStoring();
        }
    }

    static void Swap(ModuleSlot slot1, ModuleSlot slot2)
    {
        // Both occupants are read before either Move, so the second call moves the original
        // occupant of slot2; an empty slot yields null, which Move ignores.
        ModuleData module1 = slot1.ModuleSlotRoot.Module;
        ModuleData module2 = slot2.ModuleSlotRoot.Module;

        Move(module1, slot2);
        Move(module2, slot1);
    }
}
}

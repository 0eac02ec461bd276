/*
 * Shows a marker from one object toward another for as long as the FSM stays in this state. On
 * entering, it gets the goto-markers UI and registers a marker under id with the two transforms,
 * color, text and value mode. Each frame it asks the UI to refresh that marker, and on exit it
 * removes it. The id is the only link between those three calls.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{   
    [ActionCategory("SOLRETOR")]
    [Tooltip("Shows quest direction")]
    public class GotoMarker : FsmStateAction
    {
        public enum Value
        {
            None,
            Distance
        }

        [RequiredField]
        public FsmGameObject from;
        [RequiredField]
        public FsmGameObject to;
        public Color color;
        public string text;
        public Value value;
        public string id;

        SOLRETOR.UI.GotoMarkersUI ui;

        public override void Reset()
        {
            from = null;
            to = null;
            color = Color.white;
            id = "goto marker";
        }

        public override void OnEnter()
        {
            ui = CreateIfNeeded.Do(SOLRETOR.UI.UISkin.Instance.gotoMarkersUIPrefab);
            // Both from and to must hold objects at entry, because their transforms are read
            // directly.
            ui.Add(id,
                from.Value.transform,
                to.Value.transform,
                color, text, value
            );
        }

        public override void OnExit()
        {
            if (ui != null)
                ui.Remove(id);
        }

        public override void OnUpdate()
        {
            if (ui != null)
                ui.UpdatePositionAndValue(id);
        }
    }
}

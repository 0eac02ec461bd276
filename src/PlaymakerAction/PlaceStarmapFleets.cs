/*
 * Attaches the game objects in the fleets array to starmap POIs, one fleet per POI. It gathers the
 * POI-tagged objects and can drop those parented directly to the leftmost star. It then shuffles
 * the rest and removes POIs flagged "wont get fleet" or already holding a fleet child. Fleets are
 * then attached in array order to the remaining POIs. If POIs run out, the remaining fleets are
 * left where they are, an error is logged and tooManyFleetsEvent is sent after the action has
 * already finished.
 */
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
    [ActionCategory("SOLRETOR")]
    [Tooltip("Places fleets on starmap POIs. There can be only one fleet per POI")]
    public class PlaceStarmapFleets : FsmStateAction
    {
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray fleets;

        [Tooltip("Send when there are too many POIs and some fleets couldn't be placed")]
        public FsmEvent tooManyFleetsEvent;


        public FsmBool notOnLeftmostStarPOIs;

        public override void OnEnter()
        {
            Finish();
            Place();
        }

        void Place()
        {
            GameObject[] pois = GameObject.FindGameObjectsWithTag("POI");
            var placedFleets = Array.ConvertAll(fleets.Values, x => x as GameObject);
            var stars = GameObject.FindGameObjectsWithTag("Star");

            Transform leftmostStar = null;
            // The large start value lets the first star below it become the candidate. With no
            // stars, leftmostStar stays null and the leftmost filter is skipped.
            float xPos = 1000000;
            foreach (var star in stars)
            {
                if (star.transform.position.x < xPos)
                {
                    leftmostStar = star.transform;
                    xPos = star.transform.position.x;
                }
            }
            

            var listOfPois = new List<GameObject>(pois);
            

            if (leftmostStar != null && notOnLeftmostStarPOIs.Value)
            {
                // Only POIs whose direct parent is the leftmost star are removed.
                listOfPois.RemoveAll(poi =>
                {
                    return poi.transform.parent == leftmostStar;
                });
            }


            // The list is shuffled before the suitability filter, so the surviving POIs are in
            // random order.
            SolretorUtil.Shuffle(listOfPois);

            listOfPois.RemoveAll(poi => !CheckIfPoiIsSuitable(poi));



            // For example, 5 fleets and 3 suitable POIs place the first 3 fleets and send the
            // event.
            int max = Mathf.Min(placedFleets.Length, listOfPois.Count);
            for (int i = 0; i < max; i++)
            {
                Transform inst = placedFleets[i].transform;
                // Zeroing the local position and rotation puts the fleet exactly on the POI's
                // origin and orientation.
                inst.SetParent(listOfPois[i].transform);
                inst.localPosition = Vector3.zero;
                inst.localRotation = Quaternion.identity;
            }

            if (max < placedFleets.Length)
            {
                LogError("Not all fleets could be placed (" + placedFleets.Length + "), there were not enough POIs (" +
                         listOfPois.Count + ")");
                Fsm.Event(tooManyFleetsEvent);
            }
        }

        /// <summary>
        /// A POI is rejected when its FSM has the "wont get fleet" bool set to true, or when a
        /// direct child is tagged POI and has a Fleet component.
        /// </summary>
        private bool CheckIfPoiIsSuitable(GameObject poi)
        {
            if (poi != null)
            {
                var playmakerFsm = poi.GetComponent<PlayMakerFSM>();
                if (playmakerFsm != null)
                {
                    FsmBool fsmBoolVar = playmakerFsm.FsmVariables.FindFsmBool("wont get fleet");

                    if (fsmBoolVar != null && fsmBoolVar.Value)
                    {
                        return false;
                    }
                }

                foreach (Transform ch in poi.transform)
                {
                    if (ch.tag == "POI" && ch.GetComponent<Fleet>() != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}

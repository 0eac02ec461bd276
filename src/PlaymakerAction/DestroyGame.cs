/*
 * Tears down the running game in a fixed order. It clears the shared FSM mutex table, resets the
 * starmap time scale global and Unity's time scale to 1, and broadcasts "destroy game" to every
 * PlayMaker FSM. Finally it destroys every object carrying any tag in a fixed list. OnEnter runs
 * this once and finishes in the same frame.
 */
namespace SOLRETOR.PlaymakerAction
{
    using UnityEngine;
    using HutongGames.PlayMaker;
    using HutongGames.PlayMaker.Actions;
    using SOLRETOR.UI;
    using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

    [ActionCategory("SOLRETOR")]
    [Tooltip("Destroyes current game player is playing (TODO it's not complete right now)")]
    public class DestroyGame : FsmStateAction
    {
        /// <summary>
        /// Each entry is looked up with FindGameObjectsWithTag, which throws for a tag not defined
        /// in the project's tag settings. Any tag added here must exist there. Objects only reached
        /// as children of a listed object are destroyed along with their parent.
        /// </summary>
        string[] goTagsToDestroy = new string[]
        {
            "PlayerData",
            "Modifier field",
            "Internal view camera",
            "Fire",
            "Fighter",
            "IntViewShip",
            "Module",
            "Starmap view camera",
            "Background",
            "Title view camera",
            "Storage panel",
            "Missle",
            "Info",
            "Module slot",
            "POI",
            "Intview battle formation",
            "World rules",
            "IntViewCamera",
            "Enemy panel",
            "MasterGenerator",
            "GotoMarkers",
            "Menu panel",
            "Title fg",
            "Player touch",
            "Comchannel",
            "Main quest FSM",
            "Starmap FSM",
            "Goto markers",
            "Travel distance hover",
            "Shop panel",
            "Mothership crew default pos",
            "Shop foreground",
            "Quest panel",
            "Player panel",
            "Choice panel",
            "Loot panel",
            "Battle results panel",
            "Enemy fleet panel",
            "Upgrade panel",
            "Upgrade popup panel",
            "Mission summary panel",
            "Starmap log panel",
            "Player ship",
            "Player radar",
            "Title camera",
            "IntView FSM",
            "Star",
            "Star area",
            "Log lines",
            "Internal view bg",
            "Starmap icon",
            "Starmap bg",
            "Entry warpgate",
            "Exit warpgate",
            "Starmap objs",
            "UpgradeData",
            "ProfileData",
            "Sector stats",
            "Time panel",
            "Mothership dock",
            "Selection box",
            "Crew actions panel",
            "Module actions panel",
            "Crewmember",
            "Tooltip panel",
            "Door",
            "Mothership shield",
            "quest poi 1",
            "quest enemy 1",
            "EnemyShip",
            "quest poi 2",
            "quest poi 3",
            "Hover for UI panel",
            "Storage panel element",
            "Module slot root",
            "Loot panel element",
            "IntViewMothership",
            "PlayerDatas",
            "Barrel tip",
            "Sector view camera",
            "Sector map panel",
            "Canvas root 2",
            "Sector radar",
            "Starmap status panel",
            "Player stats panel",
            "Shop buy panel",
            "Store crew panel element",
            "Store module panel element",
            "Tutorial arrow",
            "Tutorial arrow tag",
            "Help panel",
            "SOS beacon",
            "Autosave panel",
            "Projectile",
            "Beam",
            "Cutscene",
            "Comchannel tip",
        };

        public override void OnEnter()
        {
            DoIt();
            Finish();
        }

        void DoIt()
        {
			// Every mutex held during the game is dropped before any FSM receives the teardown
			// event.
			FsmMutexes._mutexes.Clear();

            // The starmap time scale variable is reset together with Time.timeScale, so both read
            // 1 when the next game starts.
            FsmFloat timeState = FsmVariables.GlobalVariables.GetFsmFloat("g starmap time scale");
            timeState.Value = 1f;
            // reset time scale, which also releases pause
            Time.timeScale = 1f;

            // The broadcast is sent before any Destroy call, so every receiving FSM still exists
            // when it gets the event.
            PlayMakerFSM.BroadcastEvent("destroy game");

            foreach (string tag in goTagsToDestroy)
            {
                GameObject[] goToKill = GameObject.FindGameObjectsWithTag(tag);
                foreach (GameObject go in goToKill)
                {
                    // In play mode Destroy takes effect at the end of the frame, so objects found
                    // under later tags in this loop are still valid, even if a parent was already
                    // queued.
                    GameObject.Destroy(go);
                }
            }
        }
    }
}

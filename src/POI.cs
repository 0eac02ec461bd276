/*
 * A starmap object that saves and restores its own visual state, its PlayMaker FSM, its secondary
 * components and its children. Save and Load use the same keys under the same null checks on the
 * optional references, so the two must change together. Hovering and selecting play UI sounds, and
 * Start tints the orbit line from the global visual settings.
 */
using QuikGraph;
using SOLRETOR.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SOLRETOR
{
    public class POI : MonoBehaviourExtended, IPrimaryLoadSave, IHoverMessageHandlers, ISelectHandler
    {
        public GameObject starmapOrbitLine;
        public SpriteRenderer starmapIcon;
        public CircleCollider2D approachCircle;
        public SpriteRenderer visitedIcon;
        /// <summary>
        /// When this is cleared, Save writes nothing and returns false.
        /// </summary>
        [SerializeField] private bool isSaveable = true;
        
        public bool IsSaveable => isSaveable;

        private PlayMakerFSM Fsm
        {
            get
            {
                return this.GetCachedComponent<PlayMakerFSM>(true);
            }
        }

        void Start()
        {
            if (starmapOrbitLine != null)
            {
                // Without global visual settings or a DrawCircle, the orbit line keeps its own
                // colour.
                var gvs = GlobalVisualSettings.Instance;
                DrawCircle drawCircle = starmapOrbitLine.GetComponent<DrawCircle>();
                if (drawCircle != null && gvs != null)
                {
                    drawCircle.color = gvs.orbitLineColor;
                }
            }
        }

        public bool Save(string filePrefix)
        {
            if (!IsSaveable)
            {
                return false;
            }
            
            // Entries go to filePrefix plus ".txt". SavegameManager saves the secondary components
            // and children from the same prefix, and the children through this writer.
            using (var writer = ES2Writer.Create(filePrefix + ".txt"))
            {
                writer.Write(transform, "transform");

                if (starmapOrbitLine != null)
                {
                    writer.Write(starmapOrbitLine.activeSelf, "starmapOrbitLine.activeSelf");
                    var drawCircle = starmapOrbitLine.GetComponent<DrawCircle>();
                    if (drawCircle != null)
                    {
                        // The orbit line's transform and radius are written only when a DrawCircle
                        // exists, and Load reads them under the same condition.
                        writer.Write(drawCircle.transform, "starmapOrbitLine.transform");
                        writer.Write(drawCircle.radius, "starmapOrbitLine.radius");
                    }
                    else
                    {
                        Debug.LogError(name + " orbit line doesn't have DrawCircle, prefab error. Ignoring for now");
                    }
                }

                if (starmapIcon != null)
                {
                    // Sprites are stored by name, with an empty string when none is set, and Load
                    // resolves the name back through the IPrefabFinder.
                    writer.Write(starmapIcon.sprite != null ? starmapIcon.sprite.name : string.Empty, "starmapIcon.sprite.name");
                }

                if (approachCircle != null)
                {
                    writer.Write(approachCircle.radius, "approachCircle.radius");
                }

                if (visitedIcon != null)
                {
                    writer.Write(visitedIcon.gameObject.activeSelf, "visitedIcon.activeSelf");
                }

                SavegameManager.SaveFsm(writer, Fsm);
                SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
                SavegameManager.SaveChildren(filePrefix, gameObject, writer);

                writer.Save();
            }

            return true;
        }

        public void Load(string filePrefix, IPrefabFinder pf)
        {
            using (var reader = ES2Reader.Create(filePrefix + ".txt"))
            {
                // Each read here mirrors a write in Save under the same null check and key.
                reader.ReadComponent("transform", gameObject);

                if (starmapOrbitLine != null)
                {
                    starmapOrbitLine.SetActive(reader.Read<bool>("starmapOrbitLine.activeSelf"));
                    var drawCircle = starmapOrbitLine.GetComponent<DrawCircle>();
                    if (drawCircle != null)
                    {
                        reader.ReadComponent("starmapOrbitLine.transform", drawCircle.gameObject);
                        drawCircle.radius = reader.Read<float>("starmapOrbitLine.radius");
                    }
                }

                if (starmapIcon != null)
                {
                    starmapIcon.sprite = pf.FindSpriteByName(reader.Read<string>("starmapIcon.sprite.name"));
                }

                if (approachCircle != null)
                {
                    approachCircle.radius = reader.Read<float>("approachCircle.radius");
                }

                if (visitedIcon != null)
                {
                    visitedIcon.gameObject.SetActive(reader.Read<bool>("visitedIcon.activeSelf"));
                }

                if (Fsm != null)
                {
                    // LoadFsm returns linker parameters, which RunNextFrame hands to Link one
                    // frame later instead of at once. Link then passes them to
                    // SavegameManager.LinkFsm.
                    var linkerParams = SavegameManager.LoadFsm(reader, Fsm, pf);
                    SolretorUtil.RunNextFrame<GoLinkerParams>(this, Link, linkerParams);
                }

                SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
                SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);
            }
        }

        public void Link(GoLinkerParams p)
        {
            SavegameManager.LinkFsm(p, Fsm);
        }

        public void OnHoverEnter()
        {
            // Hover and select each play a sound only when a UIAudioPlayer instance exists, and
            // leaving hover does nothing.
            var uiap = UIAudioPlayer.Instance;
            if (uiap != null)
            {
                uiap.PlayOneShot(uiap.defaultPoiHover);
            }
        }

        public void OnHoverExit()
        {
        }

        public void OnSelect(BaseEventData eventData)
        {
            var uiap = UIAudioPlayer.Instance;
            if (uiap != null)
            {
                uiap.PlayOneShot(uiap.defaultPoiSelect);
            }
        }
    }
}

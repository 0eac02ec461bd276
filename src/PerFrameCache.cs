/*
 * Keeps per-frame lists of scene objects found by tag, so repeated lookups within one frame share
 * a single tag search. Each public Find method first calls its Cache…IfNeeded helper, which
 * rebuilds its list only when its stored frame number differs from Time.frameCount, then scans or
 * filters that list. Most lists hold components taken from tagged objects. The POI and star lists
 * hold the GameObjects themselves. The UI camera and starmap ship are single cached references.
 * All state is static, so every caller in a frame sees the same cached contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLRETOR
{
    public static class PerFrameCache
    {
        /// <summary>
        /// Filled from objects tagged "MainCamera" and scanned in list order by FindSceneCamera, so
        /// the first qualifying camera wins.
        /// </summary>
        private static List<Camera> cachedSceneCameras = new List<Camera>();
        /// <summary>
        /// Each last…CacheFrame field holds the Time.frameCount of its list's last rebuild;
        /// comparing it with the current frame is what limits tag searches to one per frame per
        /// list.
        /// </summary>
        private static int lastStarmapShipCacheFrame;
        /// <summary>
        /// Not cleared on refresh; see FindStarmapShip for when it keeps an older value.
        /// </summary>
        private static StarmapShip starmapShip;
        private static int lastUICameraCacheFrame;
        private static Camera cachedUICamera;
        private static List<ModuleData> cachedModules = new List<ModuleData>();
        private static List<Door> cachedDoors = new List<Door>();
        private static int lastCamerasCacheFrame;
        private static int lastModulesCacheFrame;
        private static int lastDoorsCacheFrame;
        private static int lastModuleSlotCacheFrame;
        private static int lastShipsCacheFrame;
        private static int lastCrewCacheFrame;
        private static int lastPlayerDataCacheFrame;
        private static int lastPOIsCacheFrame;
        private static int lastStarsCacheFrame;
        private static int lastFiresCacheFrame;
        private static int lastProjectilesCacheFrame;
        private static int lastBeamsCacheFrame;
        private static List<ModuleSlot> cachedModuleSlots = new List<ModuleSlot>();
        private static List<Ship> cachedShips = new List<Ship>();
        private static List<Crewmember> cachedCrewmembers = new List<Crewmember>();
        private static List<PlayerData> cachedPlayerDatas = new List<PlayerData>();
        private static List<GameObject> cachedPOIs = new List<GameObject>();
        private static List<GameObject> cachedStars = new List<GameObject>();
        private static List<Fire> cachedFires = new List<Fire>();
        private static List<Projectile> cachedProjectiles = new List<Projectile>();
        private static List<Beam> cachedBeams = new List<Beam>();

        /// <summary>
        /// Returns the shared cache list itself, not a copy, so its contents change when a later
        /// frame rebuilds it.
        /// </summary>
        public static List<Camera> FindSceneCameras()
        {
            CacheCamerasIfNeeded();
            return cachedSceneCameras;
        }

        /// <summary>
        /// Each enum case selects a camera by its own tag or its parent's tag; None skips the cache
        /// entirely and returns null.
        /// </summary>
        public static Camera FindSceneCamera(SceneCamera camera)
        {
            if (camera == SceneCamera.None)
                return null;

            CacheCamerasIfNeeded();

            foreach (var cam in cachedSceneCameras)
            {
                // Cameras without a parent are skipped for every case, including Any and
                // AnyMainCamera, which never look at the parent.
                if (cam != null && cam.transform.parent != null)
                {
                    var parent = cam.transform.parent;

                    switch (camera)
                    {
                        case SceneCamera.Any:
                            return cam;
                        case SceneCamera.AnyMainCamera:
                            if (cam.tag == "MainCamera")
                                return cam;
                            break;
                        case SceneCamera.Sector:
                            if (parent.tag == "Sector view camera")
                                return cam;
                            break;
                        case SceneCamera.Starmap:
                            if (parent.tag == "Starmap view camera")
                                return cam;
                            break;
                        case SceneCamera.Intview:
                            if (parent.tag == "Internal view camera")
                                return cam;
                            break;
                    }
                }
            }

            return null;
        }

        public static Camera FindUICamera()
        {
            CacheUICameraIfNeeded();
            return cachedUICamera;
        }

        /// <summary>
        /// Returns the first non-null entry in tag-search order whose owner matches, or the first
        /// non-null entry when owner is Any. Entries can be null because the cache stores
        /// GetComponent results as found.
        /// </summary>
        public static PlayerData FindPlayerData(Ownership.Owner owner)
        {
            CachePlayerDatasIfNeeded();

            foreach (var pd in cachedPlayerDatas)
            {
                if (pd != null && (owner == Ownership.Owner.Any || pd.Ownership.GetOwner() == owner))
                    return pd;
            }

            return null;
        }

        /// <summary>
        /// Like FindSceneCameras, hands back the shared list, so callers read the current frame's
        /// contents.
        /// </summary>
        public static IList<GameObject> FindPOIs()
        {
            CachePOIsIfNeeded();
            return cachedPOIs;
        }

        public static IList<GameObject> FindStars()
        {
            CacheStarsIfNeeded();
            return cachedStars;
        }

        public static IList<Fire> FindFires()
        {
            CacheFiresIfNeeded();
            return cachedFires;
        }

        /// <summary>
        /// FindAll builds a new list on each call, so the caller can keep or change the result
        /// without touching the cache.
        /// </summary>
        public static IList<Crewmember> FindCrewmembers(System.Predicate<Crewmember> match)
        {
            CacheCrewIfNeeded();

            return cachedCrewmembers.FindAll(match);
        }

        /// <summary>
        /// Only the player's own ship is tracked; any other owner gets null without a tag search.
        /// </summary>
        public static StarmapShip FindStarmapShip(Ownership.Owner owner)
        {
            if (owner != Ownership.Owner.Me)
                return null;

            // Otherwise billions of script actions in Starmap scene take taxing amounts of time and drop performance.
            if (lastStarmapShipCacheFrame != Time.frameCount)
            {
                var playerShipGO = GameObject.FindGameObjectWithTag("Player ship");

                // When no object has the tag, the field is left as it was, so the ship found in an
                // earlier frame (or null) is returned.
                if (playerShipGO != null)
                    starmapShip = playerShipGO.GetComponent<StarmapShip>();

                lastStarmapShipCacheFrame = Time.frameCount;
            }

            return starmapShip;
        }

        /// <summary>
        /// Same matching rule as FindPlayerData: the first non-null ship in tag-search order whose
        /// owner matches, with Any taking the first non-null one.
        /// </summary>
        public static Ship FindShip(Ownership.Owner owner)
        {
            CacheShipsIfNeeded();

            foreach (var ship in cachedShips)
            {
                if (ship != null && (owner == Ownership.Owner.Any || ship.Ownership.GetOwner() == owner))
                    return ship;
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh list for each call, holding every non-null cached ship that passes the
        /// same owner test as FindShip.
        /// </summary>
        public static IList<Ship> FindShips(Ownership.Owner owner)
        {
            CacheShipsIfNeeded();
            var ships = new List<Ship>();

            foreach (var ship in cachedShips)
            {
                if (ship != null && (owner == Ownership.Owner.Any || ship.Ownership.GetOwner() == owner))
                    ships.Add(ship);
            }

            return ships;
        }

        public static List<ModuleData> FindModules(System.Predicate<ModuleData> match)
        {
            CacheModulesIfNeeded();

            return cachedModules.FindAll(match);
        }

        /// <summary>
        /// List.Find returns the first match in tag-search order, or null when nothing matches.
        /// </summary>
        public static ModuleData FindModule(System.Predicate<ModuleData> match)
        {
            CacheModulesIfNeeded();

            return cachedModules.Find(match);
        }

        public static List<Door> FindDoors(System.Predicate<Door> match)
        {
            CacheDoorsIfNeeded();

            return cachedDoors.FindAll(match);
        }

        public static Door FindDoor(System.Predicate<Door> match)
        {
            CacheDoorsIfNeeded();

            return cachedDoors.Find(match);
        }

        public static List<ModuleSlot> FindModuleSlots(System.Predicate<ModuleSlot> match)
        {
            CacheModuleSlotsIfNeeded();

            return cachedModuleSlots.FindAll(match);
        }

        public static ModuleSlot FindModuleSlot(System.Predicate<ModuleSlot> match)
        {
            CacheModuleSlotsIfNeeded();

            return cachedModuleSlots.Find(match);
        }

        public static List<Projectile> FindProjectiles(System.Predicate<Projectile> match)
        {
            CacheProjectilesIfNeeded();

            return cachedProjectiles.FindAll(match);
        }

        public static List<Beam> FindBeams(System.Predicate<Beam> match)
        {
            CacheBeamsIfNeeded();

            return cachedBeams.FindAll(match);
        }


        #region Caching methods
        /// <summary>
        /// Caches all cameras in the scene (if not done so previously this frame.
        /// Cases why this helps:
        /// 1. Enable intview camera in Sector Update. This eliminates six calls to all 5 cameras from all enemies and players.
        /// 2. Make Shoot action update showNumbers property on every View Element that is re-parented. This
        /// eliminates calls for all 5 cameras from every newly instantiated projectile.
        /// </summary>
        private static void CacheCamerasIfNeeded()
        {
            CacheIfNeeded<Camera>(cachedSceneCameras, "MainCamera", ref lastCamerasCacheFrame);
        }

        private static void CachePlayerDatasIfNeeded()
        {
            CacheIfNeeded<PlayerData>(cachedPlayerDatas, "PlayerData", ref lastPlayerDataCacheFrame);
        }

        private static void CacheCrewIfNeeded()
        {
            CacheIfNeeded<Crewmember>(cachedCrewmembers, "Crewmember", ref lastCrewCacheFrame);
        }

        private static void CacheShipsIfNeeded()
        {
            // Ships come from objects tagged "IntViewShip"; CacheFiresIfNeeded searches the same
            // tag for Fire components.
            CacheIfNeeded<Ship>(cachedShips, "IntViewShip", ref lastShipsCacheFrame);
        }

        private static void CacheModulesIfNeeded()
        {
            CacheIfNeeded<ModuleData>(cachedModules, "Module", ref lastModulesCacheFrame);
        }

        private static void CacheDoorsIfNeeded()
        {
            CacheIfNeeded<Door>(cachedDoors, "Door", ref lastDoorsCacheFrame);
        }

        private static void CacheModuleSlotsIfNeeded()
        {
            CacheIfNeeded<ModuleSlot>(cachedModuleSlots, "Module slot", ref lastModuleSlotCacheFrame);
        }

        private static void CachePOIsIfNeeded()
        {
            CacheIfNeeded(cachedPOIs, "POI", ref lastPOIsCacheFrame);
        }

        private static void CacheStarsIfNeeded()
        {
            CacheIfNeeded(cachedStars, "Star", ref lastStarsCacheFrame);
        }

        private static void CacheProjectilesIfNeeded()
        {
            CacheIfNeeded<Projectile>(cachedProjectiles, "Projectile", ref lastProjectilesCacheFrame);
        }

        private static void CacheBeamsIfNeeded()
        {
            CacheIfNeeded<Beam>(cachedBeams, "Beam", ref lastBeamsCacheFrame);
        }

        private static void CacheUICameraIfNeeded()
        {
            // Single-reference variant of the per-frame check; a missing tagged object stores
            // null, so a camera from a previous frame is not kept.
            if (lastUICameraCacheFrame != Time.frameCount)
            {
                var UIcamGO = GameObject.FindGameObjectWithTag("UI Camera");
                cachedUICamera = UIcamGO != null ? UIcamGO.GetComponent<Camera>() : null;
                lastUICameraCacheFrame = Time.frameCount;
            }
        }

        /// <summary>
        /// Unlike the generic helper, it adds only non-null Fire components, so the list never
        /// holds null entries.
        /// </summary>
        private static void CacheFiresIfNeeded()
        {
            if (lastFiresCacheFrame != Time.frameCount)
            {
                cachedFires.Clear();

                var intViewShips = GameObject.FindGameObjectsWithTag("IntViewShip");

                foreach (var go in intViewShips)
                {
                    var fire = go.GetComponent<Fire>();
                    if (fire != null)
                        cachedFires.Add(fire);
                }

                lastFiresCacheFrame = Time.frameCount;
            }
        }

        /// <summary>
        /// Clears and refills the caller's list in place, keeping the same list instance that
        /// earlier Find calls returned. One entry is added per tagged object even when it lacks a
        /// T, so callers must expect nulls.
        /// </summary>
        private static void CacheIfNeeded<T>(List<T> cache, string tag, ref int lastCacheFrame) where T : Component
        {
            if (lastCacheFrame != Time.frameCount)
            {
                cache.Clear();

                var gos = GameObject.FindGameObjectsWithTag(tag);

                foreach (var go in gos)
                    cache.Add(go.GetComponent<T>());

                // Stamped after filling, so any other call in this frame reuses the list without
                // searching again.
                lastCacheFrame = Time.frameCount;
            }
        }

        /// <summary>
        /// GameObject overload for tags whose objects are used directly, such as POIs and stars;
        /// entries come straight from the tag search and are never null.
        /// </summary>
        private static void CacheIfNeeded(List<GameObject> cache, string tag, ref int lastCacheFrame)
        {
            if (lastCacheFrame != Time.frameCount)
            {
                cache.Clear();

                var gos = GameObject.FindGameObjectsWithTag(tag);

                foreach (var go in gos)
                    cache.Add(go);

                lastCacheFrame = Time.frameCount;
            }
        }
        #endregion
    }
}

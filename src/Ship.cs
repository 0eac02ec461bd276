/*
 * Ship stats come from summing fields over the modules found through PerFrameCache that sit under
 * this ship's transform and are not packed for storing, and resources go through ContainerModule
 * totals and one-unit give/take callbacks. Each frame Update zeroes the shield when no healthy,
 * powered shield generator remains. When Health reaches zero, Update runs the destruction steps
 * once, guarded by the exploding flag. Save writes a fixed set of keyed fields, then the FSM,
 * secondary components and children, and Load reads the same keys back. Load links FSM references
 * a frame later through Link.
 */
using UnityEngine;
using System;
using System.Linq;

namespace SOLRETOR
{
  [RequireComponent(typeof(Ownership))]
  [RequireComponent(typeof(PlayMakerFSM))]
  public class Ship : MonoBehaviourExtended, IPrimaryLoadSave, IHoverMessageHandlers, UnityEngine.EventSystems.ISelectHandler
  {
    public TempMenuData temporaryMenuData;

    /// <summary>
    /// The fields from here to lootExplosives are plain inspector values; only those written in
    /// Save survive a save and load.
    /// </summary>
    public string displayName;
    [TextArea]
    public string description;
    public bool isUnlockedByDefault;
    public string unlockText;

    public Ship prefab;

    public Shield shield;

    public GameObject explosionPrefab;
    public float destroyDelay;

    [Serializable]
    public class TempMenuData
    {
      public Sprite sprite;
      public string difficulty;
      public string health;
      public string shield;
      public string asteroidDeflection;
      public string accuracy;
      public string dodge;
      public string movementFuel;
      public string starsysSpeed;
      public string starsysRadar;
      public string stealth;
      public string sectorRadar;
      public string reactor;
      public string moduleSlots;
      public string fuel;
      public string organics;
      public string explosives;
    }

    /// <summary>
    /// Update treats any value at or below zero as destroyed.
    /// </summary>
    public int Health = 10;   
    public int MaxHealthAdd = 10;
    /// <summary>
    /// Example: Health 15 with MaxHealth 20 gives 0.75.
    /// </summary>
    public float NormalizedHealth { get { return (float)Health / (float)MaxHealth; } }
    /// <summary>
    /// Counts every unpacked module under this ship, whether or not it is working, e.g. base 10
    /// plus two modules of 5 each gives 20.
    /// </summary>
    public int MaxHealth { get { return MaxHealthAdd + Sum(m => m != null && !m.IsPackedForStoring && m.transform.IsChildOf(transform), m => m.maxHealthAdd); } }

    public int lootCredits = 10;
    public int asteroidDeflectionPercentAdd;
    public int dodgePercentAdd;
    public int toHitPercentAdd;
    public int sectorRadarRangeAdd;
    public int starmapRadarRangeAdd;
    public int starmapStealthDetectionLevelMax;

    public int lootFuel;
    public int lootOrganics;
    public int lootExplosives;
    public int lootExotics;
    public int lootSynthetics;
    public int lootMetals;

    [NonSerialized] public int reactorResetFrameNumber;

    /// <summary>
    /// When false, Save writes nothing and returns false.
    /// </summary>
    [SerializeField] private bool isSaveable = true;
    public enum TaskArea
    {
      None,
      DefaultCrewSpawn,
      DefaultInitialMoveTo,
      ShopDock,
      DefaultIntruderSpawn
    }

    /// <summary>
    /// Maps each area to a scene tag string; None and any unlisted value return null, so callers
    /// must check the result.
    /// </summary>
    public static string TaskAreaToTag(TaskArea taskArea)
    {
      switch (taskArea)
      {
        case TaskArea.DefaultCrewSpawn: return "Mothership crew default pos";
        case TaskArea.DefaultInitialMoveTo: return "Mothership crew default move to";
        case TaskArea.ShopDock: return "Mothership dock";
        case TaskArea.DefaultIntruderSpawn: return "Mothership intruder default pos";
        default: return null;
      }
    }

    /// <summary>
    /// Keeps the destruction branch in Update from running more than once; Awake clears it for each
    /// new instance.
    /// </summary>
    private bool exploding;
    private void Awake()
    {
      exploding = false;
    }

#region Forwarding Components

    /// <summary>
    /// Each property fetches its component through the base class cache, so repeated reads in
    /// Update avoid fresh lookups.
    /// </summary>
    public PlayMakerFSM Fsm { get { return GetCachedComponent<PlayMakerFSM>(true); } }

    public Ownership Ownership { get { return GetCachedComponent<Ownership>(true); } }

    public Fire Fire { get { return GetCachedComponent<Fire>(true); } }
    
    public HoverableShip Hoverable { get { return GetCachedComponent<HoverableShip>(true); } }
    
    public Selectable Selectable { get { return GetCachedComponent<Selectable>(true); } }

    public PowerDistributor PowerDistributor { get { return GetCachedComponent<PowerDistributor>(true); } }

#endregion

    private void Update()
    {
      if (HasShield)
      {
        // Only a shield generator that is unpacked, healthy, powered and under this ship keeps the
        // shield up; with none, the points drop to zero. Nothing here restores points when a
        // generator comes back.
        var mod = PerFrameCache.FindModule(m => m != null && m.type == ModuleData.Type.ShieldGen && !m.IsPackedForStoring && m.Healthy && m.IsPowered && m.transform.IsChildOf(transform));
        if (mod == null)
        {
          shield.ShieldPoints = 0;
        }

        // Hides the shield object whenever it has no points, whether they were drained or zeroed
        // above.
        shield.gameObject.SetActive(shield.ShieldPoints > 0);
      }

      if (Health <= 0 && !exploding)
      {
        // The count goes to the player data found for Owner.Me, whoever owns this ship.
        var playerData = PerFrameCache.FindPlayerData(Ownership.Owner.Me);
        if (playerData != null)
        {
          playerData.shipsDestroyed += 1;
        }
        
        // With an FSM, the "start exploding" event drives the sequence and the object is destroyed
        // 20 seconds later. Without one, it is hidden at once and destroyed at the end of the
        // frame.
        if (Fsm != null)
        {
          Fsm.SendEvent("start exploding");
          Destroy(gameObject, 20f);
        }
        else
        {
          gameObject.SetActive(false);
          Destroy(gameObject);
        }

        // A selected ship that dies sends "cancel" to the FSM on the object tagged "Selection
        // manager", which drops the selection.
        var selectable = Selectable;
        if (selectable != null && selectable.selected)
        {
          var selectionManager = GameObject.FindGameObjectWithTag("Selection manager");
          if (selectionManager != null)
          {
            selectionManager.GetComponent<PlayMakerFSM>().SendEvent("cancel");
          }
        }

        exploding = true;
      }
    }

    /// <summary>
    /// Needs both a shield reference and at least one generator known to that shield.
    /// </summary>
    public bool HasShield { get { return shield != null && shield.HasGenerators; } }
    public int MaxShieldPoints { get { return Sum(m => m != null && !m.IsPackedForStoring && m.transform.IsChildOf(transform), m => m.maxShieldAdd); } }

    public int SumResource(Func<ContainerModule, int> get)
    {
      // Only unpacked modules under this ship that actually have a Container take part; get picks
      // which amount is added.
      return ContainerModule.Sum(m => m != null && !m.IsPackedForStoring && m.Container != null && m.transform.IsChildOf(transform), get);
    }
    public int GiveOrTakeResource(int delta, Func<ContainerModule, bool> addOne, Func<ContainerModule, bool> takeOne)
    {
      // Uses the same filter as SumResource; delta is the signed number of units to add (positive)
      // or remove (negative), one unit per callback.
      return ContainerModule.GiveOrTake(m => m != null && !m.IsPackedForStoring && m.Container != null && m.transform.IsChildOf(transform), delta, addOne, takeOne);
    }

    /// <summary>
    /// Each setter turns the target into a difference from the current total. Example: Fuel is 30
    /// and is set to 25, so delta is -5 and TakeOneFuel is used; the setter drops the return value.
    /// </summary>
    public int Fuel { get { return SumResource(c => c.Fuel); } set { GiveOrTakeResource(value - Fuel, c => c.AddOneFuel(), c => c.TakeOneFuel()); } }
    public int MaxFuel { get { return SumResource(c => c.MaxFuel); } }
    public int Organics { get { return SumResource(c => c.Organics); } set { GiveOrTakeResource(value - Organics, c => c.AddOneOrganics(), c => c.TakeOneOrganics()); } }
    public int MaxOrganics { get { return SumResource(c => c.MaxOrganics); } }
    public int Explosives { get { return SumResource(c => c.Explosives); } set { GiveOrTakeResource(value - Explosives, c => c.AddOneExplosives(), c => c.TakeOneExplosives()); } }
    public int MaxExplosives { get { return SumResource(c => c.MaxExplosives); } }

    /// <summary>
    /// Unlike MaxHealth, these count only working modules, e.g. base 5 plus one working module of
    /// 10 gives 15, while a broken module adds nothing.
    /// </summary>
    public int ToHitPercent { get { return toHitPercentAdd + Sum(m => m != null && !m.IsPackedForStoring && m.transform.IsChildOf(transform) && m.IsWorking, m => m.toHitPercentAdd); } }
    public int DodgePercent { get { return dodgePercentAdd + Sum(m => m != null && !m.IsPackedForStoring && m.transform.IsChildOf(transform) && m.IsWorking, m => m.dodgePercentAdd); } }

    /// <summary>
    /// Capacity counts only working Reactor modules, while PowerConsumed counts every unpacked
    /// module, so a broken reactor lowers supply but not demand.
    /// </summary>
    public int PowerCapacity { get { return Sum(m => m != null && m.type == ModuleData.Type.Reactor && !m.IsPackedForStoring && m.transform.IsChildOf(transform) && m.IsWorking, m => m.Reactor.powerCapacity); } }
    public int PowerConsumed { get { return Sum(m => m != null && !m.IsPackedForStoring && m.transform.IsChildOf(transform), m => m.powerConsumed); } }
    /// <summary>
    /// Reads the distributor's last computed figure, and gives 0 when the ship has none.
    /// </summary>
    public int PowerUsefullyConsumedNow { get { var pd = PowerDistributor; return pd == null ? 0 : pd.LastPowerUsefullyConsumed; } }

    /// <summary>
    /// Skips null entries and gives 0 when nothing matches the predicate.
    /// </summary>
    public static int Sum(System.Predicate<ModuleData> predicate, Func<ModuleData, int> getFunc)
    {
      var arr = PerFrameCache.FindModules(predicate);
      var sum = 0;
      foreach (var item in arr)
      {
        if (item != null)
        {
          sum += getFunc(item);
        }
      }
      return sum;
    }

    /// <summary>
    /// With no matches, or only negative values, the result is 0 because max
    /// starts there.
    /// </summary>
    public static int Max(System.Predicate<ModuleData> predicate, Func<ModuleData, int> getFunc)
    {
      var arr = PerFrameCache.FindModules(predicate);
      var max = 0;
      foreach (ModuleData item in arr)
      {
        if (item != null)
        {
          int val = getFunc(item);
          if (val > max) max = val;
        }
      }
      return max;
    }

    /// <summary>
    /// Float overload; the compiler picks it when getFunc returns float.
    /// </summary>
    public static float Sum(Predicate<ModuleData> predicate, Func<ModuleData, float> getFunc)
    {
      var arr = PerFrameCache.FindModules(predicate);
      var sum = 0f;
      foreach (ModuleData item in arr)
      {
        if (item != null)
        {
          sum += getFunc(item);
        }
      }
      return sum;
    }

    #region Instantiate and Destroy modules

    /// <summary>
    /// Runs from the component's context menu in the inspector; each Instantiate component found in
    /// active children is told to create its module.
    /// </summary>
    [ContextMenu("Instantiate modules now")]
    public void InstantiateModulesNow()
    {
      var arr = GetComponentsInChildren<Instantiate>();
      foreach (var item in arr)
      {
        item.DoInstantiate();
      }
    }

    /// <summary>
    /// Mirror of InstantiateModulesNow, calling DoDestroy on the same set of components.
    /// </summary>
    [ContextMenu("Destroy modules now")]
    public void DestroyModulesNow()
    {
      var arr = GetComponentsInChildren<Instantiate>();
      foreach (var item in arr)
      {
        item.DoDestroy();
      }
    }

    #endregion

    public bool IsSaveable { get { return isSaveable; } }

    /// <summary>
    /// The keys written here must match the ones Load reads, in name and type. The file is
    /// filePrefix plus ".txt".
    /// </summary>
    public bool Save(string filePrefix)
    {
      if (!IsSaveable)
      {
        return false;
      }

      using (var writer = ES2Writer.Create(filePrefix + ".txt"))
      {
        writer.Write(transform, "transform");
        writer.Write(displayName, "displayName");
        writer.Write(Health, "health");
        writer.Write(MaxHealthAdd, "maxHealthAdd");
        writer.Write(asteroidDeflectionPercentAdd, "asteroidDeflectionPercentAdd");
        writer.Write(dodgePercentAdd, "dodgePercentAdd");
        writer.Write(toHitPercentAdd, "toHitPercentAdd");
        writer.Write(sectorRadarRangeAdd, "sectorRadarRangeAdd");
        writer.Write(starmapRadarRangeAdd, "starmapRadarRangeAdd");
        writer.Write(starmapStealthDetectionLevelMax, "starmapStealthDetectionLevelMax");
        writer.Write(lootCredits, "lootCredits");
        writer.Write(lootFuel, "lootFuel");
        writer.Write(lootOrganics, "lootOrganics");
        writer.Write(lootExplosives, "lootExplosives");

        // The FSM, secondary components and children are stored after the plain fields, and Load
        // reads them in the same order.
        SavegameManager.SaveFsm(writer, Fsm);
        SavegameManager.SaveSecondaryComponents(filePrefix, gameObject);
        SavegameManager.SaveChildren(filePrefix, gameObject, writer);

        // Commits everything written so far, including the children, before the writer is
        // disposed.
        writer.Save();
      }

      return true;
    }

    /// <summary>
    /// Reads the file written by Save with the same keys, so both methods must change together.
    /// </summary>
    public void Load(string filePrefix, IPrefabFinder pf)
    {
      using (var reader = ES2Reader.Create(filePrefix + ".txt"))
      {
        // Both helper components are disabled before any data is read, so their Start and Update
        // do not run on the loaded ship.
        var myGenStats = GetCachedComponent<GenShipStats>(true);
        if (myGenStats != null) myGenStats.enabled = false;

        var myModulesAdder = GetCachedComponent<AddModulesToShip>(true);
        if (myModulesAdder != null) myModulesAdder.enabled = false;
        
        reader.ReadComponent("transform", gameObject);
        displayName = reader.Read<string>("displayName");
        Health = reader.Read<int>("health");
        MaxHealthAdd = reader.Read<int>("maxHealthAdd");
        asteroidDeflectionPercentAdd = reader.Read<int>("asteroidDeflectionPercentAdd");
        dodgePercentAdd = reader.Read<int>("dodgePercentAdd");
        toHitPercentAdd = reader.Read<int>("toHitPercentAdd");
        sectorRadarRangeAdd = reader.Read<int>("sectorRadarRangeAdd");
        starmapRadarRangeAdd = reader.Read<int>("starmapRadarRangeAdd");
        starmapStealthDetectionLevelMax = reader.Read<int>("starmapStealthDetectionLevelMax");
        lootCredits = reader.Read<int>("lootCredits");
        lootFuel = reader.Read<int>("lootFuel");
        lootOrganics = reader.Read<int>("lootOrganics");
        lootExplosives = reader.Read<int>("lootExplosives");

        // LoadFsm returns what is needed to resolve references, and Link runs on the next frame,
        // after the secondary components and children below are loaded.
        var linkParams = SavegameManager.LoadFsm(reader, Fsm, pf);
        SolretorUtil.RunNextFrame(this, Link, linkParams);

        SavegameManager.LoadSecondaryComponents(filePrefix, gameObject, pf);
        SavegameManager.LoadChildren(filePrefix, gameObject, reader, pf);
      }
    }

    public void Link(GoLinkerParams p)
    {
      SavegameManager.LinkFsm(p, Fsm);
    }


    /// <summary>
    /// Plays the hover sound only when a UI audio player exists; OnHoverExit does nothing.
    /// </summary>
    public void OnHoverEnter()
    {
      var uiAudioPlayer = UI.UIAudioPlayer.Instance;
      if (uiAudioPlayer != null)
        uiAudioPlayer.PlayOneShot (uiAudioPlayer.defaultShipHover);
    }
    public void OnHoverExit()
    {

    }

    /// <summary>
    /// Same null check as hover, with the select sound.
    /// </summary>
    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
      var uiAudioPlayer = UI.UIAudioPlayer.Instance;
      if (uiAudioPlayer != null)
        uiAudioPlayer.PlayOneShot (uiAudioPlayer.defaultShipSelect);
    }
  }
}

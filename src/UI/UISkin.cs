/*
 * Holds UI prefab references and two serialized cursor sets, and maps each Cursor value to a
 * texture and hotspot. Plain values read from cursors and R values from cursorsR. Default and any
 * unlisted value fall back to the plain default cursor. Instance returns a UISkin already in the
 * scene, or else instantiates one from the "UI skin" resource, and caches it.
 */
using UnityEngine;

namespace SOLRETOR.UI
{
	public class UISkin
		: MonoBehaviour
	{
		public enum Cursor
		{
			Default,
			Move,
			Attack,
			MoveModule,
			Operate,
			Repair,
			FightFire,
			MakeFire,
			Cant,
			ToggleDoor,
			MoveR,
			AttackR,
			MoveModuleR,
			OperateR,
			RepairR,
			FightFireR,
			MakeFireR,
			CantR,
			ToggleDoorR,
		}

		/// <summary>
		/// Stored per cursor and returned by GetCursor for the caller to apply.
		/// </summary>
		public enum CursorHotspot
		{
			TopLeft,
			Center,
		}

		/// <summary>
		/// Holds one texture and one hotspot per cursor kind; it is serializable so both sets can
		/// be filled in the inspector.
		/// </summary>
		[System.Serializable]
		public class Cursors
		{
			public Texture2D defaultCursor;
			public CursorHotspot defaultCursorHotspot;
			public Texture2D move;
			public CursorHotspot moveHotspot;
			public Texture2D attack;
			public CursorHotspot attackHotspot;
			public Texture2D moveModule;
			public CursorHotspot moveModuleHotspot;
			public Texture2D operate;
			public CursorHotspot operateHotspot;
			public Texture2D repair;
			public CursorHotspot repairHotspot;
			public Texture2D fightFire;
			public CursorHotspot fightFireHotspot;
			public Texture2D makeFire;
			public CursorHotspot makeFireHotspot;
			public Texture2D cant;
			public CursorHotspot cantHotspot;
			public Texture2D toggleDoor;
			public CursorHotspot toggleDoorHotspot;
		}

		/// <summary>
		/// Resources path loaded when no UISkin exists in the scene.
		/// </summary>
		private const string RESOURCE_NAME = "UI skin";

		/// <summary>
		/// Prefab references set in the inspector; this class only holds them.
		/// </summary>
		public GotoMarkersUI gotoMarkersUIPrefab;
		public EnemyFleetPanelUI enemyFleetPanelUIPrefab;
		public TravelDistancePanelUI travelDistancePanelUIPrefab;
		public StarmapLogPanelUI logPanelUIPrefab;
		public TutorialArrowUI tutorialArrowPrefab;
		public PlayMakerFSM sectorSummaryPrefab;
		public PlayMakerFSM questPrefab;
		public PlayMakerFSM lootPrefab;
		public PlayMakerFSM choicePrefab;
		public PlayMakerFSM resultsPrefab;
		public PlayMakerFSM comchannelPrefab;
		public PlayMakerFSM tooltipPrefab;
		public LockUiToGameObject statusIconsAndBarPrefab;
		public RectTransform selectionBox;

		/// <summary>
		/// Set used for Default and the plain Cursor values.
		/// </summary>
		[SerializeField]
		private Cursors cursors;

		/// <summary>
		/// Set used for the Cursor values ending in R.
		/// </summary>
		[SerializeField]
		private Cursors cursorsR;

		private static UISkin instance;

		/// <summary>
		/// Both out values are always assigned, since the default case catches Default and any
		/// value outside the listed ones.
		/// </summary>
		public void GetCursor(out Texture2D texture, out CursorHotspot hotspot, Cursor cursor)
		{
			switch(cursor)
			{
			case Cursor.Move:
				texture = this.cursors.move;
				hotspot = this.cursors.moveHotspot;
				break;
			case Cursor.Attack:
				texture = this.cursors.attack;
				hotspot = this.cursors.attackHotspot;
				break;
			case Cursor.MoveModule:
				texture = this.cursors.moveModule;
				hotspot = this.cursors.moveModuleHotspot;
				break;
			case Cursor.Operate:
				texture = this.cursors.operate;
				hotspot = this.cursors.operateHotspot;
				break;
			case Cursor.Repair:
				texture = this.cursors.repair;
				hotspot = this.cursors.repairHotspot;
				break;
			case Cursor.FightFire:
				texture = this.cursors.fightFire;
				hotspot = this.cursors.fightFireHotspot;
				break;
			case Cursor.MakeFire:
				texture = this.cursors.makeFire;
				hotspot = this.cursors.makeFireHotspot;
				break;
			case Cursor.Cant:
				texture = this.cursors.cant;
				hotspot = this.cursors.cantHotspot;
				break;
			case Cursor.ToggleDoor:
				texture = this.cursors.toggleDoor;
				hotspot = this.cursors.toggleDoorHotspot;
				break;
			// The R cases read the same fields from cursorsR.
			case Cursor.MoveR:
				texture = this.cursorsR.move;
				hotspot = this.cursorsR.moveHotspot;
				break;
			case Cursor.AttackR:
				texture = this.cursorsR.attack;
				hotspot = this.cursorsR.attackHotspot;
				break;
			case Cursor.MoveModuleR:
				texture = this.cursorsR.moveModule;
				hotspot = this.cursorsR.moveModuleHotspot;
				break;
			case Cursor.OperateR:
				texture = this.cursorsR.operate;
				hotspot = this.cursorsR.operateHotspot;
				break;
			case Cursor.RepairR:
				texture = this.cursorsR.repair;
				hotspot = this.cursorsR.repairHotspot;
				break;
			case Cursor.FightFireR:
				texture = this.cursorsR.fightFire;
				hotspot = this.cursorsR.fightFireHotspot;
				break;
			case Cursor.MakeFireR:
				texture = this.cursorsR.makeFire;
				hotspot = this.cursorsR.makeFireHotspot;
				break;
			case Cursor.CantR:
				texture = this.cursorsR.cant;
				hotspot = this.cursorsR.cantHotspot;
				break;
			case Cursor.ToggleDoorR:
				texture = this.cursorsR.toggleDoor;
				hotspot = this.cursorsR.toggleDoorHotspot;
				break;
			case Cursor.Default:
			default:
				texture = this.cursors.defaultCursor;
				hotspot = this.cursors.defaultCursorHotspot;
				break;
			}
		}

		public static UISkin Instance
		{
			get
			{
				if(instance == null)
				{
					// The scene lookup runs first, so a UISkin already placed in the scene wins
					// over the resource copy; the result is cached.
					instance = FindObjectOfType<UISkin>();
					if(instance == null)
					{
						// Instantiate makes a scene copy of the resource, and that copy is what
						// later calls return.
						instance = Instantiate(Resources.Load<UISkin>(RESOURCE_NAME));
					}
				}
				return instance;
			}
		}
	}
}

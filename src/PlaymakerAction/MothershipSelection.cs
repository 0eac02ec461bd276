/*
 * Drives a start-screen carousel over a list of ship GameObjects: the current index picks a ship,
 * which is written to storeShip and shown through an image and a set of text fields. Three UI
 * buttons and the left and right arrow keys step through the list or confirm the choice. OnEnter
 * resumes from the ship already held in storeShip and attaches the button listeners, OnExit
 * detaches them, and every index change runs through UpdateShipSelection.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

namespace SOLRETOR.PlaymakerAction
{
[ActionCategory("SOLRETOR")]
[Tooltip("Mothership selection in start game screen")]
public class MothershipSelection : FsmStateAction
{
    [ArrayEditor(VariableType.GameObject)]
    public FsmArray ships;

    [ObjectType(typeof(Button))]
    public FsmObject prevShipButton;
    [ObjectType(typeof(Button))]
    public FsmObject nextShipButton;
    [ObjectType(typeof(Button))]
    public FsmObject chooseShipButton;
    /// <summary>
    /// When true, stepping past either end wraps around and both arrow buttons stay enabled; when
    /// false, stepping stops at the ends and the button for the blocked direction is disabled.
    /// </summary>
    public FsmBool rollingSelection;

    public FsmGameObject shipLockedIndicator;
    [ObjectType(typeof(Text))]
    public FsmObject shipLockedText;

    // Info block

    [ObjectType(typeof(Image))]
    public FsmObject targetImage;
    [ObjectType(typeof(Text))]
    public FsmObject targetDisplayName;
    [ObjectType(typeof(Text))]
    public FsmObject targetDescription;
    [ObjectType(typeof(Text))]
    public FsmObject targetDifficulty;
    [ObjectType(typeof(Text))]
    public FsmObject targetHealth;
    [ObjectType(typeof(Text))]
    public FsmObject targetShield;
    [ObjectType(typeof(Text))]
    public FsmObject targetAsteroidDeflection;
    [ObjectType(typeof(Text))]
    public FsmObject targetAccuracy;
    [ObjectType(typeof(Text))]
    public FsmObject targetDodge;
    [ObjectType(typeof(Text))]
    public FsmObject targetMovementFuel;
    [ObjectType(typeof(Text))]
    public FsmObject targetStarsysSpeed;
    [ObjectType(typeof(Text))]
    public FsmObject targetStarsysRadar;
    [ObjectType(typeof(Text))]
    public FsmObject targetStealth;
    [ObjectType(typeof(Text))]
    public FsmObject targetSectorRadar;
    [ObjectType(typeof(Text))]
    public FsmObject targetReactor;
    [ObjectType(typeof(Text))]
    public FsmObject targetModuleSlots;
    [ObjectType(typeof(Text))]
    public FsmObject targetFuel;
    [ObjectType(typeof(Text))]
    public FsmObject targetOrganics;
    [ObjectType(typeof(Text))]
    public FsmObject targetExplosives;

    [UIHint(UIHint.Variable)]
    public FsmGameObject storeShip;

    public FsmEvent shipChosenEvent;

    /// <summary>
    /// Position in ships of the ship on display; UpdateShipSelection clamps it into range before
    /// use.
    /// </summary>
    int shipIndex;

    //---------------------------------------------------------------------------

    public override void OnEnter()
    {
        // Initialize shipIndex if storeShip is already filled
        shipIndex = 0;
        // Matches by reference against the array entries; if storeShip holds something not in
        // ships, the index stays 0 and UpdateShipSelection then overwrites storeShip with the
        // first ship.
        if (storeShip.Value != null)
        {
            for (int i = 0; i < ships.Length; i++)
            {
                if (ships.Get(i) == (object)storeShip.Value)
                {
                    shipIndex = i;
                    break;
                }
            }
        }
        // Listeners are added on every entry and removed in OnExit; without that pairing,
        // re-entering the state would stack duplicate handlers and one click would step several
        // ships.
        UpdateShipSelection();

        (prevShipButton.Value as Button).onClick.AddListener(PrevClicked);
        (nextShipButton.Value as Button).onClick.AddListener(NextClicked);
        (chooseShipButton.Value as Button).onClick.AddListener(ChooseShipClicked);
    }

    public override void OnUpdate()
    {
        // Arrow keys act on key release and call the same handlers as the buttons, so they follow
        // the same wrap and end rules.
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            PrevClicked();
        }
        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            NextClicked();
        }
    }

    public override void OnExit()
    {
        (prevShipButton.Value as Button).onClick.RemoveListener(PrevClicked);
        (nextShipButton.Value as Button).onClick.RemoveListener(NextClicked);
        (chooseShipButton.Value as Button).onClick.RemoveListener(ChooseShipClicked);
    }

    //---------------------------------------------------------------------------

    void PrevClicked()
    {
        // Example with three ships at index 0: rolling selection moves to 2, otherwise the index
        // stays 0 and the display is just refreshed.
        if (shipIndex > 0)
        {
            shipIndex--;
        }
        else if (rollingSelection.Value)
        {
            shipIndex = ships.Length - 1;
        }
        UpdateShipSelection();
    }

    void NextClicked()
    {
        // Mirror of PrevClicked: from the last index, rolling selection returns to 0 and otherwise
        // the index stays put.
        if (shipIndex < ships.Length - 1)
        {
            shipIndex++;
        }
        else if (rollingSelection.Value)
        {
            shipIndex = 0;
        }
        UpdateShipSelection();
    }

    void ChooseShipClicked()
    {
        // Only raises the event; the chosen ship is already in storeShip because every index
        // change writes it there.
        this.Fsm.Event(shipChosenEvent);
    }

    //---------------------------------------------------------------------------

    void UpdateShipSelection()
    {
        // An empty array leaves the display and storeShip untouched.
        if (ships.Length <= 0)
        {
            return;
        }

        shipIndex = Mathf.Clamp(shipIndex, 0, ships.Length - 1);

        // Each entry must be a GameObject with a Ship component; its temporaryMenuData supplies
        // the sprite and stats, while the name, description and unlock text come from the Ship
        // itself.
        var go = ships.Get(shipIndex) as GameObject;
        storeShip.Value = go;
        var ship = go.GetComponent<Ship>();
        var data = ship.temporaryMenuData;

        // Each stat label below is a fixed caption followed by the value wrapped in a rich-text
        // color tag, so only the number takes the tag's color.
        var img = targetImage.Value as Image;
        img.sprite = data.sprite;
        (targetDisplayName.Value as Text).text = ship.displayName;
        (targetDescription.Value as Text).text = ship.description;
        (targetDifficulty.Value as Text).text = "(" + data.difficulty + ")";
        (targetHealth.Value as Text).text = "Health: <color=#ffffffff>" + data.health + "</color>";
        (targetShield.Value as Text).text = "Shield: <color=#ffffffff>" + data.shield + "</color>";
        (targetAsteroidDeflection.Value as Text).text = "Asteroid deflection: <color=#ffffffff>" + data.asteroidDeflection + "</color>";
        (targetAccuracy.Value as Text).text = "Shipwide accuracy: <color=#ffffffff>" + data.accuracy + "</color>";
        (targetDodge.Value as Text).text = "Shipwide dodge: <color=#ffffffff>" + data.dodge + "</color>";
        (targetMovementFuel.Value as Text).text = "Fuel consumption (starsystem): <color=#ffffffff>" + data.movementFuel + "</color>";
        (targetStarsysSpeed.Value as Text).text = "Speed (statsystem): <color=#ffffffff>" + data.starsysSpeed + "</color>";
        (targetStarsysRadar.Value as Text).text = "Radar range (starsystem): <color=#ffffffff>" + data.starsysRadar + "</color>";
        (targetStealth.Value as Text).text = "Stealth detection level: <color=#ffffffff>" + data.stealth + "</color>";
        (targetSectorRadar.Value as Text).text = "Radar range (sector): <color=#ffffffff>" + data.sectorRadar + "</color>";
        (targetReactor.Value as Text).text = "Reactor power: <color=#ffffffff>" + data.reactor + "</color>";
        (targetModuleSlots.Value as Text).text = "Module slots: <color=#ffffffff>" + data.moduleSlots + "</color>";
        (targetFuel.Value as Text).text = "Fuel capacity: <color=#ffffffff>" + data.fuel + "</color>";
        (targetOrganics.Value as Text).text = "Organics capacity: <color=#ffffffff>" + data.organics + "</color>";
        (targetExplosives.Value as Text).text = "Explosives capacity: <color=#ffffffff>" + data.explosives + "</color>";

        if (!rollingSelection.Value)
        {
            (nextShipButton.Value as Button).interactable = shipIndex < ships.Length - 1;
            (prevShipButton.Value as Button).interactable = shipIndex > 0;
        }
        else
        {
            (nextShipButton.Value as Button).interactable = true;
            (prevShipButton.Value as Button).interactable = true;
        }

        // A locked ship can still be browsed but not chosen: the choose button is disabled and the
        // lock indicator is shown, while the unlock text is written in upper case either way.
        var unlocked = UnlockShip.CheckIfUnlocked(ship);
        (chooseShipButton.Value as Button).interactable = unlocked;
        shipLockedIndicator.Value.SetActive(!unlocked);
        (shipLockedText.Value as Text).text = ship.unlockText.ToUpperInvariant();
    }
}
}

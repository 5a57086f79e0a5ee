/*
 * Defines the combat input actions on top of InControl's PlayerActionSet. The constructor creates
 * each action under the name of an InputButton enum value, with a localized display name. It
 * composes the four directional actions into the move and camera-orbit two-axis actions.
 * CreateWithDefaultBindings then builds a set and attaches keyboard, mouse and gamepad defaults.
 * It also configures how later rebinding listens for input.
 */
using UnityEngine;
using InControl;

public class CombatActionSet : PlayerActionSet
{
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerAction Left;
    public PlayerAction Right;
    /// <summary>
    /// Read as a stick-like vector built from Left, Right, Down and Up, so those four actions must
    /// be created before it.
    /// </summary>
    public PlayerTwoAxisAction Move;

    /// <summary>
    /// Same composition as Move, built from the four Orbit direction actions for camera control.
    /// </summary>
    public PlayerTwoAxisAction Orbit;

    public PlayerAction OrbitUp;
    public PlayerAction OrbitDown;
    public PlayerAction OrbitLeft;
    public PlayerAction OrbitRight;

    public PlayerAction Attack;
    public PlayerAction Stun;
    public PlayerAction Weapon;
    public PlayerAction Artifact;
    public PlayerAction Counter;
    public PlayerAction Dodge;
    public PlayerAction Run;
    public PlayerAction ProneFinisher;
    public PlayerAction Companion;

    /// <summary>
    /// Init reads GlobalStrings.Instance, so that singleton must already be available whenever a
    /// set is constructed.
    /// </summary>
    public CombatActionSet()
    {
        Init();
    }

    /// <summary>
    /// Creates the same actions and two-axis compositions as Init, but without display names.
    /// </summary>
    void InitDevRun()
    {
        Attack = CreatePlayerAction(InputButton.Attack.ToString());
        Stun = CreatePlayerAction(InputButton.Stun.ToString());
        Weapon = CreatePlayerAction(InputButton.Weapon.ToString());
        Artifact = CreatePlayerAction(InputButton.Artifact.ToString());
        Companion = CreatePlayerAction(InputButton.Companion.ToString());
        Counter = CreatePlayerAction(InputButton.Counter.ToString());
        Dodge = CreatePlayerAction(InputButton.Dodge.ToString());
        // ProneFinisher is registered under the name of InputButton.Prone, not a value named after
        // the field.
        ProneFinisher = CreatePlayerAction(InputButton.Prone.ToString());

        Up = CreatePlayerAction(InputButton.Up.ToString());
        Down = CreatePlayerAction(InputButton.Down.ToString());
        Left = CreatePlayerAction(InputButton.Left.ToString());
        Right = CreatePlayerAction(InputButton.Right.ToString());
        // InControl's argument order is negative X, positive X, negative Y, positive Y, so
        // Left/Right drive X and Down/Up drive Y.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);

		// The run action's name comes from InputButton.KBMRun.
		Run = CreatePlayerAction(InputButton.KBMRun.ToString());

        OrbitUp = CreatePlayerAction(InputButton.OrbitUp.ToString());
        OrbitDown = CreatePlayerAction(InputButton.OrbitDown.ToString());
        OrbitLeft = CreatePlayerAction(InputButton.OrbitLeft.ToString());
        OrbitRight = CreatePlayerAction(InputButton.OrbitRight.ToString());
        Orbit = CreateTwoAxisPlayerAction(OrbitLeft, OrbitRight, OrbitDown, OrbitUp);
    }

    /// <summary>
    /// The second argument to each CreatePlayerAction call is the display text for the action,
    /// taken from the localized strings singleton.
    /// </summary>
    void Init()
    {
        Attack = CreatePlayerAction(InputButton.Attack.ToString(), GlobalStrings.Instance.ControlAttack);
        Stun = CreatePlayerAction(InputButton.Stun.ToString(), GlobalStrings.Instance.ControlStun);
        Weapon = CreatePlayerAction(InputButton.Weapon.ToString(), GlobalStrings.Instance.ControlWeaponAbility);
        Artifact = CreatePlayerAction(InputButton.Artifact.ToString(), GlobalStrings.Instance.ControlArtifact);
        Companion = CreatePlayerAction(InputButton.Companion.ToString(), GlobalStrings.Instance.ControlCompanion);
        Counter = CreatePlayerAction(InputButton.Counter.ToString(), GlobalStrings.Instance.ControlCounter);
        Dodge = CreatePlayerAction(InputButton.Dodge.ToString(), GlobalStrings.Instance.ControlDodge);
        ProneFinisher = CreatePlayerAction(InputButton.Prone.ToString(), GlobalStrings.Instance.ControlProneFinisher);
        // Run is created with the buttons here, before the directions.
        Run = CreatePlayerAction(InputButton.KBMRun.ToString(), GlobalStrings.Instance.ControlRun);

        Up = CreatePlayerAction(InputButton.Up.ToString(), GlobalStrings.Instance.ControlUp);
        Down = CreatePlayerAction(InputButton.Down.ToString(), GlobalStrings.Instance.ControlDown);
        Left = CreatePlayerAction(InputButton.Left.ToString(), GlobalStrings.Instance.ControlLeft);
        Right = CreatePlayerAction(InputButton.Right.ToString(), GlobalStrings.Instance.ControlRight);
        // Composed after its four parts exist; swapping the argument pairs would mirror or rotate
        // the movement axes.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);

        // The orbit actions use the camera control strings for their display names.
        OrbitUp = CreatePlayerAction(InputButton.OrbitUp.ToString(), GlobalStrings.Instance.ControlCameraUp);
        OrbitDown = CreatePlayerAction(InputButton.OrbitDown.ToString(), GlobalStrings.Instance.ControlCameraDown);
        OrbitLeft = CreatePlayerAction(InputButton.OrbitLeft.ToString(), GlobalStrings.Instance.ControlCameraLeft);
        OrbitRight = CreatePlayerAction(InputButton.OrbitRight.ToString(), GlobalStrings.Instance.ControlCameraRight);
        Orbit = CreateTwoAxisPlayerAction(OrbitLeft, OrbitRight, OrbitDown, OrbitUp);
    }

    /// <summary>
    /// Constructs a fresh set, so each call returns an independent instance with its own bindings.
    /// </summary>
    public static CombatActionSet CreateWithDefaultBindings()
    {
        CombatActionSet actionSet = new CombatActionSet();

        // Movement
        actionSet.Up.AddDefaultBinding(Key.W);
        // Each direction gets one keyboard key and one left-stick direction, so both devices drive
        // Move.
        actionSet.Up.AddDefaultBinding(InputControlType.LeftStickUp);

        actionSet.Down.AddDefaultBinding(Key.S);
        actionSet.Down.AddDefaultBinding(InputControlType.LeftStickDown);
 
        actionSet.Left.AddDefaultBinding(Key.A);
        actionSet.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
 
        actionSet.Right.AddDefaultBinding(Key.D);
        actionSet.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        
        //Orbit
        actionSet.OrbitUp.AddDefaultBinding(Key.I);
        // Camera orbit mirrors movement: IJKL on the keyboard and the right stick on a gamepad.
        actionSet.OrbitUp.AddDefaultBinding(InputControlType.RightStickUp);

        actionSet.OrbitDown.AddDefaultBinding(Key.K);
        actionSet.OrbitDown.AddDefaultBinding(InputControlType.RightStickDown);

        actionSet.OrbitLeft.AddDefaultBinding(Key.J);
        actionSet.OrbitLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        
        actionSet.OrbitRight.AddDefaultBinding(Key.L);
        actionSet.OrbitRight.AddDefaultBinding(InputControlType.RightStickRight);

        // Attack
        actionSet.Attack.AddDefaultBinding(Mouse.LeftButton);
        // Attack is bound to the left mouse button plus a gamepad face button.
        actionSet.Attack.AddDefaultBinding(InputControlType.Action3);

        // Stun
        actionSet.Stun.AddDefaultBinding(Mouse.MiddleButton);
        actionSet.Stun.AddDefaultBinding(Key.E);
        // Stun is the only action here with three defaults: middle mouse, E, and a face button.
        actionSet.Stun.AddDefaultBinding(InputControlType.Action2);

        // Weapon
        actionSet.Weapon.AddDefaultBinding(Key.LeftShift);
        // Weapon uses a trigger, while Artifact and Companion below use the bumpers.
        actionSet.Weapon.AddDefaultBinding(InputControlType.RightTrigger);

        // Artifact
        actionSet.Artifact.AddDefaultBinding(Key.Q);
        actionSet.Artifact.AddDefaultBinding(InputControlType.RightBumper);

        // Companion
        actionSet.Companion.AddDefaultBinding(Key.R);
        actionSet.Companion.AddDefaultBinding(InputControlType.LeftBumper);

        // Counter
        actionSet.Counter.AddDefaultBinding(Mouse.RightButton);
        actionSet.Counter.AddDefaultBinding(InputControlType.Action4);

        // Dodge
        actionSet.Dodge.AddDefaultBinding(Key.Space);
        actionSet.Dodge.AddDefaultBinding(InputControlType.Action1);

        // ProneFinisher
        actionSet.ProneFinisher.AddDefaultBinding(Key.F);
        actionSet.ProneFinisher.AddDefaultBinding(InputControlType.LeftTrigger);

		// Run gets only a keyboard default; no gamepad control is bound to it here.
		actionSet.Run.AddDefaultBinding(Key.LeftControl);
        // Allow us to capture some unknown controllers
        actionSet.ListenOptions.IncludeUnknownControllers = true;
        // We only allow 1 binding on the keyboard/mouse
        actionSet.ListenOptions.MaxAllowedBindingsPerType = 1;

        return actionSet;
    }
}

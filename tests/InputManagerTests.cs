using System.Collections.Generic;
using Fentera.Data;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's input as the menus read it (UIInputManager: a press once, a hold that repeats) and
/// as the profile keeps its bindings, with keys pressed through the InControl stand-in.
/// </summary>
public class InputManagerTests
{
    /// <summary>
    /// GlobalStrings is created first, so it already exists when adding the InputManager runs its
    /// Awake.
    /// </summary>
    private static Fentera.InputManager StartSession()
    {
        TestEngine.Fresh();
        new GameObject("GlobalStrings").AddComponent<GlobalStrings>();
        return new GameObject("InputManager").AddComponent<Fentera.InputManager>();
    }

    [Fact]
    public void AMenuHearsAPressOnceThenRepeatsWhileTheButtonIsHeldUntilReleased()
    {
        Fentera.InputManager input = StartSession();
        new GameObject("UIInputManager").AddComponent<UIInputManager>();
        List<InputButton> presses = new List<InputButton>();
        List<InputButton> holds = new List<InputButton>();
        UIInputManager.InputButtonDelegate onPress = a_button => presses.Add(a_button);
        UIInputManager.InputButtonDelegate onHold = a_button => holds.Add(a_button);
        UIInputManager.OnInputButton += onPress;
        UIInputManager.OnInputHold += onHold;
        // The events are static and the key state persists across tests. Both are undone in
        // finally, so a failing assert leaves nothing behind.
        try
        {
            EngineLoop.RunFrames(2);
            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(10);
            Assert.Equal(new[] { InputButton.Dodge }, presses);
            // After 10 frames the button counts as held (0.1 to 0.2 s), but the repeat has not
            // started.
            Assert.Empty(holds);
            Assert.InRange(input.GetHeldTime(InputButton.Dodge), 0.1f, 0.2f);

            EngineLoop.RunFrames(15);
            Assert.Contains(InputButton.Dodge, holds);
            // Repeats arrive as holds, never as further presses.
            Assert.Single(presses);

            InControl.InputManager.SetKeyPressed(Key.Space, false);
            EngineLoop.RunFrames(2);
            // Holds from the release frames are discarded; only later ones would show a repeat
            // past the release.
            holds.Clear();
            EngineLoop.RunFrames(30);
            Assert.Empty(holds);
            // The held time goes back to 0 on release, and the time since release counts up
            // instead.
            Assert.Equal(0f, input.GetHeldTime(InputButton.Dodge));
            Assert.InRange(input.GetTimeSinceButtonUp(InputButton.Dodge), 0.4f, 0.6f);
            Assert.Single(presses);
        }
        finally
        {
            UIInputManager.OnInputButton -= onPress;
            UIInputManager.OnInputHold -= onHold;
            InControl.InputManager.SetKeyPressed(Key.Space, false);
        }
    }

    [Fact]
    public void AControllerButtonSwitchesTheGameToTheControllerAndHidesTheCursorUntilAKeyIsPressed()
    {
        StartSession();
        new GameObject("UIInputManager").AddComponent<UIInputManager>();
        InputDevice pad = new InputDevice(InputDeviceClass.Controller, InputDeviceStyle.Unknown);
        List<InputDeviceClass> changes = new List<InputDeviceClass>();
        Fentera.InputManager.InputDeviceClassDelegate onChange = a_class => changes.Add(a_class);
        try
        {
            // A key is pressed and released first, so the game is on the mouse before the listener
            // is added. Only the two later switches are recorded.
            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(2);
            InControl.InputManager.SetKeyPressed(Key.Space, false);
            EngineLoop.RunFrames(2);
            Fentera.InputManager.OnInputDeviceClassChanged += onChange;

            InControl.InputManager.AttachDevice(pad);
            pad.SetControlValue(InputControlType.Action1, 1f);
            EngineLoop.RunFrames(2);
            Assert.Equal(InputDeviceClass.Controller, Fentera.InputManager.ActiveDeviceClass);
            Assert.False(Cursor.visible);

            pad.SetControlValue(InputControlType.Action1, 0f);
            EngineLoop.RunFrames(2);
            // Releasing the controller button does not bring the cursor back; only a key press
            // does.
            Assert.False(Cursor.visible);
            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(2);
            Assert.Equal(InputDeviceClass.Mouse, Fentera.InputManager.ActiveDeviceClass);
            Assert.True(Cursor.visible);
            Assert.Equal(new[] { InputDeviceClass.Controller, InputDeviceClass.Mouse }, changes);
        }
        finally
        {
            Fentera.InputManager.OnInputDeviceClassChanged -= onChange;
            InControl.InputManager.DetachDevice(pad);
            InControl.InputManager.SetKeyPressed(Key.Space, false);
        }
    }

    [Fact]
    public void TheBindingsKeptInTheProfileAreBoundAsTheGameBoots()
    {
        ProfileCollectionData collection = CardTableScene.Collection(new ProfileData());
        collection.ControlBindings = new List<string> { "Dodge=Key:Q,Device:Action1" };
        CardTableScene.Fresh(collection);
        // The boot gets up to 3600 frames to reach the start screen.
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));
        Fentera.InputManager input = Fentera.InputManager.Instance;
        try
        {
            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(2);
            // Infinity means Dodge was never pressed: the profile binding replaces Space rather
            // than adding to it.
            Assert.True(float.IsPositiveInfinity(input.GetTimeSinceButtonPressed(InputButton.Dodge)));
            InControl.InputManager.SetKeyPressed(Key.Space, false);

            InControl.InputManager.SetKeyPressed(Key.Q, true);
            EngineLoop.RunFrames(2);
            Assert.InRange(input.GetTimeSinceButtonPressed(InputButton.Dodge), 0f, 0.05f);
            // The next save of the profile keeps them as they are.
            Assert.Contains("Dodge=Key:Q,Device:Action1", input.SaveBindings());
        }
        finally
        {
            InControl.InputManager.SetKeyPressed(Key.Q, false);
            InControl.InputManager.SetKeyPressed(Key.Space, false);
        }
    }
}

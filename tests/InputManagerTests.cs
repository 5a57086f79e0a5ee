using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Fentera.Platform;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's input as the menus read it (UIInputManager: a press once, a hold that repeats) and
/// as the controls menu rebinds it and the profile keeps it, with keys pressed through the
/// InControl stand-in.
/// </summary>
public class InputManagerTests
{
    private static Fentera.InputManager StartSession()
    {
        TestEngine.Fresh();
        new GameObject("GlobalStrings").AddComponent<GlobalStrings>();
        return new GameObject("InputManager").AddComponent<Fentera.InputManager>();
    }

    private static void RunUntil(Func<bool> a_done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (!a_done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineLoop.RunFrame();
            Thread.Sleep(1);
        }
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
        try
        {
            EngineLoop.RunFrames(2);
            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(10);
            Assert.Equal(new[] { InputButton.Dodge }, presses);
            Assert.Empty(holds);
            Assert.InRange(input.GetHeldTime(InputButton.Dodge), 0.1f, 0.2f);

            EngineLoop.RunFrames(15);
            Assert.Contains(InputButton.Dodge, holds);
            Assert.Single(presses);

            InControl.InputManager.SetKeyPressed(Key.Space, false);
            EngineLoop.RunFrames(2);
            holds.Clear();
            EngineLoop.RunFrames(30);
            Assert.Empty(holds);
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
    public void AButtonReboundInTheControlsMenuIsSavedWithTheProfileAndBoundNextSession()
    {
        File.Delete(Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile"));
        Fentera.InputManager input = StartSession();
        ProfileManager profileManager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
        profileManager.Reset();
        try
        {
            PlayerAction dodge = input.GetPlayerAction(InputButton.Dodge);
            dodge.ListenForBinding();
            Assert.True(input.IsListeningForBinding);
            InControl.InputManager.SetKeyPressed(Key.Q, true);
            EngineLoop.RunFrames(2);
            InControl.InputManager.SetKeyPressed(Key.Q, false);
            Assert.False(input.IsListeningForBinding);
            profileManager.SaveAsync();
            IPlatform platform = PlatformLocator.GetCurrentPlatform();
            RunUntil(() => !platform.PerformingAsyncIO);

            input = StartSession();
            profileManager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
            profileManager.LoadAsync();
            RunUntil(() => profileManager.IsProfileLoaded);
            input.LoadBindings();
            EngineLoop.RunFrames(2);

            InControl.InputManager.SetKeyPressed(Key.Space, true);
            EngineLoop.RunFrames(2);
            Assert.True(float.IsPositiveInfinity(input.GetTimeSinceButtonPressed(InputButton.Dodge)));
            InControl.InputManager.SetKeyPressed(Key.Space, false);

            InControl.InputManager.SetKeyPressed(Key.Q, true);
            EngineLoop.RunFrames(2);
            Assert.InRange(input.GetTimeSinceButtonPressed(InputButton.Dodge), 0f, 0.05f);
            // The controller binding of the action stays as it was.
            Assert.Contains(input.GetPlayerAction(InputButton.Dodge).Bindings, a_binding => a_binding is DeviceBindingSource);
        }
        finally
        {
            InControl.InputManager.SetKeyPressed(Key.Q, false);
            InControl.InputManager.SetKeyPressed(Key.Space, false);
        }
    }
}

using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;

using IT = InputManager.InputType;

/// <summary>
/// The scene's services: the audio mixer and one sound source per SoundList entry, the main camera, and the input
/// map (keyboard keys, and the buttons and axes of a game controller).
/// </summary>
public static partial class GameScene
{
    static partial void BuildWorld()
    {
        var mixer = new AudioMixer { name = "MainAudioMixer" };
        Game.MainAudioMixer = mixer;
        Sound.MainAudioMixer = mixer;
        foreach (SoundManager.SoundList sound in Enum.GetValues(typeof(SoundManager.SoundList)))
        {
            var source = Make<AudioSource>(sound.ToString(), Sound.gameObject);
            bool music = sound.ToString().Contains("Music") || sound == SoundManager.SoundList.BirdAmbience;
            source.clip = Clip(sound.ToString(), music ? 60f : 1f);
            source.loop = music;
            Sound.SourceList.Add(source);
        }

        var mainCamera = Make<Camera>("MainCamera", Root);
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 30f, -60f);
        mainCamera.gameObject.AddComponent<WaterDetectionHandler>();
        Cameras.MainCamera = mainCamera;
        Cameras.CCTVGrayscale = mainCamera.gameObject.AddComponent<Grayscale>();
        Cameras.SkyboxTransform = Obj("Skybox", mainCamera.gameObject).transform;

        // The keyboard drives with W A S D or the arrows; a controller with its stick, buttons and triggers.
        Map("dpad_up", IT.Key, Keys(KeyCode.W, KeyCode.UpArrow), Keys(KeyCode.JoystickButton10));
        Map("dpad_down", IT.Key, Keys(KeyCode.S, KeyCode.DownArrow), Keys(KeyCode.JoystickButton11));
        Map("dpad_left", IT.Key, Keys(KeyCode.A, KeyCode.LeftArrow), Keys(KeyCode.JoystickButton12));
        Map("dpad_right", IT.Key, Keys(KeyCode.D, KeyCode.RightArrow), Keys(KeyCode.JoystickButton13));
        Map("btn_bottom", IT.Key, Keys(), Keys(KeyCode.JoystickButton0));
        Map("btn_right", IT.Key, Keys(KeyCode.Q), Keys(KeyCode.JoystickButton1));
        Map("btn_left", IT.Key, Keys(KeyCode.V), Keys(KeyCode.JoystickButton2));
        Map("btn_top", IT.Key, Keys(KeyCode.C), Keys(KeyCode.JoystickButton3));
        Map("left_bumper", IT.Key, Keys(KeyCode.Space), Keys(KeyCode.JoystickButton4));
        Map("right_bumper", IT.Key, Keys(KeyCode.LeftShift), Keys(KeyCode.JoystickButton5));
        Map("btn_select", IT.Key, Keys(KeyCode.Escape), Keys(KeyCode.JoystickButton6, KeyCode.Escape));
        Map("btn_start", IT.Key, Keys(KeyCode.Return), Keys(KeyCode.JoystickButton7));
        Map("left_analog_horizontal", IT.Axis, null, null, "Horizontal");
        Map("left_analog_vertical", IT.Axis, null, null, "Vertical");
        Map("right_analog_horizontal", IT.Axis, null, null, "RightHorizontal");
        Map("right_analog_vertical", IT.Axis, null, null, "RightVertical");
        Map("left_trigger", IT.Axis, null, null, "LeftTrigger");
        Map("right_trigger", IT.Axis, null, null, "RightTrigger");
        Map("trigger", IT.Axis, null, null, "Triggers");
    }

    static KeyCode[] Keys(params KeyCode[] keys) { return keys; }

    // One entry of the input map: the keyboard's keys, and the same controller mapping for every controller family
    // (a keyboard listed as a controller, or an unknown one, uses the Default columns: the pad's keys and the keyboard's).
    static void Map(string refName, IT type, KeyCode[] keyboard, KeyCode[] controller, string axis = null)
    {
        var axes = axis == null ? new string[0] : new[] { axis };
        var padType = axis == null ? IT.Key : IT.Axis;
        var both = axis == null ? controller.Concat(keyboard).ToArray() : new KeyCode[0];
        Inputs.ButtonMap.Add(new ButtonMapping
        {
            RefName = refName,
            KeyboardInputType = type, KeyboardKeyName = keyboard ?? new KeyCode[0], KeyboardAxisName = new string[0],
            XboxInputType = padType, XboxKeyName = controller ?? new KeyCode[0], XboxAxisName = axes,
            SonyInputType = padType, SonyKeyName = controller ?? new KeyCode[0], SonyAxisName = axes,
            Sony_DS3InputType = padType, Sony_DS3KeyName = controller ?? new KeyCode[0], Sony_DS3AxisName = axes,
            AmazonInputType = padType, AmazonKeyName = controller ?? new KeyCode[0], AmazonAxisName = axes,
            DefaultInputType = padType, DefaultKeyName = both, DefaultAxisName = axes,
        });
    }
}

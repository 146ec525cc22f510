/*
 * Builds the whole scene from code. First come the manager objects under one root, then one
 * inactive object per screen type under a separate UI root, then each partial build step, and last
 * blank placeholders for every public object field still unset. The static fields keep the objects
 * and managers so the partial steps and helpers can wire them together. Any object made without a
 * parent lands under Root.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

/// <summary>
/// The game's scene in its plainest working form: creates the objects and components the game needs and sets
/// the values the scene holds for them. Art (meshes, textures, sounds, atlases) is a blank placeholder.
/// The managers are made first, SaveDataManager before the others: that is the script execution order.
/// </summary>
public static partial class GameScene
{
    public static GameObject Root;
    public static GameObject UIRootObject;
    /// <summary>
    /// Each ScreenType other than Unknown maps to one screen object, and the map is filled afresh
    /// on every Build.
    /// </summary>
    public static readonly Dictionary<ScreenManager.ScreenType, GameObject> Screens = new Dictionary<ScreenManager.ScreenType, GameObject>();

    public static SaveDataManager Save;
    public static GameManager Game;
    public static ScreenManager ScreenMgr;
    public static SoundManager Sound;
    public static CameraManager Cameras;
    public static InputManager Inputs;
    public static MessagePopupManager Popup;
    public static IngameMessageManager IngameMessages;
    public static IAB_Manager Billing;
    public static PoliceMissionManager Missions;
    public static EnemyCharacterManager Enemies;
    public static PlayerManager PlayerMgr;
    public static VehicleManager VehicleMgr;
    public static FuelManager Fuel;
    public static CollectableManager Collectables;
    public static TrafficLaneManager Traffic;
    public static DecalManager Decals;
    public static UnfreezeManager Unfreeze;
    public static AccelerometerManager Accelerometer;

    public static void Build()
    {
        // Clearing first stops entries from an earlier Build from lingering in this static
        // dictionary.
        Screens.Clear();
        Root = Obj("Scene");
        Save = Make<SaveDataManager>("SaveDataManager");
        Game = Make<GameManager>("GameManager");
        ScreenMgr = Make<ScreenManager>("ScreenManager");
        Sound = Make<SoundManager>("SoundManager");
        Cameras = Make<CameraManager>("CameraManager");
        Inputs = Make<InputManager>("InputManager");
        Billing = Make<IAB_Manager>("IAB_Manager");
        Missions = Make<PoliceMissionManager>("PoliceMissionManager");
        Enemies = Make<EnemyCharacterManager>("EnemyCharacterManager");
        PlayerMgr = Make<PlayerManager>("PlayerManager");
        VehicleMgr = Make<VehicleManager>("VehicleManager");
        Fuel = Make<FuelManager>("FuelManager");
        Collectables = Make<CollectableManager>("CollectableManager");
        Traffic = Make<TrafficLaneManager>("TrafficLaneManager");
        Decals = Make<DecalManager>("DecalManager");
        Unfreeze = Make<UnfreezeManager>("UnfreezeManager");
        Accelerometer = Make<AccelerometerManager>("AccelerometerManager");

        UIRootObject = Obj("UI Root");
        // Screens are made inactive in enum order and registered with ScreenManager in that same
        // order. Unknown gets no object, so looking it up in Screens throws.
        foreach (ScreenManager.ScreenType type in Enum.GetValues(typeof(ScreenManager.ScreenType)))
            if (type != ScreenManager.ScreenType.Unknown)
            {
                Screens[type] = Obj(type.ToString(), UIRootObject, false);
                ScreenMgr.ScreenObj.Add(Screens[type]);
            }
        // The popup and the in-game messages sit directly on the UI root, outside every screen, so
        // they stay active whichever screen shows.
        Popup = Make<MessagePopupManager>("MessagePopup", UIRootObject);
        IngameMessages = Make<IngameMessageManager>("IngameMessages", UIRootObject);

        // The steps run in this order. A partial method with no implementing part compiles away,
        // so its call does nothing.
        BuildUI();
        BuildWorld();
        BuildVehicles();
        BuildPlayer();
        BuildMissions();
        BuildTraffic();

        // The UI lives away from the world, on the UI layer, so that its colliders meet no car, ray or bullet.
        UIRootObject.transform.position = new Vector3(0f, -10000f, 0f);
        // NGUITools.SetLayer moves the whole UI tree onto the UI layer. Objects made after this
        // line, such as the placeholder holder, keep the default layer.
        NGUITools.SetLayer(UIRootObject, LayerMask.NameToLayer("UI"));
        // Placeholder widgets go under this inactive object so they never draw.
        Placeholders = Obj("Placeholders", UIRootObject, false);
        // Both trees are walked, inactive objects included. The component arrays are taken up
        // front, so components made while filling are not themselves filled.
        foreach (var component in Root.GetComponentsInChildren<MonoBehaviour>(true)) FillPlaceholders(component);
        foreach (var component in UIRootObject.GetComponentsInChildren<MonoBehaviour>(true)) FillPlaceholders(component);
    }

    static partial void BuildUI();
    static partial void BuildWorld();
    static partial void BuildVehicles();
    static partial void BuildPlayer();
    static partial void BuildMissions();
    static partial void BuildTraffic();

    /// <summary>
    /// With no parent the object goes under Root, and while Root is still null it stays at the top
    /// level. SetParent with false leaves its local position, rotation and scale at their defaults
    /// under the parent.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? Root)?.transform, false);
        go.SetActive(active);
        return go;
    }

    public static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static UILabel Label(string name, GameObject parent, string text = "")
    {
        var label = Make<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Each button is named after its action and gets a BoxCollider so NGUI's camera can hit it; it
    /// reacts on click unless told otherwise.
    /// </summary>
    public static ButtonHandler Button(ButtonHandler.ButtonType action, GameObject parent, ButtonHandler.EventType onEvent = ButtonHandler.EventType.OnClick)
    {
        var button = Make<ButtonHandler>(action.ToString(), parent);
        button.ButtonActionType = action;
        button.ButtonEventType = onEvent;
        button.gameObject.AddComponent<BoxCollider>();
        return button;
    }

    public static AudioClip Clip(string name, float length = 1f)
    {
        // The clip is mono at 44100 samples per second and not streamed. The default length of 1
        // gives 44100 samples; a length of 0.5 gives 22050.
        var clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
        return clip;
    }

    // Blank placeholders, in bulk, for the object fields a component reads only to exist (art, sounds and
    // UI parts nothing else looks at). Fields named in Keep stay empty, as the game sets or tests them.
    static readonly HashSet<string> Keep = new HashSet<string>();
    // Placeholder widgets stay out of sight.
    static GameObject Placeholders;

    /// <summary>
    /// Skips types that are in a namespace and the NGUI rects, tweens, camera and sprite animation.
    /// It then walks from the component's own type up to MonoBehaviour, reading the public instance
    /// fields declared at each level so that no field is seen twice. A field is filled only when it
    /// reads null and its "TypeName.FieldName" key is not in Keep.
    /// </summary>
    public static void FillPlaceholders(Component component)
    {
        var type = component.GetType();
        if (type.Namespace != null || component is UIRect || component is UITweener || component is UICamera || component is UISpriteAnimation) return;
        for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // For example, a null AudioClip field named hitSound on a component gets a
                // one-second clip named hitSound.
                if (Keep.Contains(t.Name + "." + field.Name) || !(field.GetValue(component) is null)) continue;
                var ft = field.FieldType;
                object value = null;
                // GameObject and Transform fields get a new child of the component's object.
                // UIRect fields get a widget under the hidden Placeholders object, and other
                // concrete components get a child carrying that component. Abstract component
                // types and every other field type stay null.
                if (ft == typeof(GameObject)) value = Obj(field.Name, component.gameObject);
                else if (ft == typeof(Transform)) value = Obj(field.Name, component.gameObject).transform;
                else if (typeof(UIRect).IsAssignableFrom(ft)) value = Obj(field.Name, Placeholders).AddComponent(ft);
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) value = Obj(field.Name, component.gameObject).AddComponent(ft);
                else if (ft == typeof(AudioClip)) value = Clip(field.Name);
                else if (ft == typeof(Material)) value = new Material(Shader.Find("Standard"));
                if (value != null) field.SetValue(component, value);
            }
    }
}

// The Unity player's stand-in, prefab assets: builds each view's prefab from its serialized fields, with blank art.
using System;
using System.Collections.Generic;
using System.Reflection;
using Core.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds each view's template under the shared inactive Prefabs object; the tables below are
    /// keyed by view type name, or by type name and field name as View.field.
    /// </summary>
    internal static class Prefabs
    {
        // Where the real prefab nests a control: "View.field" -> the container field it sits in.
        private static readonly Dictionary<string, string> Nest = new()
        {
            ["AppPanel._confirmTimerClick"] = "_timerPopup", ["AppPanel._closePopup"] = "_timerPopup",
            ["AppPanel._min"] = "_timerPopup", ["AppPanel._sec"] = "_timerPopup", ["AppPanel._circle"] = "_slider",
            ["AppClientPanel._roomIdText"] = "_panel", ["AppClientPanel._exitButton"] = "_panel",
            ["AppClientPanel._toggleSoundButton"] = "_panel", ["AppClientPanel._circle"] = "_slider",
            ["MenuClientPanel._dropdownRooms"] = "_upPanel", ["MenuClientPanel._inputPassword"] = "_downPanel",
            ["MenuPsychologistPanel._dropdownRooms"] = "_upPanel",
        };

        /// <summary>
        /// Keys whose objects are left inactive after Fill creates them.
        /// </summary>
        private static readonly HashSet<string> Inactive = new() { "AppPanel._timerPopup", "MenuClientPanel._downPanel" };

        // Static labels: a view's title, a button's caption or a field's label, by localization key.
        private static readonly Dictionary<string, string> Labels = new()
        {
            ["MenuPanel"] = "menu_title", ["MenuPanel._connectAsPsychologist"] = "menu_psychologist",
            ["MenuPanel._connectAsClient"] = "menu_client", ["MenuPanel._exitAppClick"] = "menu_exit",
            ["MenuPsychologistPanel"] = "menu_psychologist", ["MenuPsychologistPanel._createClick"] = "create_room",
            ["MenuPsychologistPanel._connectClick"] = "connect", ["MenuPsychologistPanel._backButton"] = "back",
            ["MenuPsychologistPanel._inputRoom"] = "room_number", ["MenuPsychologistPanel._inputPassword"] = "password",
            ["MenuClientPanel"] = "menu_client", ["MenuClientPanel._connectClick"] = "connect",
            ["MenuClientPanel._backButton"] = "back", ["MenuClientPanel._inputPassword"] = "password",
            ["MenuClientPanel._loading"] = "waiting_rooms",
            ["AppPanel._soundsClick"] = "sounds", ["AppPanel._colorsClick"] = "colors", ["AppPanel._exitButton"] = "exit",
            ["AppPanel._resetButton"] = "reset", ["AppPanel._confirmTimerClick"] = "confirm", ["AppPanel._closePopup"] = "close",
            ["AppPanel._min"] = "minutes", ["AppPanel._sec"] = "seconds",
            ["AppClientPanel._exitButton"] = "exit", ["AppClientPanel._hidedButton"] = "hide",
        };

        /// <summary>
        /// Min, max and starting value given to the Slider that a key's field receives.
        /// </summary>
        private static readonly Dictionary<string, (float Min, float Max, float Value)> Sliders = new()
        {
            ["AppPanel._speedSlider"] = (0.5f, 5f, 1f),
        };

        /// <summary>
        /// Makes the view's object under prefabs, adds a Title label when the type has one, then
        /// adds the View component and fills its fields; the result becomes a ViewConfig's prefab.
        /// </summary>
        public static View Build(Type type, GameObject prefabs)
        {
            var root = Scenes.Child(prefabs, type.Name);
            if (Labels.TryGetValue(type.Name, out var title))
            {
                Label(Scenes.Child(root, "Title"), title);
            }
            var view = (View)root.AddComponent(type);
            Fill(view, prefabs);
            return view;
        }

        // Gives every serialized Component or GameObject field of the component an object of its own.
        private static void Fill(Component component, GameObject prefabs)
        {
            // Walks from the concrete type through its base types while they belong to the views'
            // assembly, stopping at Unity's own classes; DeclaredOnly keeps each field to one
            // pass.
            for (var type = component.GetType(); type.Assembly == typeof(View).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var kind = field.FieldType;
                    // Only public fields or those marked SerializeField, typed GameObject or a
                    // Component, are filled, as Unity would serialise them.
                    if ((!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || (kind != typeof(GameObject) && !typeof(Component).IsAssignableFrom(kind)))
                    {
                        continue;
                    }
                    // The concrete type's name is used even for inherited fields, so table entries
                    // differ per view.
                    var key = component.GetType().Name + "." + field.Name;
                    // A field ending in Prefab gets one object under prefabs named after its type,
                    // shared by every view asking for it; others go under the view or its
                    // container child: AppPanel._min lands at AppPanel/_timerPopup/_min.
                    var go = field.Name.EndsWith("Prefab") ? Scenes.Child(prefabs, kind.Name)
                        : Scenes.Child(Nest.TryGetValue(key, out var container) ? Scenes.Child(component.gameObject, container) : component.gameObject, field.Name);
                    go.SetActive(!Inactive.Contains(key));
                    object value = go;
                    if (kind != typeof(GameObject))
                    {
                        // Reuses a component already on the object, which happens when a shared
                        // prefab object is reached again.
                        var part = go.GetComponent(kind) ?? go.AddComponent(kind);
                        if (part is Slider slider && Sliders.TryGetValue(key, out var range))
                        {
                            (slider.minValue, slider.maxValue, slider.value) = range;
                        }
                        // Components from the views' assembly are filled in turn, so their own
                        // serialized fields get objects too.
                        if (kind.Assembly == typeof(View).Assembly)
                        {
                            Fill(part, prefabs);
                        }
                        value = part;
                    }
                    field.SetValue(component, value);
                    if (Labels.TryGetValue(key, out var label))
                    {
                        // The label goes on the object behind the component's public Text field
                        // when its type has one, and on a Label child otherwise.
                        Label((kind.GetField("Text")?.GetValue(value) as Component)?.gameObject ?? Scenes.Child(go, "Label"), label);
                    }
                }
            }
        }

        private static void Label(GameObject go, string key) => Scenes.With(go.AddComponent<TMPTextTranslator>(), "_localizationKey", key);
    }
}

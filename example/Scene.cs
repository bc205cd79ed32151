// The start: builds what the Unity scene held (the objects src finds by name or reads from
// inspector fields) on the engine stand-in, then runs frames and the script commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static class Scene
    {
        // Builds the scene inactive, sets the inspector fields, then activates it so that every
        // Awake sees its fields set, as in Unity. Game is made first so that its Start runs first.
        public static void Build()
        {
            Engine.Reset();
            var roots = new List<GameObject>();
            GameObject New(string name, string tag = null)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                if (tag != null) go.tag = tag;
                roots.Add(go);
                return go;
            }

            var game = New("Game").AddComponent<Game>();
            game.GlobalMaterial = new Material((Shader)null);
            Engine.RunFirst(game);

            var cam = New("Main Camera", "MainCamera").AddComponent<Camera>();
            cam.orthographicSize = Screen.height / 2f;

            var managers = New("Managers");
            var player = managers.AddComponent<AudioPlayer>();
            managers.AddComponent<AudioManager>();
            managers.AddComponent<Managers>();
            Fill(player);
            player.m_xmlAudioFile = (TextAsset)Resources.Load("audio", typeof(TextAsset));

            New("AnimSpriteManager").AddComponent<AnimSpriteManager>();
            New("OpenFeintController").AddComponent<OpenFeintController>();
            Fill(New("Controls").AddComponent<Controls>(), ("m_firesprite", 1), ("m_sodasprite", 1), ("m_gumsprite", 1),
                 ("m_jumpsprite", 1), ("m_leftsprite", 1), ("m_rightsprite", 1));
            Fill(New("ControlsLayout").AddComponent<ControlsLayout>());
            Fill(New("LoadingScreen").AddComponent<LoadingScreen>());

            var menu = New("Menu").AddComponent<MenuManager>();
            Fill(menu, ("m_optionbuttons", 3), ("m_retrobuttons", 33), ("m_playbuttons", 4), ("m_pausebuttons", 4),
                 ("m_quitpopupbuttons", 2), ("m_fakeclosebuttons", 1), ("m_ouyahints", 1), ("m_shopbuttons", 2),
                 ("m_creditsbuttons", 1), ("m_controlsbuttons", 1), ("m_pausecontrolbuttons", 1));
            var shop = menu.m_shopbuttons[0].AddComponent<ShopButton>();
            shop.m_type = ShopType.LEVEL_PACK;
            shop.m_levelpackid = 1;
            Fill(shop);
            menu.m_retrolevelgrid.transform.parent = menu.m_retroscreen.transform;
            menu.m_retrolevelgrid.maxPerLine = 1;        // one level a row, 93.5 apart as the pad's scrolling counts
            menu.m_retrolevelgrid.cellHeight = 93.5f;
            menu.m_retrobuttons[0].AddComponent<UILabel>();   // the retro back button, left above the levels
            menu.m_retrobuttons[0].transform.localPosition = new Vector3(-300, 100, 0);
            // Each list that the pad walks stands one button below the other, the main menu's as its code places play and shop.
            foreach (var list in new[] { menu.m_playbuttons, menu.m_shopbuttons, menu.m_pausebuttons, menu.m_quitpopupbuttons, new[] { menu.m_optionbuttons[0],
                         menu.m_Music_VolumeOptionButton, menu.m_SFX_VolumeOptionButton, menu.m_optionbuttons[1], menu.m_optionbuttons[2] } })
                for (int i = 0; i < list.Length; i++) list[i].transform.localPosition = new Vector3(0, -100 * i, 0);
            menu.m_optionbutton.transform.localPosition = new Vector3(309, -200, 0);
            menu.m_exitbutton.transform.localPosition = new Vector3(309, -700, 0);
            foreach (var panel in new[] { menu.m_playscreen, menu.m_levelstart, menu.m_levelcomplete, menu.m_optionscreen,
                         menu.m_creditsscreen, menu.m_gameover, menu.m_worldmap, menu.m_quitpopup, menu.m_freemiumpopup })
                panel.SetActive(false);
            var hud = menu.m_hud.AddComponent<Hud>();
            Fill(hud);
            menu.m_hud.SetActive(false);
            Button(hud.m_pausebutton, menu.gameObject, "ChangeToPause");
            Button(menu.m_pausebuttons[0], menu.gameObject, "ChangeToPause");
            Button(menu.m_quitpopupbuttons[0], menu.gameObject, "QuitGame");
            Button(menu.m_quitpopupbuttons[1], menu.gameObject, "CloseQuitPopup");
            // The buttons that the pad's Fire clicks, and the back buttons that Escape clicks too: the last of a list, the first on the retro screen.
            foreach (var (button, message) in new[] { (menu.m_playbutton, "GoToPlay"), (menu.m_shopbutton, "ChangeToShop"), (menu.m_optionbutton, "ChangeToOptions"),
                         (menu.m_exitbutton, "ChangeToQuitPopup"), (menu.m_playbuttons[0], "ChangeToNormal"), (menu.m_playbuttons[1], "ChangeToRetro"),
                         (menu.m_playbuttons[2], "ChangeToNewworld"), (menu.m_optionbuttons[2], "ChangeToMain"), (menu.m_playbuttons[3], "ChangeToMain"),
                         (menu.m_shopbuttons[1], "ChangeToMain"), (menu.m_creditsbuttons[0], "ChangeToOptions"), (menu.m_controlsbuttons[0], "ChangeToOptions"),
                         (menu.m_pausecontrolbuttons[0], "CloseControlsToPause"), (menu.m_continueToMapButton, "EndLevelComplete"), (menu.m_retrobuttons[0], "ExitRetro") })
                Button(button, menu.gameObject, message);
            foreach (var (panels, message) in new[] { (menu.Intro, "BlendingFinished"), (menu.Outro, "OutroFinished") })
            {
                var blend = panels.AddComponent<BlendUI_Elements>();
                blend.UI_Elements = new List<UIPanel> { panels.AddComponent<UIPanel>() };
                blend.FinishedSendMessageReceiver = menu.gameObject;
                blend.FinishMessage = message;
                panels.SetActive(false);
            }
            var jump = (ControlsButton)Child(menu, "JumpKeyButton", typeof(ControlsButton)); // a key remap button
            jump.gameObject.AddComponent<WobblingButton>();
            jump.m_button = DPadKey.KEY_JUMP;
            Fill(jump);
            Input.SetJoystickNames(Environment.GetEnvironmentVariable("JOYSTICK")?.Split(',')); // a pad plugged in

            foreach (var go in roots) go.SetActive(true);
        }

        static void Button(GameObject button, GameObject target, string function)
        {
            var message = button.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = function;
        }

        // Fills the unset public GameObject and component fields of a scene component with empty
        // child objects named after the field; arrays get the length the code indexes.
        public static void Fill(MonoBehaviour component, params (string field, int length)[] lengths)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly) continue;   // the engine's own fields
                Type type = field.FieldType;
                if (type.IsArray && IsSceneType(type.GetElementType()))
                {
                    if (field.GetValue(component) != null) continue;
                    int length = 0;
                    foreach (var l in lengths) if (l.field == field.Name) length = l.length;
                    var array = Array.CreateInstance(type.GetElementType(), length);
                    for (int i = 0; i < length; i++) array.SetValue(Child(component, field.Name + i, type.GetElementType()), i);
                    field.SetValue(component, array);
                }
                else if (IsSceneType(type) && (field.GetValue(component) as UnityEngine.Object) == null)
                    field.SetValue(component, Child(component, field.Name, type));
            }
        }

        static bool IsSceneType(Type type)
        {
            return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform));
        }

        static object Child(MonoBehaviour parent, string name, Type type)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            if (type == typeof(GameObject)) return go;
            return go.AddComponent(type);
        }
    }
}

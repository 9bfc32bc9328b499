/*
 * Builds two further parts of the main menu and the crash cutscene scene. BuildJoinAndNewsletter
 * is called by Build after BuildSaveFiles, because it reads the save selector's join container and
 * code input made there. It wires a join form by server and player name, a join form by code, and
 * a newsletter form. BuildCutscene, registered under CutsceneName, makes a managers object, a
 * player with a camera, a SceneIntro holding its rates and timings, the lights, sounds, particles
 * and overlay it changes, and a loose crate.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The menu's ways to join a game (by address, by code) and its newsletter form; the intro cutscene that leads into the
    /// main scene.
    /// </summary>
    public static partial class IntroScene
    {
        public const string CutsceneName = "IntroCutscene";

        static void BuildJoinAndNewsletter(Intro intro, GameObject menu)
        {
            // Input fields are assigned before the join button, which calls multiplayer.Join.
            MultiplayerMenu multiplayer = intro.multiplayerMenu.AddComponent<MultiplayerMenu>();
            multiplayer.playerName = Ui("PlayerNameInput", intro.multiplayerMenu).AddComponent<TMP_InputField>();
            multiplayer.server = Ui("ServerInput", intro.multiplayerMenu).AddComponent<TMP_InputField>();
            multiplayer.saveFileSelector = intro.saveFileSelector;
            TextButton("ButtonJoin", intro.multiplayerMenu, "Menu_Join", multiplayer.Join);

            // joinContainer and codeInput exist only once BuildSaveFiles has run; before that,
            // saveFileSelector is null.
            GameObject joinContainer = intro.saveFileSelector.joinContainer;
            MultiplayerJoinCodeMenu joinCode = joinContainer.AddComponent<MultiplayerJoinCodeMenu>();
            joinCode.code = intro.saveFileSelector.codeInput.GetComponent<TMP_InputField>();
            joinCode.saveFileSelector = intro.saveFileSelector;
            // The second "ButtonJoin" lives under another parent, so "click ButtonJoin#2" picks
            // between them in Acts.
            TextButton("ButtonJoin", joinContainer, "Menu_Join", joinCode.Join);

            GameObject newsletter = Ui("Newsletter", menu);
            NewsletterModule module = newsletter.AddComponent<NewsletterModule>();
            // The form holds the email input and the submit button. The thanks text sits beside
            // the form, not inside it, so it can show while the form is hidden.
            module.toHideAfterSubmit = Ui("Form", newsletter);
            module.emailInput = Ui("EmailInput", module.toHideAfterSubmit).AddComponent<TMP_InputField>();
            TextButton("ButtonSubmit", module.toHideAfterSubmit, "Menu_Newsletter_Submit", module.OnSubmitNewsletter);
            module.toShowAfterSubmit = Text("Thanks", newsletter, "Menu_Newsletter_Thanks").gameObject;
        }

        /// <summary>The crash cutscene: the pod's lights and sparks grow, metal rattles, then a fade to black and the impact.</summary>
        internal static void BuildCutscene()
        {
            // A material with no shader is set only when no skybox exists.
            RenderSettings.skybox ??= new Material((Shader)null);
            GameObject managers = new GameObject("Managers");
            managers.tag = "Manager";
            managers.AddComponent<PlayersManager>();
            GameObject player = new GameObject("Player");
            player.tag = "Manager";
            player.AddComponent<PlayerMainController>();
            player.AddComponent<PlayerCameraShake>();
            // The camera sits on a child of the player, where GetComponentInChildren finds it.
            Ui("Camera", player).AddComponent<Camera>();

            SceneIntro sceneIntro = new GameObject("SceneIntro").AddComponent<SceneIntro>();
            sceneIntro.updateInterval = 0.2f;
            sceneIntro.sparklesValueChange = 0.5f;
            sceneIntro.skyBoxExposureChangeValue = 0.02f;
            sceneIntro.postExposureIncrease = 0.05f;
            sceneIntro.volume = new GameObject("Volume");
            // A ColorAdjustments override, the URP component that carries post exposure, is added
            // to the volume's new profile.
            sceneIntro.volume.AddComponent<Volume>().profile.components.Add(ScriptableObject.CreateInstance<ColorAdjustments>());
            sceneIntro.chanceToSoundOnThousand = 100;
            // Each list has a single element: one audio source and one particle system.
            sceneIntro.metalHitsBoxes = new List<AudioSource> { new GameObject("MetalHit").AddComponent<AudioSource>() };
            sceneIntro.lightExtorior = new GameObject("LightExterior").AddComponent<Light>();
            sceneIntro.lightExteriorChange = 0.05f;
            sceneIntro.lightInterior = new GameObject("LightInterior").AddComponent<Light>();
            sceneIntro.lightInteriorChange = -0.02f;
            sceneIntro.particles = new List<ParticleSystem> { new GameObject("Sparkles").AddComponent<ParticleSystem>() };
            sceneIntro.beforeFade = 3f;
            sceneIntro.fadeDuration = 1f;
            sceneIntro.stayFaded = 1f;
            // The overlay is a root object with no parent, built as a UI object carrying an Image.
            sceneIntro.dyingOveraly = Ui("Overlay", null).AddComponent<Image>();
            sceneIntro.impactSound = sceneIntro.gameObject.AddComponent<AudioSource>();

            // The crate stands on its own, with a Rigidbody and SceneIntroRandomShake.
            GameObject crate = new GameObject("LooseCrate");
            crate.AddComponent<Rigidbody>();
            crate.AddComponent<SceneIntroRandomShake>();
        }
    }
}

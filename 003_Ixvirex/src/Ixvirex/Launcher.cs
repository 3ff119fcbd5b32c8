/*
 * Initializes the app's core systems at launch. Start waits one second and runs Init_co, which
 * initializes the subsystems in a fixed order. Between stages it pauses a frame, loads two sprite
 * sheets from Resources, then sets up bundle preloading. Finally it logs the launch and turns off
 * screen sleep.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Ixvirex
{
    public class Launcher : MonoBehaviour
    {
        public static IEnumerator Init_co()
        {
            DebugHelper.Init();
            DebugHelper.Log("Launcher Init");

            Undead.Init();
            AppBackgroundCheck.Init();
            FabricReport.Initialize();
            AssetMan.Init();
            LogMonitor.Init();
            NativeButtonListener.Init();
            DOTween.Init();
            AudioMixerManager.Init();
            LayerManager.Init();
            GoogleAnalyticsHelper.Init();
            SystemSettings.Initialize();
            // Yields a frame between initialization stages.
            yield return null;

            SpriteSheet.LoadFromResource("SpriteSheets/Lobby");
            SpriteSheet.LoadFromResource("SpriteSheets/Shared");
            yield return null;

            BundlePreloader.Init();            
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(1.0f);
            yield return StartCoroutine(Init_co());

            // google analytics
            GoogleAnalyticsHelper.LogLauncher();

            // Keeps the device screen from dimming or sleeping.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}

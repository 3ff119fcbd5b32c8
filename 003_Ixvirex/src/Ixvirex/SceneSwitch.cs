/*
 * Changes scene by first loading an intermediate Switching scene, where caches are cleared and
 * asset bundles can be unloaded, and then loading the target scene. smSwitching serializes the
 * switches: a second request waits frame by frame until the running one has finished.
 * UnloadAssetNextSwitch sets a one-shot flag that the next switch consumes. The coroutines run
 * through Undead.StartCo, so callers can yield on the handle they get back.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex
{
    class SceneSwitch
    {
        const string c_EmptySceneName = "Switching";

        static bool smSwitching;

        static bool NeedUnload = false;

        public SceneSwitch()
        {

        }

        public static void UnloadAssetNextSwitch()
        {
            NeedUnload = true;
        }

        static public Coroutine SwitchTo(string _sceneName, string _caller = null)
        {
            // Returns to the launcher are logged to Google Analytics together with the caller
            // name.
            if (_sceneName.Equals("Launcher"))
            {
                GoogleAnalyticsHelper.LogEventThread("問題追蹤", "back to launcher", _caller);
            }

            return Undead.StartCo(svSwitchTo_co(_sceneName, _caller));
        }

        public static YieldInstruction BackToLobby(LobbyPage _page, params object[] _args)
        {
            return Undead.StartCo(BackToLobby_co(_page, _args));
        }

        private static IEnumerator BackToLobby_co(LobbyPage _page, params object[] _args)
        {
            yield return Undead.StartCo(svSwitchTo_co("Lobby2"));
            // Waits one more frame after the lobby scene has loaded before switching the lobby
            // page.
            yield return null;

            Lobby.Instance.SwitchPage(_page, _args);
        }

        static IEnumerator svSwitchTo_co(string _sceneName, string _caller = null)
        {
            // Waits while another switch is running. The flag is static, so it is shared by all
            // callers.
            while (smSwitching)
            {
                yield return null;
            }

            smSwitching = true;

            AsyncOperation emptySceneAsync = Application.LoadLevelAsync(c_EmptySceneName);
            yield return emptySceneAsync;

            DebugHelper.LogFormat("Enter empty scene, will go to {0}, need unload ? {1}", _sceneName, NeedUnload);

            AssetManUtility.ClearTextureCaching();

            if (NeedUnload)
            {
                // The flag is cleared before the loop, so it is consumed once even when LoadList
                // is null.
                NeedUnload = false;
                
                /// 僅unload已載入的
                if (GameLoading.LoadList != null)
                {
                    int count = 0;
                    var abs = GameLoading.LoadList.Dict.Values;
                    foreach (AssetMan.csBundleUnit _unit in abs)
                    {
                        if (_unit != null)
                            AssetMan.Unload(_unit.Name);

                        // Yields after units 0, 10, 20 and so on, spreading the unloads over
                        // several frames. Null entries still count toward the ten.
                        if (count++ % 10 == 0)
                            yield return null;
                    }

                    GameLoading.LoadList = null;
                }
            }

            yield return null;
            // This runs after the bundles are gone and while only the empty scene is loaded, so
            // the old scene's assets count as unused.
            yield return Resources.UnloadUnusedAssets();
            yield return null;

            AsyncOperation targetSceneAsync = Application.LoadLevelAsync(_sceneName);
            yield return targetSceneAsync;

            smSwitching = false;
        }
    }
}

/*
 * Drives BattleMessageManager with its message pool wired by hand and reads back the warnings it
 * shows. GameLogic.Instance and the pool are set while the manager's object is inactive, so its
 * startup sees them once the object is activated. Time then passes in fixed steps, and visible
 * warnings are found by their alpha and ordered by height.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.CommonUI
{
    public class BattleMessageQueueTests
    {
        static void Step(float seconds)
        {
            // One fixed step a frame, as the manager's clear timer counts fixed steps.
            for (float t = 0; t < seconds; t += Time.fixedDeltaTime) PlayerLoopDriver.Frame(Time.fixedDeltaTime);
        }

        /// <summary>Texts of the warnings on screen, top line first.</summary>
        static string[] Shown(GameObject root)
        {
            // Only fully shown warnings, with alpha above 0.99, count, so any fading in or out are
            // skipped; a higher anchored y puts a line nearer the top.
            return root.GetComponentsInChildren<BattleMessage_Warning>()
                .Where(m => LobbyRig.Get<CanvasGroup>(m, "m_RootGroup").alpha > 0.99f)
                .OrderByDescending(m => m.GetComponent<RectTransform>().anchoredPosition.y)
                .Select(m => LobbyRig.Get<Text>(m, "m_Content").text).ToArray();
        }

        [Fact]
        public void WarningsPlayInTurnTheNewestFiveStayAndAQuietSpellClearsThem()
        {
            var logic = new GameObject("GameLogic");
            // On an inactive object the added GameLogic runs no Awake; it only fills
            // GameLogic.Instance.
            logic.SetActive(false);
            GameLogic.Instance = logic.AddComponent<GameLogic>();

            var go = new GameObject("BattleMessages", typeof(RectTransform));
            go.SetActive(false);
            var manager = go.AddComponent<BattleMessageManager>();
            // PoolMan is a private nested class, built through its non-public constructor and then
            // given its samples and root.
            var pool = Activator.CreateInstance(typeof(BattleMessageManager).GetNestedType("PoolMan", BindingFlags.NonPublic), true);
            var root = new GameObject("MsgRoot", typeof(RectTransform));
            root.transform.SetParent(go.transform, false);
            var standard = LobbyRig.Part<BattleMessage>(go.transform);
            var warning = LobbyRig.Part<BattleMessage_Warning>(go.transform);
            // The samples stay inactive and serve only as the originals that shown messages come
            // from.
            standard.gameObject.SetActive(false);
            warning.gameObject.SetActive(false);
            LobbyRig.Set(pool, "m_StandardSample", standard);
            LobbyRig.Set(pool, "m_WarningSample", warning);
            LobbyRig.Set(pool, "m_MsgRoot", root);
            LobbyRig.Set(manager, "m_PoolMan", pool);
            // Activating now runs the manager's startup with everything wired, and a second of
            // steps lets it settle.
            go.SetActive(true);
            Step(1f);

            // Seven warnings are queued at once.
            for (int i = 0; i < 7; i++) manager.PlayWarning("w" + i);
            Step(12f);
            // After 12 s the two oldest, w0 and w1, are gone, and the newest five are on screen.
            Assert.Equal(new[] { "w2", "w3", "w4", "w5", "w6" }, Shown(root));

            // Five quiet seconds with nothing new clear the screen.
            Step(5f);
            Assert.Empty(Shown(root));
            UnityEngine.Object.DestroyImmediate(go);
            UnityEngine.Object.DestroyImmediate(logic);
            // Instance is reset, so later tests do not see this destroyed GameLogic.
            GameLogic.Instance = null;
        }
    }
}

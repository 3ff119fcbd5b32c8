/*
 * Builds a Lobby on an inactive object, fills in what a scene would have given it and swaps every
 * page for a counting stub, then clicks the back button to follow the page history. The lobby
 * clears shared statics when it closes, so KeepStatics saves them first and the action it returns
 * restores them last. The audio manager and the Localization instance are made only if absent, and
 * an audio manager made here is torn down again at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.CommonUI
{
    public class LobbyPageTests
    {
        sealed class Page : PanelEx
        {
            /// <summary>
            /// It only counts how often the lobby shows or hides it.
            /// </summary>
            public int Shows, Hides;
            public override void Show(params object[] args) { Shows++; }
            public override void Hide() { Hides++; }
        }

        /// <summary>The chat overlay is a screen of its own; here it stays closed.</summary>
        sealed class ClosedChat : Ixvirex.UI.Lobby.Chat.ChatPanel
        {
            /// <summary>
            /// Every hook is empty, so none of the real panel's startup, teardown, showing or
            /// hiding runs.
            /// </summary>
            protected override void Awake() { }
            protected override void Start() { }
            protected override void OnDestroy() { }
            public override void Show(params object[] args) { }
            public override void Hide() { }
        }

        /// <summary>
        /// The lobby clears the back keys, the lobby events and every page tweener when it closes;
        /// those of the tests before this one come back afterwards.
        /// </summary>
        static Action KeepStatics()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Collects every static delegate field on LobbyEventDispatcher, public or not, along
            // with its current value.
            var events = typeof(LobbyEventDispatcher).GetFields(statics).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)).ToArray();
            var handlers = events.Select(f => f.GetValue(null)).ToArray();
            var back = typeof(GlobalBack).GetField("listenerList", statics);
            // Keeps a copy of the back-key list, because the lobby clears the list itself.
            var backKeys = new List<Action>((List<Action>)back.GetValue(null));
            var tweeners = (IList)typeof(PageTweenerBase).GetField("TweenerLists", statics).GetValue(null);
            var others = tweeners.Cast<object>().ToList();
            // The tweener list is emptied for this fact, and the earlier entries are appended
            // again on restore after whatever the lobby left.
            tweeners.Clear();
            return () =>
            {
                for (int i = 0; i < events.Length; i++) events[i].SetValue(null, handlers[i]);
                // The saved copy replaces the list object itself, not only its contents.
                back.SetValue(null, backKeys);
                foreach (var t in others) tweeners.Add(t);
            };
        }

        /// <summary>Blank placeholders for what the scene would have set, a few levels down.</summary>
        static void FillTree(Component c, int depth)
        {
            // Fills c first. Then, while depth is above 0, it walks c's declared instance fields
            // class by class up to MonoBehaviour and recurses into each referenced component from
            // outside Component's own assembly, so engine parts such as Image are skipped. Depth 1
            // reaches the lobby's direct sub-components.
            PlaceholderFill.Fill(c);
            if (depth == 0) return;
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is Component child && child.GetType().Assembly != typeof(Component).Assembly)
                        FillTree(child, depth - 1);
        }

        [Fact]
        public void PagesSwitchAndTheBackButtonLeadsBack()
        {
            // Saved before anything touches the lobby and restored at the very end.
            Action restore = KeepStatics();
            Undead.Init();
            // The lobby plays its music through the audio manager the start makes once; one made
            // here is taken down again at the end, so a later start makes its own.
            var audioInited = typeof(AudioMixerManager).GetField("Inited", BindingFlags.NonPublic | BindingFlags.Static);
            // An audio manager that already exists is left as it is and not torn down.
            bool ownAudio = !AudioMixerManager.IsExists;
            if (ownAudio)
            {
                // Inited is cleared before Init and again after teardown, so the flag never stands
                // for a manager that is gone.
                audioInited.SetValue(null, false);
                AudioMixerManager.Init();
            }
            var language = typeof(Localization).GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static);
            // A Localization is made through its non-public constructor only when there is none.
            if (language.GetValue(null) == null)
                language.SetValue(null, Activator.CreateInstance(typeof(Localization), true));

            var go = new GameObject("Lobby", typeof(RectTransform));
            // Kept inactive while its fields are set, so the lobby's Awake and OnEnable see them
            // on activation.
            go.SetActive(false);
            var lobby = go.AddComponent<Ixvirex.Lobby>();
            LobbyRig.Set(lobby, "m_ChatPanel", new GameObject("chat").AddComponent<ClosedChat>());
            // Depth 1 covers the lobby and the components it references directly.
            FillTree(lobby, 1);
            // The top bar gets real UI parts in place of blanks.
            LobbyRig.Set(lobby, "m_TopInfo", new TopInfoPanel
            {
                EnergyInfoPanel = LobbyRig.Part<EnergyInfoPanel>(go.transform),
                MoneyInfoPanel = LobbyRig.Part<MoneyInfoPanel>(go.transform),
                TopInfoBG = LobbyRig.Part<Image>(go.transform),
                TitleText = LobbyRig.Part<Text>(go.transform),
                DescriptionText = LobbyRig.Part<Text>(go.transform),
            });
            var back = LobbyRig.Get<Button>(lobby, "m_BackButton");
            // The back button's object gets an Image.
            back.gameObject.AddComponent<Image>();
            // One page per value up to the highest LobbyPage, so every page index has a stub.
            int count = Enum.GetValues(typeof(LobbyPage)).Cast<int>().Max() + 1;
            var pages = new PanelEx[count];
            for (int i = 0; i < count; i++)
                pages[i] = new GameObject("page" + i).AddComponent<Page>();
            LobbyRig.Set(lobby, "m_Pages", pages);
            go.SetActive(true);
            // One frame runs the lobby's start.
            PlayerLoopDriver.Frame(0.05f);
            Func<LobbyPage, Page> page = p => (Page)pages[(int)p];

            lobby.SwitchPage(LobbyPage.News);
            // The lobby opens on Main, so switching to News hides Main once and shows News once.
            Assert.Equal(1, page(LobbyPage.Main).Hides);
            Assert.Equal(1, page(LobbyPage.News).Shows);
            // Back from News returns to Main and hides News.
            back.onClick.Invoke();
            Assert.Equal(LobbyPage.Main, lobby.currentPage);
            Assert.Equal(1, page(LobbyPage.News).Hides);

            // The chapter page goes back to where it was entered from; a replaced back action runs
            // once instead.
            lobby.SwitchPage(LobbyPage.MultiPlayGame);
            lobby.SwitchPage(LobbyPage.SinglePlayChapter);
            int replaced = 0;
            lobby.ReplacePageBackAction(LobbyPage.SinglePlayChapter, () => replaced++);
            back.onClick.Invoke();
            Assert.Equal(1, replaced);
            Assert.Equal(LobbyPage.SinglePlayChapter, lobby.currentPage);
            // The replacement is spent, so the next back leaves the chapter for MultiPlayGame, the
            // page it was entered from.
            back.onClick.Invoke();
            Assert.Equal(LobbyPage.MultiPlayGame, lobby.currentPage);
            // Back from MultiPlayGame leads to GameMode, not Main.
            back.onClick.Invoke();
            Assert.Equal(LobbyPage.GameMode, lobby.currentPage);

            UnityEngine.Object.DestroyImmediate(go);
            // The pages and the chat panel live on their own objects outside the lobby, so each is
            // destroyed separately.
            foreach (var p in pages) UnityEngine.Object.DestroyImmediate(p.gameObject);
            UnityEngine.Object.DestroyImmediate(LobbyRig.Get<Component>(lobby, "m_ChatPanel").gameObject);
            // The statics come back after the lobby's teardown has cleared them.
            restore();
            if (ownAudio)
            {
                UnityEngine.Object.DestroyImmediate(AudioMixerManager.Instance.gameObject);
                // The static Instance is set to null by reflection, so a later start finds no
                // manager.
                typeof(AudioMixerManager).GetProperty("Instance").SetValue(null, null);
                audioInited.SetValue(null, false);
            }
        }
    }
}

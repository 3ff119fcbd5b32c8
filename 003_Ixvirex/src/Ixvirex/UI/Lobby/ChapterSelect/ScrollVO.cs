/*
 * Adds no members to ScrolledBaseData; it gives that base its own component menu entry.
 */
using Ixvirex.UI.DynamicSizeScroller;
using UnityEngine;

namespace Ixvirex.UI.Lobby.ChapterSelect {
    [AddComponentMenu("GunsRush/UI/Lobby/Game/SinglePlay/ChapterSelect/ScrollVO")]
    public class ScrollVO : ScrolledBaseData {

    }
}

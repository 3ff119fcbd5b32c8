/*
 * A game UI message pairs a Kill or Assist type with a count and a headshot flag.
 */
namespace Ixvirex.UI.Game {

    public enum MsgType {
        Kill,
        Assist
    }

    public struct UIMessage {
        public MsgType Type;
        public int Count;
        public bool HeadShot;
    }
}

/*
 * Maps a GameMode to the IModeLogic component that drives it, creating that component on its own
 * child GameObject under the given parent.
 */
namespace Ixvirex
{
    internal class LogicFactory
    {
        public static IModeLogic CreateByMode(GameMode _mode, UnityEngine.Transform _parent) {
            // Assault and DoA share MultiPlay. Any mode without a case logs a warning and falls
            // back to MockModeLogic, so callers always get a logic object.
            switch (_mode) {
                case GameMode.Assault:
                case GameMode.DoA:
                    return CreateLogic<MultiPlay>(_mode, _parent);
                case GameMode.Single:
                    return CreateLogic<SinglePlay>(_mode, _parent);
                case GameMode.Tutorial:
                    return CreateLogic<TutorialStageMain>(_mode, _parent);
                case GameMode.Occupy:
                    return CreateLogic<OccupyMode>(_mode, _parent);
                case GameMode.Escort:
                    return CreateLogic<EscortMode>(_mode, _parent);
                case GameMode.DeathMatch:
                    return CreateLogic<DeathMatchMode>(_mode, _parent);
            }
            DebugHelper.LogWarningFormat("沒有對應的模式邏輯 : {0}", _mode);
            return CreateLogic<MockModeLogic>(_mode, _parent);
        }

        private static IModeLogic CreateLogic<T>(GameMode _mode, UnityEngine.Transform _parent) where T : UnityEngine.MonoBehaviour, IModeLogic {
            // Example: Occupy under GameLogic's transform yields a child named "game logic -
            // Occupy" carrying an OccupyMode component.
            UnityEngine.GameObject logicGo = new UnityEngine.GameObject(string.Format("game logic - {0}", _mode));
            logicGo.transform.SetParent(_parent);
            IModeLogic logic = logicGo.AddComponent<T>();
            return logic;
        }
    }
}

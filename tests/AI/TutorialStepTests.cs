using Ixvirex;
using Ixvirex.Tutorials;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.AI
{
    /// <summary>How far the player got in the tutorial, saved at its checkpoints.</summary>
    [Collection("Engine")]
    public class TutorialStepTests
    {
        [Fact]
        public void CheckpointsAdvanceTheSavedStepWhileOffline()
        {
            ClientData.Instance.UserData.tutorial = 0;
            string cacheKey = PrefsKey.GetKeyWithAccount("playerpref_temp_step_for_server");

            CheckpointModel.Record(TutorialStep.Game_Move_Tip);
            Assert.Equal(0, ClientData.Instance.UserData.tutorial);

            // The last dialogue of the battle tutorial is checkpoint 2, kept for the server too.
            CheckpointModel.Record(TutorialStep.Game_Dialogue_3);
            Assert.Equal(2, ClientData.Instance.UserData.tutorial);
            Assert.Equal(2, PlayerPrefs.GetInt(cacheKey));

            CheckpointModel.Record(TutorialStep.Lobby_Final_Step);
            Assert.Equal(4, ClientData.Instance.UserData.tutorial);
            Assert.Equal(4, PlayerPrefs.GetInt(cacheKey));
        }

        [Fact]
        public void LobbyTutorialRestartsAtRegisteringANameWhenThePlayerHasNone()
        {
            ClientData.Instance.UserData.name = string.Empty;
            Assert.Equal(TutorialStep.Lobby_Register_Name, CheckpointModel.GetRestoredStep(TutorialStep.Lobby_Mission));
        }
    }
}

/*
 * Tutorial step ids fall in ranges: in-game steps fill 0 to 19, lobby steps 201 to 237, final
 * steps 300 to 302 and beginner-guide steps 900 to 904. Several members reset the count, so
 * declaration order differs from numeric order.
 */
namespace Ixvirex {
    public enum TutorialStep {
        None,

        // In game tutorial
        Game_Dialogue_1,
        Game_Move_Tip,
        Game_MoveToLocation_1,
        Game_Crouch_Tip,
        Game_Shoot_Tip_1,
        Game_Cross_Tip,
        Game_MoveToLocation_2,
        Game_Shoot_Tip_2,
        /// <summary>
        /// Set to 17, which makes the next two 18 and 19 before the count restarts at 9.
        /// </summary>
        Game_MoveToLocation_4 = 17,
        Game_AgainstWall_Tip,
        Game_Shoot_Tip_4,
        /// <summary>
        /// Restarts at 9, so the run ends at Game_Dialogue_3 with 16, meeting the 17 above without
        /// reusing a value.
        /// </summary>
        Game_Skill_Radar_Tip = 9,
        Game_MoveToLocation_3,
        Game_Skill_GroundHit_Tip,
        Game_Skill_PoisonGrenade_Tip,
        Game_Shoot_Tip_3,
        Game_Dialogue_2,
        Game_Register_Name,
        Game_Dialogue_3,

        /// <summary>
        /// These lobby steps interleave with the block below; together they fill 201 to 237 with no
        /// value repeated.
        /// </summary>
        Lobby_Register_Name = 201,
        Lobby_DailyLogin = 232,
        Lobby_Dialogue_1 = 202,
        Lobby_Mission = 227,
        Lobby_Mission_Achievement = 228,
        Lobby_Mission_RedirectToMultiPlay = 229,
        Lobby_MultiPlay_Members_Intro = 233,
        Lobby_MultiPlay_Members = 226,
        Lobby_MultiPlay_Members_Back = 230,
        Lobby_Dialogue_After_First_PvP = 234,
        Lobby_StartGame2 = 223,
        Lobby_GameMode_Dialogue = 235,
        Lobby_MultiPlay_PvP = 225,
        Lobby_MultiPlay_Assault = 237,

        Review_Final_Step = 300,
        Aborted_From_Server_Final_Step,
        Lobby_Final_Step,

        BeginnerGuide_Store_GoTo_LuckyBag = 900,
        BeginnerGuide_Store_Get_FreeChest = 901,
        BeginnerGuide_Back = 902,
        BeginnerGuide_Mission_GoTo_Achievement = 903,
        BeginnerGuide_Mission_Get_Achievement_Reward = 904,

        // Lobby tutorial
        Lobby_StartGame = 203,
        Lobby_GameMode_SinglePlay,
        Lobby_SinglePlay_RoleSelect,
        Lobby_SinglePlay_ChapterSelect_StartGame,
        Lobby_SinglePlay_WaitingForStart = 220,
        Lobby_SinglePlay_EndGame,
        Lobby_Dialogue_2 = 207,
        Lobby_Members,
        Lobby_Members_Aresnal,
        Lobby_Members_Aresnal_Weapon,
        Lobby_Members_Aresnal_Weapon_Upgrade,
        Lobby_Members_Aresnal_Weapon_Back,
        Lobby_Members_Aresnal_Accessory,
        Lobby_Members_Aresnal_Accessory_Upgrade,
        Lobby_Members_Aresnal_Accessory_Back,
        Lobby_Dialogue_3,
        Lobby_Store,
        Lobby_Store_Main,
        Lobby_Store_LuckyBag = 222,
        Lobby_Store_LuckyBagReward = 231,
        Lobby_Store_Back = 219,
        Lobby_GameMode_WaitForSelect = 224,
        Lobby_GameMode_Back = 236
    }
}

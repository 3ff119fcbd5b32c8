/*
 * Resolves named physics layers into static fields for the rest of the game: layer indices,
 * single-layer bit masks, and combined masks for queries. Init must run before any field is read.
 * Inside it, masks have to be built before groups, because each group is ORed from the single
 * masks, and without them every group would be zero. Names are looked up with
 * LayerMask.NameToLayer, so each layer has to exist in the project's layer settings.
 */
using UnityEngine;

public static class LayerManager {

    /// <summary>
    /// Indices run from 0 to 31, or are -1 when the project has no layer of that name.
    /// </summary>
    public static int DefauleLayerValue;
    public static int PlayerLayerValue;
    public static int EnemyLayerValue;
    public static int PlayerBulletLayerValue;
    public static int EnemyBulletLayerValue;
    public static int FieldItemLayerValue;
    public static int TransparentLayerValue;
    public static int ZoneLayerValue;
    public static int SkillItemLayerValue;
    public static int BlockAttackLayerValue;
    public static int BlockBodyLayerValue;
    public static int ItemLayerValue;
    public static int CommonBulletLayerValue;
    public static int UchihaObitoLayerValue;
    public static int PlayerSkillItemLayerValue;
    public static int EnemySkillItemLayerValue;
    public static int RagdollLayerValue;

    //可與任何Layer碰撞
    public static LayerMask EverythingLayer;

    /// <summary>
    /// Zero mask, so a query using it matches no layer.
    /// </summary>
    public static LayerMask NothingLayer;

    //Layer遮罩
    public static LayerMask DefaultLayer;
    public static LayerMask PlayerLayer;
    public static LayerMask PlayerBulletLayer;
    public static LayerMask EnemyLayer;
    public static LayerMask EnemyBulletLayer;
    public static LayerMask ZoneLayer;
    public static LayerMask FieldItemLayer;
    public static LayerMask SkillItemLayer;
    public static LayerMask BlockAttackLayer;
    public static LayerMask BlockBodyLayer;
    public static LayerMask ItemLayer;
    public static LayerMask CommonBulletLayer;
    public static LayerMask UchihaObitoLayer;
    public static LayerMask PlayerSkillItemLayer;
    public static LayerMask EnemySkillItemLayer;
    public static LayerMask RagdollLayer;

    //初始化群組碰撞
    public static LayerMask CameraObstacleLayer;
    /// <summary>
    /// Includes enemies and enemy skill items, but no player, player bullet or player skill item
    /// layer.
    /// </summary>
    public static LayerMask AttackHitLayer;
    /// <summary>
    /// Unlike AttackHitLayer, includes both Player and Enemy and leaves out both skill-item sides.
    /// </summary>
    public static LayerMask BotAttackHitLayer;
    public static LayerMask BotSearchLayer;
    public static LayerMask BotSearchLayerForTeam1;
    public static LayerMask BotSearchLayerForTeam2;
    public static LayerMask MonsterAttackHitLayer;

    public static LayerMask ObstacleLayer;

    public static LayerMask SkillObstacleLayer;

    public static LayerMask RoleCanStandLayer;

    public static LayerMask LaserBeamLayer;

    /// <summary>
    /// Calling Init again recomputes every field from the current layer names.
    /// </summary>
    public static void Init()
    {
        Init_LayerValue();
        Init_Mask();
        Init_Group();
    }

    static void Init_LayerValue()
    {
        DefauleLayerValue = LayerMask.NameToLayer("Default");
        PlayerLayerValue = LayerMask.NameToLayer("Player");
        EnemyLayerValue = LayerMask.NameToLayer("Enemy");
        PlayerBulletLayerValue = LayerMask.NameToLayer("PlayerBullet");
        EnemyBulletLayerValue = LayerMask.NameToLayer("EnemyBullet");
        FieldItemLayerValue = LayerMask.NameToLayer("FieldItem");
        TransparentLayerValue = LayerMask.NameToLayer("TransparentFX");
        ZoneLayerValue = LayerMask.NameToLayer("Zone");
        SkillItemLayerValue = LayerMask.NameToLayer("SkillItem");
        BlockAttackLayerValue = LayerMask.NameToLayer("BlockAttack");
        BlockBodyLayerValue = LayerMask.NameToLayer("BlockBody");
        ItemLayerValue = LayerMask.NameToLayer("Item");
        CommonBulletLayerValue = LayerMask.NameToLayer("CommonBullet");
        UchihaObitoLayerValue = LayerMask.NameToLayer("UchihaObito");
        PlayerSkillItemLayerValue = LayerMask.NameToLayer("PlayerSkillItem");
        EnemySkillItemLayerValue = LayerMask.NameToLayer("EnemySkillItem");
        RagdollLayerValue = LayerMask.NameToLayer("Ragdoll");
    }

    static void Init_Mask()
    {
        // -1 has all 32 bits set, so every layer is included.
        EverythingLayer = -1;
        NothingLayer = 0;
        // A name with no layer gives index -1, and C# uses only the low five bits of a shift
        // count, so the mask becomes bit 31 instead of empty.
        DefaultLayer = 1 << LayerMask.NameToLayer("Default");
        PlayerLayer = 1 << LayerMask.NameToLayer("Player");
        PlayerBulletLayer = 1 << LayerMask.NameToLayer("PlayerBullet");
        EnemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        EnemyBulletLayer = 1 << LayerMask.NameToLayer("EnemyBullet");
        ZoneLayer = 1 << LayerMask.NameToLayer("Zone");
        FieldItemLayer = 1 << LayerMask.NameToLayer("FieldItem");
        SkillItemLayer = 1 << LayerMask.NameToLayer("SkillItem");
        BlockAttackLayer = 1 << LayerMask.NameToLayer("BlockAttack");
        BlockBodyLayer = 1 << LayerMask.NameToLayer("BlockBody");
        ItemLayer = 1 << LayerMask.NameToLayer("Item");
        CommonBulletLayer = 1 << LayerMask.NameToLayer("CommonBullet");
        UchihaObitoLayer = 1 << LayerMask.NameToLayer("UchihaObito");
        PlayerSkillItemLayer = 1 << LayerMask.NameToLayer("PlayerSkillItem");
        EnemySkillItemLayer = 1 << LayerMask.NameToLayer("EnemySkillItem");
        RagdollLayer = 1 << LayerMask.NameToLayer("Ragdoll");
    }

    static void Init_Group()
    {
        // The static world plus field items and the skill items of either side; characters and
        // bullets are left out.
        CameraObstacleLayer = DefaultLayer |
                              FieldItemLayer |
                              SkillItemLayer |
                              PlayerSkillItemLayer |
                              EnemySkillItemLayer;

        AttackHitLayer = DefaultLayer |
                         EnemyLayer |
                         FieldItemLayer |
                         SkillItemLayer |
                         EnemySkillItemLayer |
                         BlockAttackLayer;

        BotAttackHitLayer = DefaultLayer |
                            PlayerLayer |
                            EnemyLayer |
                            FieldItemLayer |
                            SkillItemLayer |
                            BlockAttackLayer;

        // BotSearchLayer covers both Player and Enemy. The team variants each keep only one side
        // and add BlockBody; for example, team 1 sees Enemy but not Player.
        BotSearchLayer = DefaultLayer |
                         PlayerLayer |
                         EnemyLayer |
                         BlockAttackLayer;

        BotSearchLayerForTeam1 = DefaultLayer |
                                 EnemyLayer |
                                 BlockAttackLayer |
                                 BlockBodyLayer;

        BotSearchLayerForTeam2 = DefaultLayer |
                                 PlayerLayer |
                                 BlockAttackLayer |
                                 BlockBodyLayer;

        // The enemy-side counterpart of attack hits: it adds Player and PlayerBullet and omits
        // Enemy.
        MonsterAttackHitLayer = DefaultLayer |
                                PlayerLayer |
                                PlayerBulletLayer |
                                FieldItemLayer |
                                SkillItemLayer |
                                BlockAttackLayer;

        // BlockBody is part of this mask but not of SkillObstacleLayer, so skill queries using the
        // latter ignore that layer.
        ObstacleLayer = DefaultLayer |
                        BlockBodyLayer |
                        BlockAttackLayer;

        SkillObstacleLayer = DefaultLayer |
                             BlockAttackLayer;


        // Built from CameraObstacleLayer, so it has to come after it; adds Enemy and BlockBody.
        RoleCanStandLayer = CameraObstacleLayer |
                            EnemyLayer |
                            BlockBodyLayer;

        // The same five layers as CameraObstacleLayer, kept in a separate field.
        LaserBeamLayer = DefaultLayer | 
                              FieldItemLayer |
                              SkillItemLayer |
                              PlayerSkillItemLayer |
                              EnemySkillItemLayer;
    }
}

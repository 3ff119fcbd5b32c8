/*
 * Runs a capture point. Init scales the model's `White`, `Blue` and `Red` children uniformly by
 * the radius and takes the model's Animator. Active switches the animator to blue when the given
 * team is the local player's team and to red for any other team. Team 0 is ignored, and Active
 * only warns if the point was never initialized.
 */
using UnityEngine;

/// <summary>
/// World/OccupyPointManager/OccupyPoint
/// </summary>
public class OccupyPoint : Ixvirex.ModePoint
{
    #region 非公開成員
    [SerializeField]
    float m_Radius = 5;

    Animator mAnimtor;
    #endregion

    #region 共用屬性
    public float Radius
    {
        get { return this.m_Radius; }
    }
    #endregion

    #region ModePoint 實作
    public override void Init(params object[] args)
    {
        // Any exception during setup is logged by the catch below rather than propagated.
        try
        {
            Transform model = transform.GetChild(0);
            if (model != null)
            {
                SetupSymbolObject(model, "White");
                SetupSymbolObject(model, "Blue");
                SetupSymbolObject(model, "Red");

                mAnimtor = model.GetComponent<Animator>();
            }

            this.Inited = true;
        }
        catch
        {
            DebugHelper.LogErrorFormat("佔領點物件初始化失敗 , ID: {0}", ID);
        }
    }
    #endregion

    #region 私有函式
    void SetupSymbolObject(Transform _root, string _symbol)
    {
        Transform symbol = _root.FindChild(_symbol);
        if (symbol != null)
        {
            // Example: a radius of 5 gives a scale of (5, 5, 5). Missing children are skipped.
            symbol.localScale = new Vector3(m_Radius, m_Radius, m_Radius);
        }
    }
    #endregion

    #region 共用函式
    public void Active(int _teamID)
    {
        // Team 0 leaves the current colour unchanged.
        if (_teamID == 0)
        {
            return;
        }

        if (!this.Inited)
        {
            DebugHelper.LogWarningFormat("佔領點 {0} 尚未初始化", ID);
            return;
        }

        // Exactly one of the two animator bools is true after either branch.
        if (_teamID == Ixvirex.CharacterStatus.MyTeam)
        {
            mAnimtor.SetBool("Blue", true);
            mAnimtor.SetBool("Red", false);
        }
        else
        {
            mAnimtor.SetBool("Blue", false);
            mAnimtor.SetBool("Red", true);
        }
    }
    #endregion
}

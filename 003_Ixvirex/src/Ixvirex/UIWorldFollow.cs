/*
 * Keeps a UI element over a world object. Each frame, Update converts the object's position plus
 * an offset into canvas coordinates. It then hides the element by moving it far off screen when
 * the target is behind the main camera or blocked, and it can shrink the element with distance.
 * The public setters choose the targets, offset, scaling and occlusion layers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
  public class UIWorldFollow : MonoBehaviour
  {
    [SerializeField]
    protected RectTransform m_CanvasRectTrans;

    protected Transform mFollowTrans;// 要跟随的位置
    protected RectTransform mRectTrans;
    protected Transform mTargetTrans;
    protected Vector3 mPosOffset = Vector3.zero;
    protected LayerMask mObstacleLayer = LayerManager.ObstacleLayer;
    float mMinSize = 1f;
    float mMinDistance = 15f;

    /// <summary>
    /// Hiding moves the element here instead of deactivating it, so Update keeps running.
    /// </summary>
    Vector3 mOutScreenPos = new Vector3(10000f, 10000f, 0);
    protected Transform mWatchTrans//要监听的位置
    {
      get
      {
        if (CameraControlManager.Instance == null)
        {
          return null;
        }
        return CameraControlManager.Instance.MainCamTrans;
      }
    }

    public virtual void SetFollowTrans(Transform _trans)
    {
      mFollowTrans = _trans;
      if (_trans == null)
      {
        mRectTrans.anchoredPosition3D = mOutScreenPos;
      }
    }

    public void SetOffset(Vector3 _offset)
    {
      mPosOffset = _offset;
    }

    public void SetDistanceScale(Transform _targetTrans, float _minSize, float _minSizeDis)
    {
      mTargetTrans = _targetTrans;
      mMinSize = _minSize;
      mMinDistance = _minSizeDis;
    }

    public void SetObstacleLayer(LayerMask _layer)
    {
      mObstacleLayer = _layer;
    }

    protected virtual void Awake()
    {
      if (m_CanvasRectTrans == null)
      {
        m_CanvasRectTrans = UIManager.Instance.Canvas2.GetComponent<RectTransform>();
      }
      mRectTrans = gameObject.GetComponent<RectTransform>();

      if (mFollowTrans == null)
      {
        mRectTrans.anchoredPosition3D = mOutScreenPos;
      }
    }

    protected virtual void Update()
    {
      if (mFollowTrans == null)
      {
        return;
      }
      Vector2 anchorPos = Tools.WorldToCanvasPos(m_CanvasRectTrans, mFollowTrans.position + mPosOffset);
      mRectTrans.anchoredPosition3D = new Vector3(anchorPos.x, anchorPos.y, 0);
      if (mWatchTrans == null)
      {
        return;
      }
      Transform checkTrans = mTargetTrans == null ? mFollowTrans : mTargetTrans;
      if (checkTrans == null)
      {
        return;
      }
      // The direction vector is not normalized, so this test is in world units: the target must
      // lie at least 0.15 units ahead along the camera's forward axis.
      if (Vector3.Dot(mWatchTrans.forward, checkTrans.position - mWatchTrans.position) < 0.15 || Physics.Linecast(mWatchTrans.position, checkTrans.position, mObstacleLayer))
      {
        mRectTrans.anchoredPosition3D = mOutScreenPos;
        return;
      }
      if (mMinSize != 1)
      {
        float dis = Vector3.Distance(mWatchTrans.position, checkTrans.position);
        // With mMinDistance 15 and mMinSize 0.5, a distance of 3 gives 0.8, a distance of 10 gives
        // 0.33, clamped to 0.5, and a distance of 0 gives 1.
        float scale = (mMinDistance - dis) / mMinDistance;
        scale = Mathf.Clamp(scale, mMinSize, 1f);
        mRectTrans.localScale = new Vector3(scale, scale, 0);
      }
    }
  }
}

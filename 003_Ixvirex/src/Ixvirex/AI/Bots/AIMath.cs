/*
 * Tilts a bot's aim up or down by an angle that grows with the squared distance to a target point.
 * The angle is capped at a maximum once the target is at or beyond a given range.
 */
using UnityEngine;

namespace Ixvirex.AI.Bots
{
    public class AIMath
    {
        public static Quaternion GetRotation(Transform _mainTrans, Transform _headTrans, Vector3 _toPt, float _maxRange, float _maxAngle)
        {
            float dis = (_headTrans.position - _toPt).sqrMagnitude;         //計算到角色距離

            float angle = GetElevationAngle(dis, _maxRange * _maxRange, _maxAngle);

            Vector3 rot = _mainTrans.rotation.eulerAngles;
            rot.x -= angle;

            return Quaternion.Euler(rot);
        }

        public static float GetElevationAngle(float _dis, float _maxRange, float _maxAngle)
        {
            if (_dis >= _maxRange)
            {
                return _maxAngle;
            }
            else if (_maxRange <= 0f)
            {
                return 0;
            }
            else
            {
                // The angle grows linearly with squared distance, so half the range gives a
                // quarter of the angle. With _maxRange 100 (range 10) and _maxAngle 20, _dis 25 (5
                // units) gives 20 / 100 * 25 = 5 degrees.
                return (_maxAngle / _maxRange) * _dis;
            }
        }
    }
}

/*
 * Decides whether the bot may fire its ground-hit skill. OnUpdate first checks the horizontal
 * distance from the main transform to CurrentAimPoint against the squared MinRange and MaxRange.
 * Only inside that band does it probe for space. HasEnoughFrontSpace casts one forward ray from a
 * point offset by BotMain.SkillDetectPoint. HasEnoughSpace casts backward rays from the body, main
 * and head transforms. Any ray hit, or a distance outside the band, gives Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Ace專用")]
    [TaskDescription("是否發動Ace技能")]
    public class GroundHitTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;
        public SharedTransform MyBodyTrans;

        public SharedVector3 CurrentAimPoint;
        public SharedFloat MaxRange;
        public SharedFloat MinRange;

        public SharedFloat FrontLength;
        public SharedFloat BackLength;

        public override TaskStatus OnUpdate()
        {
            Transform tr = MyMainTrans.Value;
            // The aim point is a copy, and its height is set to the bot's own, so only the
            // horizontal gap is measured.
            Vector3 pt = CurrentAimPoint.Value;

            //排除高度...
            pt.y = tr.position.y;

            //距離 (使用 sqrMagnitude 算速度會快一些)
            float range = (tr.position - pt).sqrMagnitude;
            // The limits are squared so they can be compared with sqrMagnitude directly. For
            // example, MinRange 2 and MaxRange 5 give 4 and 25, and an aim point 3 units away
            // gives 9, which passes.
            float maxRange = MaxRange.Value * MaxRange.Value;
            float minRange = MinRange.Value * MinRange.Value;
            if (range >= minRange && range <= maxRange)
            {
                //在安全距離之內...
                LayerMask frontLayer = LayerManager.BotAttackHitLayer | LayerManager.ObstacleLayer;
                LayerMask backLayer = LayerManager.ObstacleLayer;

                // Because of the && short-circuit, the three backward rays are cast only when the
                // front is clear. The front layer also includes BotAttackHitLayer, so a bot
                // standing ahead blocks the skill as well as an obstacle does.
                if (this.HasEnoughFrontSpace(FrontLength.Value, frontLayer) == true
                    && this.HasEnoughSpace(-tr.forward, BackLength.Value, backLayer) == true)
                {
                    //可以發動
                    return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }

        private bool HasEnoughFrontSpace(float _range, LayerMask _layer)
        {
            Vector3 direction = MyMainTrans.Value.forward;
            // The ray starts at the main position plus BotMain.SkillDetectPoint and runs along the
            // bot's forward for _range.
            Ray ray = new Ray(MyMainTrans.Value.position + BotMain.SkillDetectPoint, direction);

            if (Physics.Raycast(ray, _range, _layer))
            {
                //前方有位置,前方沒空間
                return false;
            }

            return true;
        }

        private bool HasEnoughSpace(Vector3 _direction, float _range, LayerMask _layer)
        {
            //腳下位置
            RaycastHit hit;
            // Rays are cast at three heights (body, main, head) in the same direction and range. A
            // hit at any height returns false, so the space is free only if all three rays reach
            // _range without touching the layer.
            if (Physics.Raycast(this.MyBodyTrans.Value.position, _direction, out hit, _range, _layer))
            {
                //有位置,沒空間
                return false;
            }

            if (Physics.Raycast(this.MyMainTrans.Value.position, _direction, out hit, _range, _layer))
            {
                //有位置,沒空間
                return false;
            }

            if (Physics.Raycast(this.MyHeadTrans.Value.position, _direction, out hit, _range, _layer))
            {
                //有位置,沒空間
                return false;
            }

            return true;
        }
    }
}

/*
 * Plays a punch effect that starts as a swirl held in the caster's right hand and becomes a trail
 * after one second. SetData publishes the explode effect name to Skill_InvinciblePunch through a
 * static field. It then resets the animator, sets the switch time and timer, and snaps to the
 * hand. Switch runs each Update: it follows the hand while the timer counts up, then swaps the
 * swirl for the trail once.
 */
namespace Ixvirex
{
    using UnityEngine;

    /// <summary>
    /// swirl becomes trail skill item
    /// </summary>
    public class SkillItem_InvinciblePunch : SkillItemBase
    {

        #region Private Fields
        [SerializeField]
        private GameObject trail;
        [SerializeField]
        private GameObject swirl;
        [SerializeField]
        private string explodeEffName;
        #endregion Private Fields

        /// <summary>
        /// Seconds before the swirl turns into the trail; SetData sets it to 1.
        /// </summary>
        private float switchTime;

        /// <summary>
        /// Elapsed time while following the hand; -1 marks the switch as done.
        /// </summary>
        [SerializeField] private float timer;

        #region Public Methods
        public GameObject Trail()
        {
            return trail;
        }

        protected override void Update()
        {
            base.Update();

            Switch();
        }

        #endregion Public Methods

        #region Private Methods

        private float Switch()
        {

            // A negative timer means the trail is already showing, so nothing more happens.
            if (timer < 0) return 0f;


            if (timer <= switchTime)
            {
                if (CharacterStatus.IsExists)
                {
                    var oper = CharacterStatus.Instance.GetPlayerOperator(UserID);
                    if (oper != null)
                    {
                        transform.position = oper.RightHandPt.position;
                    }
                }
                
                // For example, at 60 frames per second the timer passes 1 after about 61 frames,
                // and the next call switches.
                return timer += Time.deltaTime;
            }
            else if (timer > switchTime)
            {

                swirl.gameObject.SetActive(false);
                trail.gameObject.SetActive(true);
                Animator ani = GetComponent<Animator>();

                if (ani != null)
                {
                    ani.Play("Trail");
                }

                // Setting -1 makes the switch happen exactly once per SetData.
                return timer = -1f;

            }

            return 0f;
        }

        #endregion Private Methods

        public override void SetData(int _userID, int _skItemID, string _skillID,
                                     float _lifeTime, Skillbase _linkSkill, int _weaponIndex,
                                     bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            // Writes into a static, so it holds the value from whichever item was set up last.
            Skill_InvinciblePunch.explodeEffName = explodeEffName;
            GetComponent<Animator>().Play("Empty");
            mDespawnDelayTime = 0.5f;
            timer             = 0;
            switchTime        = 1f;
            trail.gameObject.SetActive(false);
            swirl.gameObject.SetActive(true);
            // Assumes the caster's operator exists; a null result would throw on the next line.
            CharacterOperator oper     = CharacterStatus.Instance.GetPlayerOperator(UserID);
            transform.position = oper.RightHandPt.position;
        }
    }
}

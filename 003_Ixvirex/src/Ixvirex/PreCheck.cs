/*
 * Checks a player resource or stage state before an action, and on failure shows the matching
 * error popup through ErrorHandler. Each public check method builds a private CheckUnit subclass
 * and starts its Check coroutine at once. Check_co asks IsEnough and either finishes with no error
 * or shows ErrorHandler.ShowError, waits for that popup, and stores the error code. Callers yield
 * the unit's Wait() and then read IsOkay. Directly gives an immediate bool for gold and diamonds,
 * with the popup running on its own.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    /// <summary>
    /// 提供预先检查某个条件用的接口。
    /// 很多动作都会需要例如检查玩家的钻石数量是否足以支付某消费，
    /// 或是检查特定道具是否已取得。
    /// </summary>
    internal class PreCheck
    {
        #region Packages

        /// <summary>
        /// 各种检查条件的共通包装。
        /// </summary>
        public abstract class CheckUnit
        {
            #region Properties

            /// <summary>
            /// 若某项检查尚未完成，则此属性会回传 false。
            /// </summary>
            public bool IsDone = false;

            /// <summary>
            /// 是否检查通过。
            /// </summary>
            public bool IsOkay {
                // ErrorCode is null until Done, so this reads true while a check is still running;
                // read it only after IsDone.
                get {
                    return string.IsNullOrEmpty(ErrorCode);
                }
            }

            /// <summary>
            /// 检查失败时的错误代码。
            /// </summary>
            public string ErrorCode {
                get;
                private set;
            }

            /// <summary>
            /// 由衍生类别提供实际的条件检查。
            /// </summary>
            protected abstract bool IsEnough();
            protected abstract string GetErrorCode();

            #endregion

            #region Virtual

            /// <summary>
            /// 可以使用此接口宣告本次检查已经可以完成。
            /// </summary>
            public void Done(string _errorCode) {
                // Passing null or empty marks a pass, and any other code marks a failure. Setting
                // the code before IsDone lets a waiter that resumes on IsDone see the final code.
                ErrorCode = _errorCode;
                IsDone = true;
            }

            /// <summary>
            /// 等待检查完成。
            /// </summary>
            public YieldInstruction Wait() {
                // Each call starts a new polling coroutine that ends on the first frame IsDone is
                // true.
                return Undead.StartCo(Wait_co());
            }
            IEnumerator Wait_co() {
                while (!IsDone) {
                    yield return null;
                }
            }

            /// <summary>
            /// 一般用途，按下按钮后立即作检查。
            /// 没有检查完成的就弹出说明窗，并且直接结束执行。
            /// </summary>
            public YieldInstruction Check() {
                // Started by every public check method right after construction, so a caller that
                // calls it again runs the check a second time.
                return Undead.StartCo(Check_co());
            }
            IEnumerator Check_co() {
                if (IsEnough()) {
                    Done(null);
                } else {
                    // ErrorHandler routes E0047 to the buy-stamina popup, E0014 to the Iap page,
                    // E0146 to the IapDiamondToGold page, and E0082, E0087 and E0088 to a plain
                    // hint.
                    var handler = ErrorHandler.ShowError(GetErrorCode());
                    yield return handler.Wait();
                    // Done runs only after the popup closes, so a failing unit stays not done
                    // while the player reads the message.
                    Done(GetErrorCode());
                }
            }
            #endregion
        }

        /// <summary>
        /// 检查体力是否足够。
        /// </summary>
        private class EnergyCheckUnit : CheckUnit
        {
            int mRequirement = -1;

            public EnergyCheckUnit(int _req) {
                mRequirement = _req;
            }

            protected override string GetErrorCode() {
                return "E0047";
            }

            protected override bool IsEnough() {
                // Passes on equality: 5 stamina against a requirement of 5 passes, and 4 fails
                // with E0047.
                return ClientData.Instance.UserData.CurrentStamina >= mRequirement;
            }
        }

        /// <summary>
        /// 检查扫荡券是否足够。
        /// </summary>
        private class SweepTicketCheckUnit : CheckUnit
        {
            private int mRequirement = -1;

            public SweepTicketCheckUnit(int _requirment) {
                mRequirement = _requirment;
            }

            protected override string GetErrorCode() {
                return "E0088";
            }

            protected override bool IsEnough() {
                // The backpack count for item "80005" must reach the requirement; with 0 items and
                // a requirement of 1 it fails with E0088.
                return ClientData.Instance.GetItemCountInBackpack("80005") >= mRequirement;
            }
        }

        /// <summary>
        /// 比对勋章获得状况是否已满。
        /// </summary>
        private class StageMedalCheckUnit : CheckUnit
        {
            int mCurrent = -1;
            int mDesired = -1;

            public StageMedalCheckUnit(int _curent, int _desired) {
                mCurrent = _curent;
                mDesired = _desired;
            }

            protected override string GetErrorCode() {
                return "E0087";
            }

            protected override bool IsEnough() {
                // Only exact equality passes: 3 of 3 passes, while 2 of 3 (or 4 of 3) fails with
                // E0087.
                return mCurrent == mDesired;
            }
        }

        /// <summary>
        /// 比对今日挑战次数是否已满。
        /// </summary>
        private class StageChallengeCountCheckUnit : CheckUnit
        {
            Data_Single_Section_2 mData;
            public StageChallengeCountCheckUnit(Data_Single_Section_2 _data) {
                mData = _data;
            }

            protected override string GetErrorCode() {
                return "E0082";
            }

            protected override bool IsEnough() {
                // A stage with no StageData fails the check, the same as one with no attempts
                // left.
                StageData stageData = ClientData.Instance.Stages.GetStageData(mData);
                if (stageData == null)
                {
                    return false;
                }

                // Passes while any attempts remain: Times 1 passes, and Times 0 fails with E0082.
                return stageData.Times > 0;
            }
        }

        /// <summary>
        /// 检查钻石是否足够。
        /// </summary>
        private class DiamondCheckUnit : CheckUnit
        {
            int mRequirement = -1;

            public DiamondCheckUnit(int _r) {
                mRequirement = _r;
            }

            protected override string GetErrorCode() {
                return "E0014";
            }

            protected override bool IsEnough() {
                return ClientData.Instance.UserData.Diamond >= mRequirement;
            }
        }

        /// <summary>
        /// 检查金币是否足够。
        /// </summary>
        private class GoldCheckUnit : CheckUnit
        {
            int mRequirement = -1;

            public GoldCheckUnit(int _r) {
                mRequirement = _r;
            }

            protected override string GetErrorCode() {
                return "E0146";
            }

            protected override bool IsEnough() {
                return ClientData.Instance.UserData.Gold >= mRequirement;
            }
        }

        /// <summary>
        /// 专用于一次性检查的工具。
        /// 和 CheckUnit 的角色很接近，不同点在于此相关方法的回传都属于「直接的」，
        /// 也就是说只要内容傳入即可「立即」得到结果，剩下的请照流程继续做。
        /// </summary>
        public class Directly
        {
            /// <summary>
            /// Compares synchronously and returns at once; on failure the popup is started but not
            /// awaited, so the caller goes on while it shows.
            /// </summary>
            public static bool Gold(int _requirement) {
                bool isGoldEnough = ClientData.Instance.UserData.Gold >= _requirement;
                if (isGoldEnough == false) {
                    // The handler is dropped, so the caller cannot learn when the player closes
                    // the popup.
                    var handler = ErrorHandler.ShowError("E0146", new object[0]);
                }

                return isGoldEnough;
            }

            public static bool Diamond(int _requirement) {
                bool isDiamondEnough = ClientData.Instance.UserData.Diamond >= _requirement;
                if (isDiamondEnough == false) {
                    var handler = ErrorHandler.ShowError("E0014", new object[0]);
                }

                return isDiamondEnough;
            }
        }
        #endregion

        #region Checks

        /// <summary>
        /// 检查玩家体力是否足够。
        /// </summary>
        /// <param name="_requirement">体力需求。</param>
        public static CheckUnit EnergyCheck(int _requirement) {
            // The check starts here, before the unit is returned; yield result.Wait() before
            // reading IsOkay.
            var result = new EnergyCheckUnit(_requirement);
            result.Check();
            return result;
        }

        /// <summary>
        /// 检查玩家扫荡券是否足够。
        /// </summary>
        public static CheckUnit SweepTicketCheck(int _requirement) {
            var result = new SweepTicketCheckUnit(_requirement);
            result.Check();
            return result;
        }

        /// <summary>
        /// 检查当前是否已经无法再获得勋章。
        /// </summary>
        /// <param name="_current">当前获得的勋章数量。</param>
        /// <param name="_desired">预期中的勋章数量。</param>
        /// <returns></returns>
        public static CheckUnit StageMedalCheck(int _current, int _desired) {
            var result = new StageMedalCheckUnit(_current, _desired);
            result.Check();
            return result;
        }

        /// <summary>
        /// 检查玩家通关次数是否还剩余。
        /// </summary>
        public static CheckUnit StageChallengeCountCheck(Data_Single_Section_2 _data) {
            var result = new StageChallengeCountCheckUnit(_data);
            result.Check();
            return result;
        }

        /// <summary>
        /// 检查钻石是否足够。
        /// </summary>
        public static CheckUnit DiamondCheck(int _requirement) {
            var result = new DiamondCheckUnit(_requirement);
            result.Check();
            return result;
        }

        /// <summary>
        /// 检查金币是否足够。
        /// </summary>
        public static CheckUnit GoldCheck(int _requirement) {
            var result = new GoldCheckUnit(_requirement);
            result.Check();
            return result;
        }

        #endregion
    }
}

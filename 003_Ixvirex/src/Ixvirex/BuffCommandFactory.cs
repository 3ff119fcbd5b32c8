using Ixvirex;
using Ixvirex.Buff;
using System;
using System.Linq;

namespace Ixvirex.Buff
{
    /// <summary>
    /// 在這邊定義Buff的行為邏輯
    /// </summary>
    public class BuffCommandFactory
    {
        /// <summary>
        /// The command class is found by name, as this prefix plus the enum name, e.g. Attack gives
        /// "Ixvirex.Buff.BuffCommand_Attack". Renaming an enum member or a class breaks the
        /// lookup.
        /// </summary>
        const string BuffClassPrefix = "Ixvirex.Buff.BuffCommand_";

        public enum BuffCmd
        {
            #region Mustachio

            /// <summary>
            /// 瞬間回復生命力
            /// </summary>
            RecoverHP = 59001,

            /// <summary>
            /// 生命力回復
            /// </summary>
            RegenerateHP = 59101,

            /// <summary>
            /// 戾氣回復
            /// </summary>
            RegenerateSP = 59102,

            /// <summary>
            /// 魔法力回復
            /// </summary>
            RegenerateGP = 59103,

            /// <summary>
            /// 伺服器忙碌(有參數是Extend模式)
            /// </summary>
            Burst = 59104,

            /// <summary>
            /// 伺服器忙碌(有參數是Extend模式)
            /// </summary>
            Burst_Extend = 59105,

            /// <summary>
            /// 網路遲緩(有參數是Extend模式)
            /// </summary>
            Nerf = 59106,

            /// <summary>
            /// 網路遲緩   (有參數是Extend模式)
            /// </summary>
            Nerf_Extend = 59107,

            /// <summary>
            /// 變速
            /// </summary>
            Gear = 59108,

            /// <summary>
            /// 禁用某些動作(有參數是Extend模式)
            /// </summary>
            Prohibit = 59109,

            /// <summary>
            /// 禁用某些動作(有參數是Extend模式)
            /// </summary>
            Prohibit_Extend = 59110,

            /// <summary>
            /// 攻擊力
            /// </summary>
            Attack = 59111,

            /// <summary>
            /// 防禦力
            /// </summary>
            Defence = 59112,

            /// <summary>
            /// BUFF生成器
            /// </summary>
            BuffTrigger = 59113,

            /// <summary>
            /// 全效推進(瞬間消耗所有戾氣)
            /// </summary>
            Special = 59115,

            /// <summary>
            /// 觀光結束加速
            /// </summary>
            BoostCoolDown = 59116,

            /// <summary>
            /// 可連射模式
            /// </summary>
            FiringRate = 59119,

            /// <summary>
            /// 固定傷害
            /// </summary>
            Damage = 59120,

            /// <summary>
            /// 移除全部buff
            /// </summary>
            CleanBuff = 59121,

            /// <summary>
            /// 治療傷害
            /// 備註 : 治療造成傷害的部分，治療武器跟飛船治療器的處理需求不一樣，需做區分
            /// </summary>
            Heal = 59122,

            /// <summary>
            /// 復活
            /// </summary>
            Revive = 59123,

            /// <summary>
            /// 電流共享
            /// </summary>
            PowerLink = 59124,

            #endregion
        }

        public BuffCommandFactory()
        {
        }

        /// <summary>
        /// 當要增加Buff邏輯請在此實作
        /// </summary>
        public static BuffCommand Factory_Client(BuffEffectUnit _owner, int _commandID, int[] _params)
        {
            // int.MinValue marks an empty command or parameter. The command is skipped, and empty
            // parameters become 0 in the caller's own array.
            if (_commandID == int.MinValue) return null;
            
            for(int i = 0; i < _params.Length; ++i)
            {
                if (_params[i] == int.MinValue) _params[i] = 0;
            }

            BuffCommand cmd = null;
            // An id that is not defined in BuffCmd turns into its number string here, so no type
            // is found and null is returned.
            string className = BuffClassPrefix + ((BuffCmd)_commandID).ToString();
            Type type = Type.GetType(className);
            if (type != null)
            {
                // Every command class needs a public constructor taking (BuffEffectUnit, int[],
                // int) in that order.
                object obj = Activator.CreateInstance(type, new object[] { _owner, _params, _commandID});
                cmd = (BuffCommand)obj;
            }
            else
            {
                LoggerBase<Raldalor>.ErrorFormat("找不到的BuffCommand : {0}", className);
                return null;
            }

            return cmd;
        }

        /// <summary>
        /// 伺服器指定行為
        /// </summary>
        public static BuffCommand Factory_Server(BuffEffectUnit _owner, int _commandID, int[] _params)
        {
            if (_commandID == int.MinValue) return null;

            _params = TransferSeverCmdParams(_commandID, _params);
            BuffCommand cmd = Factory_Client(_owner, _commandID, _params);
                       
            return cmd;
        }

        /// <summary>
        /// The server's parameters are rewritten into a fixed array of BuffParamMax length, so the
        /// command constructors can index any slot.
        /// </summary>
        protected static int[] TransferSeverCmdParams(int _commandID, int[] _serverParam)
        {
            //禁用BUFF 解譯方式
            //policy 0 代表禁止原本的功能
            //array 第0位  1 代表禁止 射擊/ 視角切換
            //array 第1位  1 代表禁止 角色action / 切武器
            int[] uparams = Enumerable.Repeat(0, BuffCommand.BuffParamMax).ToArray<int>();

            switch ((BuffCommandFactory.BuffCmd)_commandID)
            {
                case BuffCmd.Burst:
                case BuffCmd.Burst_Extend:
                case BuffCmd.Nerf:
                case BuffCmd.Nerf_Extend:
                case BuffCmd.Prohibit:
                case BuffCmd.Prohibit_Extend:
                    // For these commands each server value is a 1-based slot to set, e.g. {2}
                    // gives {0,1,0,0,0,0}. A value outside 1..BuffParamMax throws.
                    for (int i = 0; i < _serverParam.Length; i++)
                    {
                        if (_serverParam[i] != 0)
                        {
                            uparams[_serverParam[i] - 1] = 1;
                        }
                    }
                    break;
                default:
                    // For all other commands values keep their position. Zeros are left as 0, and
                    // a server array longer than BuffParamMax throws.
                    for (int i = 0; i < _serverParam.Length; i++)
                    {
                        //基本上，參數都同屬1個行為，不用把順序轉成陣列index
                        if (_serverParam[i] != 0)
                        {
                            uparams[i] = _serverParam[i];
                        }
                    }
                    break;
            }
            return uparams;
        }
    }
}

using UnityEngine;
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// 引导输入模块接口
    /// </summary>
    public interface ITeachInputModule
    {

        /// <summary>
        /// 模块是否被激活
        /// </summary>
		bool enabled { get; set; }

        /// <summary>
        /// 对输入模块响应的物体
        /// </summary>
        void AddAllowList(GameObject go);

        /// <summary>
        /// 从物体列表移除
        /// </summary>
        void RemoveAllowList(GameObject go);

        /// <summary>
        /// 清除物体列表
        /// </summary>
        void ClearAllowList();

        /// <summary>
        /// debug所有允许的物体
        /// </summary>
        void DebugAllowList();

    }
}

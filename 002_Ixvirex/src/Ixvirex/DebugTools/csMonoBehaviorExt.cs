/*
 * Steps a coroutine by hand inside a wrapper coroutine, so an exception thrown by it is stored
 * instead of escaping through Unity's scheduler. Callers yield on WaitForDone and then call Check,
 * which rethrows the stored exception; without Check the failure stays silent.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.DebugTools
{
    /// <summary>
    /// MonoBehaviour 擴充方法，使用 StartCoroutine 在 debug 模式呼叫時檢查是否有 Exception 有的話，要再手動呼叫才會印出
    /// </summary>
    public static class MonoBehaciorExt
    {
        public static CoroutineExceptionCatch StartCoroutineWithCatch(this MonoBehaviour _mono, IEnumerator _co)
        {
            return CoroutineExceptionCatch.Create(_mono, _co);
        }
    }

    public class CoroutineExceptionCatch
    {
        public System.Exception Ex = null;
        public UnityEngine.Coroutine WaitForDone = null;

        public CoroutineExceptionCatch() { }

        public static CoroutineExceptionCatch Create(MonoBehaviour _mono, IEnumerator _co)
        {
            var catchCo = new CoroutineExceptionCatch();
            catchCo.WaitForDone = _mono.StartCoroutine(catchCo.Do_co(_co));
            return catchCo;
        }

        private IEnumerator Do_co(IEnumerator _excuteCo)
        {
            while (true)
            {
                try
                {
                    // Only MoveNext sits in the try because C# forbids yield return inside a try
                    // block that has a catch.
                    if (!_excuteCo.MoveNext()) break;
                }
                catch (System.Exception _ex)
                {
                    Ex = _ex;
                    break;
                }

                // Passing the inner Current through keeps its waits, such as WaitForSeconds,
                // working as if the coroutine were started directly.
                yield return _excuteCo.Current;
            }
        }

        public void Check()
        {
            if (Ex != null)
            {
                throw Ex;
            }
        }
    }
}

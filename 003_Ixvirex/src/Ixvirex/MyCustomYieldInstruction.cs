/*
 * Lets a coroutine wait until a subclass calls Done. Wait starts, through Undead.StartCo, a loop
 * that yields every frame until IsDone becomes true.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex
{
    public class MyCustomYieldInstruction
    {
        public bool IsDone { get; protected set; }

        public IEnumerator Wait_co()
        {
            while (!IsDone)
            {
                yield return null;
            }
        }

        public YieldInstruction Wait()
        {
            return Undead.StartCo(Wait_co());
        }

        protected virtual void Done()
        {
            IsDone = true;
        }
    }
}

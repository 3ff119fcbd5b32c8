/*
 * A one-slot blocking handoff: the two semaphores alternate, so Add waits until the slot is empty
 * and Take waits until it is full.
 */
using System.Threading;

namespace Galdara
{
    public class GSMVar<T>
    {
        T _data;
        Semaphore _putSem;
        Semaphore _takeSem;
        public GSMVar()
        {
            _putSem = new Semaphore(1, 1);
            _takeSem = new Semaphore(0, 1);
        }

        public GSMVar(T data)
        {
            _data = data;
            _putSem = new Semaphore(0, 1);
            _takeSem = new Semaphore(1, 1);
        }

        public void Add(T data)
        {
            // A second Add before any Take blocks here until the earlier value has been taken.
            _putSem.WaitOne();
            _data = data;
            _takeSem.Release();
        }

        public T Take()
        {
            _takeSem.WaitOne();
            T ret = _data;
            _putSem.Release();
            return ret;
        }
    }
}

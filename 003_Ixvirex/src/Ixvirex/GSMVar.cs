/*
 * A one-slot handoff guarded by two semaphores. Add waits for the empty slot, stores the value and
 * marks it full. Take waits for a full slot, reads the value and marks it empty. Calls must
 * alternate, so a second Add before a Take, or a Take on an empty slot, blocks until the other
 * side runs.
 */
using System.Threading;

namespace Ixvirex
{
  /// <summary>
  /// Local varible for thread. Each takes or puts must be in pair. Otherwise it will lock forever.
  /// </summary>
  /// <typeparam name="T"> The varible type</typeparam>
  public class GSMVar<T>
  {
    T _data;
    Semaphore _putSem;
    Semaphore _takeSem;

    public GSMVar()
    {
      // Starts empty: one put is allowed and no take.
      _putSem = new Semaphore(1, 1);
      _takeSem = new Semaphore(0, 1);
    }

    public GSMVar(T data)
    {
      _data = data;
      // Starts full with the given value, so the first call must be Take.
      _putSem = new Semaphore(0, 1);
      _takeSem = new Semaphore(1, 1);
    }

    /// <summary>
    /// Add the data into. Must be followed by Take().
    /// </summary>
    /// <param name="data">The local data</param>
    public void Add(T data)
    {
      _putSem.WaitOne();
      _data = data;
      _takeSem.Release();
    }

    /// <summary>
    /// Retrieve the local data. Must be leaded by Add().
    /// </summary>
    /// <returns>The data added before.</returns>
    public T Take()
    {
      _takeSem.WaitOne();
      T result = _data;
      _putSem.Release();
      return result;
    }
  }
}

// Stand-in for UnityThreading's UnityThreadHelper: a hidden object whose Update runs, on the main
// thread, the work other threads queued on its Dispatcher.
using System;
using UnityEngine;
using UnityThreading;

public class UnityThreadHelper : MonoBehaviour
{
    private static readonly Dispatcher dispatcher = new Dispatcher();
    private static UnityThreadHelper instance;

    public static Dispatcher Dispatcher
    {
        get { return dispatcher; }
    }

    // Called from the main thread; also run at start, so work queued by other threads is drained.
    [RuntimeInitializeOnLoadMethod]
    public static void EnsureHelper()
    {
        if (instance == null)
        {
            instance = new GameObject("[UnityThreadHelper]").AddComponent<UnityThreadHelper>();
            DontDestroyOnLoad(instance.gameObject);
        }
    }

    public static ActionThread CreateThread(Action<ActionThread> action)
    {
        ActionThread thread = new ActionThread(action);
        thread.Start();
        return thread;
    }

    void Update()
    {
        dispatcher.ProcessTasks();
    }
}

// Stand-in for UnityThreading's UnityThreadHelper: its Dispatcher takes work from any thread, and
// the player loop runs that work on the main thread once a frame.
using System;
using UnityEngine;
using UnityThreading;

public static class UnityThreadHelper
{
    private static readonly Dispatcher dispatcher = new Dispatcher();

    static UnityThreadHelper()
    {
        PlayerLoopDriver.Updated += dispatcher.ProcessTasks;
    }

    public static Dispatcher Dispatcher
    {
        get { return dispatcher; }
    }

    // Touching the class hooks the dispatcher into the player loop (static constructor).
    public static void EnsureHelper() { }

    public static ActionThread CreateThread(Action<ActionThread> action)
    {
        ActionThread thread = new ActionThread(action);
        thread.Start();
        return thread;
    }
}

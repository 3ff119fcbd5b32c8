// Stand-in for the UnityThreading library (namespace UnityThreading): a task with user data, a
// dispatcher queue that any thread may fill and the main thread drains, and a worker thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityThreading
{
    public class Task
    {
        private readonly Action<Task> action;

        private Task(Action<Task> action)
        {
            this.action = action;
        }

        public object UserData { get; set; }

        public static Task Create(Action<Task> action)
        {
            return new Task(action);
        }

        internal void Run()
        {
            action(this);
        }
    }

    public class Dispatcher
    {
        private readonly Queue<KeyValuePair<string, Task>> queue = new Queue<KeyValuePair<string, Task>>();
        private readonly HashSet<string> pendingKeys = new HashSet<string>();

        public Task Dispatch(Task task)
        {
            return Dispatch(task, null);
        }

        public Task Dispatch(Action action)
        {
            return Dispatch(Task.Create(t => action()), null);
        }

        // A call with a key that is still waiting in the queue is dropped: the queued one does the work.
        public Task Dispatch(Action action, string key)
        {
            return Dispatch(Task.Create(t => action()), key);
        }

        private Task Dispatch(Task task, string key)
        {
            lock (queue)
            {
                if (key != null && !pendingKeys.Add(key))
                {
                    return task;
                }
                queue.Enqueue(new KeyValuePair<string, Task>(key, task));
            }
            return task;
        }

        // Runs, on the calling (main) thread, the tasks queued before this call.
        public void ProcessTasks()
        {
            int count;
            lock (queue)
            {
                count = queue.Count;
            }
            for (int i = 0; i < count; i++)
            {
                KeyValuePair<string, Task> item;
                lock (queue)
                {
                    item = queue.Dequeue();
                    if (item.Key != null) pendingKeys.Remove(item.Key);
                }
                try
                {
                    item.Value.Run();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }

    public class ActionThread
    {
        private readonly Thread thread;

        public ActionThread(Action<ActionThread> action)
        {
            thread = new Thread(() => action(this)) { IsBackground = true };
        }

        public void Start()
        {
            thread.Start();
        }
    }
}

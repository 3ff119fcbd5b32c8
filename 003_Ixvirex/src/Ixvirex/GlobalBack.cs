/*
 * Keeps a stack of back-button handlers: OnBack runs only the most recently added listener and
 * logs any exception it throws instead of passing it on. SaveAllListeners moves the current stack
 * aside and starts an empty one, and RestoreAllListeners puts the saved handlers back underneath
 * any added since, so a temporary screen can own the back key and then give it back.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex
{
    class GlobalBack
    {
        static List<Action> listenerList = new List<Action>();
        static List<Action> tempListenerList = new List<Action>();

        public static void AddListener(Action _listener)
        {
            // Removing first means re-adding an existing handler moves it to the top instead of
            // adding a duplicate.
            listenerList.Remove(_listener);
            listenerList.Add(_listener);
        }

        public static void RemoveListener(Action _listener)
        {
            listenerList.Remove(_listener);
            tempListenerList.Remove(_listener);
        }

        public static void SaveAllListeners()
        {
            tempListenerList.Clear();
            tempListenerList = new List<Action>(listenerList);
            listenerList.Clear();
        }

        public static void RestoreAllListeners()
        {
            List<Action> tempList = new List<Action>();

            tempList.AddRange(tempListenerList);
            // Saved handlers go first, so handlers added after the save stay on top.
            tempList.AddRange(listenerList);

            listenerList = tempList;
            tempListenerList.Clear();
        }

        public static void Clear()
        {
            listenerList.Clear();
            tempListenerList.Clear();
        }

        public static void OnBack()
        {
            if (listenerList.Count > 0)
            {
                Action action = listenerList[listenerList.Count - 1];
                if (action != null)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        DebugHelper.LogErrorFormat("OnBack error: {0}{1}", ex.Message, ex.StackTrace);
                    }
                }
                else
                {
                    DebugHelper.LogError("back event is null!!");
                }
               
            }
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
namespace RenriLin
{
    public static class UIHelper
    {
        /// <summary>
        /// Raised on Unity's main thread in the frame that the back key (Escape) is pressed.
        /// </summary>
        public static event Action onBackButtonPressedEvent
        {
            add { Begin(); lock (actions) backButtonPressed += value; }
            remove { lock (actions) backButtonPressed -= value; }
        }

        static Action backButtonPressed;
        static readonly Queue<Action> actions = new Queue<Action>();
        static UIHelperRunner runner;

        /// <summary>
        /// Runs the action on Android's UI thread; where there is none, as runOnUnityThread does.
        /// </summary>
        public static void runOnUiThread(Action action)
        {
            try
            {
                AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("runOnUiThread", new AndroidJavaRunnable(action));
            }
            catch (Exception)
            {
                runOnUnityThread(action);
            }
        }
        
        /// <summary>
        /// Runs the action on Unity's main thread in the next frame; it may be queued from any thread.
        /// </summary>
        public static void runOnUnityThread(Action action)
        {
            lock (actions)
                actions.Enqueue(action);
            Begin();
        }

        /// <summary>
        /// Makes, on first use (on Unity's main thread), the hidden object that calls Frame each frame.
        /// </summary>
        static void Begin()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("UIHelper");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<UIHelperRunner>();
            }
        }

        internal static void Frame()
        {
            Action pressed;
            Action[] due;
            lock (actions)
            {
                pressed = backButtonPressed;
                due = actions.ToArray();
                actions.Clear();
            }
            if (Input.GetKeyDown(KeyCode.Escape) && pressed != null)
                pressed();
            foreach (Action action in due)
                action();
        }
    }
}

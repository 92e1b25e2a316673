using System;
namespace RenriLin
{
    public static class UIHelper
    {
        public static event Action onBackButtonPressedEvent;
        
        /// <summary>
        /// Empty body: the action is never run, so callers get no callback.
        /// </summary>
        public static void runOnUiThread(Action action)
        {
        }
        
        public static void runOnUnityThread(Action action)
        {
        }
    }
}

using System;
using System.Windows.Threading;

namespace DalreTia
{
    /// <summary>
    /// A thread marshaller. 
    /// Used to ensure actions are executed on the main UI thread.
    /// </summary> 
    public static class Execute {
		/// <summary>
		/// Runs actions inline on the calling thread until InitializeWithDispatcher is called.
		/// </summary>
		static Action<Action> executor = action => action();
        /// <summary>
        /// Captures the current dispatcher for later calls onto the UI thread.
        /// </summary>
        public static void InitializeWithDispatcher() {

            // Captures the dispatcher of the calling thread, so this must be called on the UI
            // thread.
            var dispatcher = Dispatcher.CurrentDispatcher;
            executor = action => {
                if (dispatcher.CheckAccess()){
                    action();
                }
                else{
                    // Off-thread calls are queued and return at once. The caller does not wait for
                    // the action to run.
                    dispatcher.BeginInvoke(action);
                }
            };
        }
        /// <summary>
        /// Executes the action on the UI thread.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public static void OnUIThread(this Action action){
            executor(action);
        }
    }
}

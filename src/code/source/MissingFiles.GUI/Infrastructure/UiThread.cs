/*
 * Runs code on the WPF application's dispatcher thread.
 */
using System;
using System.Windows;

namespace MissingFiles.Infrastructure
{
    internal static class UiThread
    {
        public static void Invoke(Action action)
        {
            // Dispatcher.Invoke runs the action synchronously, blocking the calling worker until
            // the UI thread has finished it.
            Application.Current.Dispatcher.Invoke(action);
        }
    }
}

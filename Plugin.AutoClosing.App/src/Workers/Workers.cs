/*
 * Starts a DeliveryCloseWorker, running by default, inside a CompositeDisposable. That
 * CompositeDisposable is pushed onto the plugin's subscription stack, so disposing that stack
 * entry also disposes the worker.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.AutoClosing.App.Workers
{
    public static class Workers
    {
        #region Methods

        /// <summary>
        /// Метод инициализирует все воркеры
        /// </summary>
        /// <param name="subscriptions"></param>
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            var disposable = new CompositeDisposable
            {
                new DeliveryCloseWorker()
            };

            subscriptions.Push(disposable);
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace WELLEVIO
{
    /// <summary>
    /// Listeners are called by priority, each receiving its own SignalBinding as sender.
    /// </summary>
    public class Signal
    {
        // Our key event delegate
        event EventHandler<EventArgs> OnDispatch = new EventHandler<EventArgs>((a, b) => { return; });

        // Holds our ordered bindings
        readonly List<SignalBinding> bindingList;


        /// <summary>
        /// Instantiate a new Signal
        /// </summary>
        public Signal()
        {
            // Add re-sorts this list ascending by priority each time. List.Sort is unstable, so
            // bindings with equal priority have no guaranteed order.
            bindingList = new List<SignalBinding>();
        }


        /// <summary>
        /// Dispatch signal with optional event args
        /// </summary>
        /// <param name="eventArgs"></param>
        public void Dispatch(EventArgs eventArgs = null)
        {
            // Create our exceptions list
            var exceptions = new List<Exception>();

            // Loop through our bindings backwards
            for (var index = bindingList.Count - 1; index >= 0; index--)
            {
                // Walking the ascending list backwards runs the highest priority first. A callback
                // that detaches its own binding, as Once wrappers do, removes an index already
                // visited, so no later one is skipped.
                var binding = bindingList[index];

                // A throwing callback doesn't stop the rest. DynamicInvoke wraps what it throws in
                // a TargetInvocationException, and that is what gets collected.
                try
                {
                    // Call our delegate
                    binding.callback.DynamicInvoke(binding, eventArgs);
                }
                catch (Exception ex)
                {
                    // Add exception to our list
                    exceptions.Add(ex);
                }

            }

            // Check for exceptions
            if ( exceptions.Any() )
            {
                // This is raised only after every binding has run; detaches made during the
                // dispatch remain in effect.
                throw new AggregateException(exceptions);
            }
        }


        /// <summary>
        /// Add a normal binding
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="priority"></param>
        public SignalBinding Add(EventHandler<EventArgs> callback, int priority = 0)
        {
            // Add handler
            OnDispatch += callback;

            // Create a binding
            var binding = new SignalBinding()
            {
                signal = this,
                callback = callback,
                priority = priority
            };

            // Add to our bindings
            bindingList.Add(binding);

            // Sort bindings by priority
            bindingList.Sort((x, y) => x.priority.CompareTo(y.priority));

            // Return our binding
            return binding;
        }


        /// <summary>
        /// Add a one time binding
        /// </summary>
        public SignalBinding Once(EventHandler<EventArgs> callback, int priority = 0)
        {
            // Define a callback wrapper
            EventHandler<EventArgs> wrapper = (sender, e) =>
            {
                // Release after we done
                Detach((SignalBinding)sender);

                // Forward our callback next
                callback.Invoke(sender, e);
            };

            // Add handler and return binding
            return Add(wrapper, priority);
        }


        /// <summary>
        /// Detach a specific binding
        /// </summary>
        /// <param name="binding"></param>
        public void Detach(SignalBinding binding)
        {
            // Remove handler
            OnDispatch -= binding.callback;

            // Remove binding
            bindingList.Remove(binding);
        }


        /// <summary>
        /// Detach all bindings
        /// </summary>
        public void DetachAll()
        {
            // Loop through bindings
            for (int i = 0; i < bindingList.Count; i++ )
            {
                // Remove handler
                OnDispatch -= bindingList[i].callback;
            }

            // Clear out our bindings
            bindingList.Clear();
        }


        // Our signal binding
        public struct SignalBinding
        {
            /// <summary>
            /// Being a value type, Detach removes the first entry equal in signal, callback and
            /// priority. Two adds of the same callback at the same priority are therefore
            /// interchangeable.
            /// </summary>
            public Signal signal;
            /// <summary>
            /// For Once bindings this is the wrapper, which detaches before forwarding, so the
            /// binding is gone even if the callback throws.
            /// </summary>
            public EventHandler<EventArgs> callback;
            public int priority;
        }
    }
}

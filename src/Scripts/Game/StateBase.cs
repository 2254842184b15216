/*
 * Base for game states that resolve the message service from the IoC container and run a
 * caller-supplied action when they end. Subclasses override the begin and update hooks; ending
 * runs only the stored action.
 */
using System;
using GameKit;
using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.Services;

namespace Scripts.Game
{
    public abstract class StateBase : IStateBase
    {
        private readonly Action onEndAction;

        protected readonly IMessageService messageService;
        protected StateManager manager;

        /// <summary>
        /// Public path for subclasses: the message service comes from the container, so
        /// IMessageService must be registered before any state is built.
        /// </summary>
        protected StateBase(StateManager manager, Action onEndAction)
            : this(IoC.Resolve<IMessageService>(), manager, onEndAction)
        {
        }

        private StateBase(IMessageService messageService, StateManager manager, Action onEndAction)
        {
            this.messageService = messageService;
            this.manager = manager;
            this.onEndAction = onEndAction;
        }

        public virtual void StateBegin()
        {
        }

        public virtual void StateUpdate()
        {
        }

        /// <summary>
        /// Runs only the end action; it does not change the manager's active state, and a null
        /// action does nothing.
        /// </summary>
        public void StateEnd()
        {
            if (onEndAction != null)
            {
                onEndAction();
            }
        }
    }
}

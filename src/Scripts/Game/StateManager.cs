/*
 * Keeps one active state and forwards Unity's per-frame update to it. It also lets states, which
 * are not MonoBehaviours, start coroutines.
 */
using System.Collections;
using System.Reflection;
using GameKit.Logging;
using UnityEngine;

namespace Scripts.Game
{
    public class StateManager : MonoBehaviour
    {
        private static readonly ILog log = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private IStateBase activeState;

        public static StateManager Instance;

        public void Awake()
        {
            // A later StateManager leaves Instance unchanged and is not made persistent, though
            // its own Update still runs.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void Update()
        {
            if (activeState != null)
            {
                activeState.StateUpdate();
            }
        }

        /// <summary>
        /// Only swaps the reference; StateBegin and StateEnd are not called here, so callers must
        /// invoke them.
        /// </summary>
        public void SetState(IStateBase newState)
        {
            log.Method(newState);
            activeState = newState;
        }

        public Coroutine Run(IEnumerator coroutine)
        {
            return StartCoroutine(coroutine);
        }
    }
}

using System.Collections.Generic;

namespace XUtility
{
    /// <summary>
    /// A state of an FSMMachine, known by its id.
    /// </summary>
    public class FSMState
    {
        public FSMState(int id)
        {
            ID = id;
        }

        public int ID { get; private set; }

        /// <summary>
        /// The machine the state was added to.
        /// </summary>
        public FSMMachine Machine { get; internal set; }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Entered with the parameter of the event (null when there is none).
        /// </summary>
        public virtual void Start(object param)
        {
            Start();
        }

        public virtual void Run()
        {
        }

        public virtual void Quit()
        {
        }

        public virtual bool CanInState()
        {
            return true;
        }

        public virtual bool CanQuitState()
        {
            return true;
        }
    }

    /// <summary>
    /// State machine: events move it from one state to another along the transitions added with
    /// AddTransmission; Update runs the current state.
    /// </summary>
    public class FSMMachine
    {
        private readonly Dictionary<int, FSMState> states = new Dictionary<int, FSMState>();
        private readonly Dictionary<long, int> transmissions = new Dictionary<long, int>();

        public FSMState currentState { get; private set; }

        public void AddState(FSMState state)
        {
            states[state.ID] = state;
            state.Machine = this;
        }

        public void AddTransmission(int eventId, int fromState, int toState)
        {
            transmissions[Key(eventId, fromState)] = toState;
        }

        public bool Transmit(int eventId)
        {
            return Transmit(eventId, null);
        }

        /// <summary>
        /// Follows the transition of the event from the current state, when the current state may
        /// be left and the target entered (the target may be the current state itself). Returns
        /// whether the state changed.
        /// </summary>
        public bool Transmit(int eventId, object param)
        {
            int to;
            FSMState target;
            if (currentState == null
                || !transmissions.TryGetValue(Key(eventId, currentState.ID), out to)
                || !states.TryGetValue(to, out target))
            {
                return false;
            }
            if (!currentState.CanQuitState() || !target.CanInState())
            {
                return false;
            }
            Enter(target, param);
            return true;
        }

        /// <summary>
        /// Switches to the state whatever the transitions and checks say.
        /// </summary>
        public void SetState(int stateId)
        {
            FSMState target;
            if (states.TryGetValue(stateId, out target))
            {
                Enter(target, null);
            }
        }

        public void Update()
        {
            if (currentState != null)
            {
                currentState.Run();
            }
        }

        private void Enter(FSMState target, object param)
        {
            if (currentState != null)
            {
                currentState.Quit();
            }
            currentState = target;
            target.Start(param);
        }

        private static long Key(int eventId, int fromState)
        {
            return ((long)eventId << 32) | (uint)fromState;
        }
    }

    // Older names of AIBase's state keys and events, used by some AI states.
    public enum AIFSMStates
    {
        AICounterFSMState = (int)AIBase.AIStateKey.Counter,
        AIDieFSMState = (int)AIBase.AIStateKey.Die,
        IdleFSM = (int)AIBase.AIStateKey.Idle,
        AIDizzinessFSMState = (int)AIBase.AIStateKey.Dizziness,
    }

    public enum NPCAIStates
    {
        Move = (int)AIBase.AIStateEvnet.Move,
        Attack = (int)AIBase.AIStateEvnet.Attack,
    }

    /// <summary>
    /// Events sent by AIMoveFsm, named from the player's side: once the monster has chosen a
    /// region to strike (ToAttackedEvent, sent with the region) it attacks; once it has reached
    /// the player without a choice (ToAttackEvent) it stands idle, where it picks its attack.
    /// </summary>
    public enum AIEvents
    {
        ToAttackedEvent = (int)AIBase.AIStateEvnet.Attack,
        ToAttackEvent = (int)AIBase.AIStateEvnet.Idle,
    }
}

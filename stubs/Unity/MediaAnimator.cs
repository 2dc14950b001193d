// Stand-in for UnityEngine.Animator. The clips take their plainest form: a scene gives the animator
// named states with a length and, optionally, the method of an animation event at the clip's end
// (AddState), and int-parameter transitions (AddTransition). The first state added is the default
// state, entered whenever the animator is enabled. When a state has played for its length (scaled
// time, times speed) its event method is sent to the GameObject's components, once, and the state
// then holds its last frame. A disabled animator is frozen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private class State { public string name; public float length; public string eventMethod; }
        private class Transition { public string from, parameter, to; public int value; }

        private readonly List<State> states = new List<State>();
        private readonly List<Transition> transitions = new List<Transition>();
        [System.NonSerialized] private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private State current;
        private float stateTime;
        private bool eventSent;
        private bool playedWhileDisabled;

        public float speed = 1f;

        // Stand-in only: the state playing now, or null.
        public string currentState { get { return current != null ? current.name : null; } }

        // Stand-in only: declares a state (the first one is the default state).
        public void AddState(string name, float length, string eventMethod = null)
        {
            states.RemoveAll(s => s.name == name);
            states.Add(new State { name = name, length = length, eventMethod = eventMethod });
        }

        // Stand-in only: goes to toState while the int parameter equals value, from fromState (or
        // from any other state when fromState is null).
        public void AddTransition(string parameter, int value, string toState, string fromState = null)
        {
            transitions.Add(new Transition { parameter = parameter, value = value, to = toState, from = fromState });
        }

        public void SetInteger(string name, int value) { ints[name] = value; }

        // With the default normalizedTime, playing the current state again does not restart it.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State s = states.Find(x => x.name == stateName);
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName); return; }
            if (s == current && float.IsNegativeInfinity(normalizedTime)) return;
            Enter(s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.length);
            playedWhileDisabled = !live;
        }

        private void Enter(State s, float time)
        {
            current = s;
            stateTime = time;
            eventSent = false;
        }

        void OnEnable()
        {
            if (!playedWhileDisabled) current = null;
            playedWhileDisabled = false;
        }

        void Update()
        {
            if (current == null)
            {
                if (states.Count == 0) return;
                Enter(states[0], 0f);
            }
            foreach (Transition t in transitions)
            {
                int v;
                if ((t.from == null ? current.name != t.to : current.name == t.from) && ints.TryGetValue(t.parameter, out v) && v == t.value)
                {
                    State to = states.Find(x => x.name == t.to);
                    if (to != null) { Enter(to, 0f); break; }
                }
            }
            stateTime += Time.deltaTime * speed;
            if (!eventSent && stateTime >= current.length)
            {
                eventSent = true;
                if (current.eventMethod != null) gameObject.SendMessage(current.eventMethod);
            }
        }
    }
}

/*
 * Keeps state machines under unique names and, once Init registers it with the game driver's
 * update loop, runs each one every frame with that frame's delta time. Add throws on a name
 * already taken, Get returns null for an unknown name, and Del takes an entry out before
 * destroying it.
 */
using Swift;

namespace Dradavio
{
    public class AIStateMachineManager : Component, IUpdate
    {
        StableDictionary<string, StateMachine> sms = new StableDictionary<string, StateMachine>();

        public override void Init()
        {
            base.Init();
            GameDriver.I.RegUpdate(this, true);
        }

        public void OnUpdate(float deltaTime)
        {
            foreach (var sm in sms.ValueArray)
            {
                sm.Run(deltaTime);
            }
        }
        
        public StateMachine Get(string name)
        {
            if (!sms.ContainsKey(name))
            {
                return null;
            }

            return sms[name];
        }

        public void Add(StateMachine sm)
        {
            if (sms.ContainsKey(sm.Name))
            {
                throw new System.Exception("state machine name conflict: " + name);
            }

            sms[sm.Name] = sm;
        }

        public void Del(string name)
        {
            if (!sms.ContainsKey(name))
            {
                return;
            }

            var sm = sms[name];
            // Removal comes before Destroy, so OnUpdate no longer runs the machine being
            // destroyed; an unknown name is simply ignored.
            sms.Remove(name);
            sm.Destroy();
        }

        public void Clear()
        {
            foreach (var name in sms.KeyArray)
            {
                Del(name);
            }
        }
    }
}

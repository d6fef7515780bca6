/*
 * Base class for an elemental power object that switches between a parked Stay state and an active
 * Move state. StartThis activates the GameObject and marks it as moving. EndThis, which Start also
 * runs, parks the object by moving it far away instead of deactivating it. Subclasses add
 * per-frame behaviour through UpdateThis and switch behaviour through IsSwitchTriggerOff.
 */
using UnityEngine;

namespace ellerix
{
    public class BaseGodPower : MonoBehaviour, ISwitchTrigger
    {
        [SerializeField]
        [Header("属性")]
        private GodPowerManager.ElementType m_Type;
        public GodPowerManager.ElementType Type
        {
            get { return m_Type; }
        }

        public enum GodPowerState
        {
            Stay = 0,
            Move,
        }

        //状態
        protected GodPowerState m_GodPowerState;


        // Use this for initialization
        void Start()
        {
            // Setting Move first lets the guard in EndThis pass, so the object is parked as soon
            // as it starts.
            m_GodPowerState = GodPowerState.Move;
            EndThis();
        }

        // Update is called once per frame
        void Update()
        {
            UpdateThis();
        }

        public virtual void StartThis()
        {
            m_GodPowerState = GodPowerState.Move;
            this.gameObject.SetActive(true);
        }

        public virtual void EndThis()
        {
            // With this guard, EndThis runs only once per activation; a second call leaves the
            // position unchanged.
            if (m_GodPowerState != GodPowerState.Stay)
            {
                m_GodPowerState = GodPowerState.Stay;
                this.transform.position = new Vector3(-100000.0f, 0.0f, 0.0f);
            }
        }
        
        protected virtual void UpdateThis()
        {

        }

        public virtual bool IsSwitchTriggerOff()
        {
            // By default the power never reports the switch trigger as off.
            return false;
        }
    }
}

/*
 * UI button for picking one element type in GodPowerManager. It starts hidden and non-interactive,
 * then each Update shows it only while the manager reports its type as open. It is tinted OnColor
 * while that type is selected and OffColor otherwise. PushButton switches the manager to this type
 * and plays the sound only when the type actually changes, so pressing the selected button again
 * is silent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ellerix
{
    public class GodPowerButton : MonoBehaviour
    {
        [SerializeField]
        SE m_SE;
        [SerializeField]
        [Header("属性")]
        public GodPowerManager.ElementType MyType;

        private Image m_Image;
        private Button m_Button;

        public Color OnColor = Color.gray;
        public Color OffColor = Color.white;

        // Use this for initialization
        void Awake()
        {
            m_Image = GetComponent<Image>();
            m_Button = GetComponent<Button>();
            // Disabled here so nothing shows before the first Update checks whether the type is
            // open.
            m_Image.enabled = false;
            m_Button.enabled = false;
           
        }
        
        // Update is called once per frame
        void Update()
        {
            CheckButton();
        }

        public void CheckButton()
        {
            // 使っていなければ外す
            if (!GodPowerManager.Instance.IsOpenType(MyType))
            {
                // Hiding the image and disabling the Button component together keeps a locked type
                // both invisible and unclickable.
                m_Image.enabled = false;
                m_Button.enabled = false;
            }
            else
            {
                m_Image.enabled = true;
                m_Button.enabled = true;
                if (GodPowerManager.Instance.Type == MyType)
                {
                    m_Image.color = OnColor;
                }
                else
                {
                    m_Image.color = OffColor;
                }
            }
        }

        public void PushButton()
        {
            // Pressing the already-selected type does nothing.
            if (GodPowerManager.Instance.Type != MyType)
            {
                
                Sound.Play(m_SE, 0);

                GodPowerManager.Instance.Type = MyType;
            }
        }
    }
}

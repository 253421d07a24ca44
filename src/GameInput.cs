/*
 * Keeps one input component for the round: Awake stores the last one woken as the instance, and
 * Instance searches the scene only while none is stored or the stored one is destroyed.
 * GetButtonRaw reads the raw axis named after the button, so Horizontal reads the Horizontal axis.
 */
using UnityEngine;

namespace Gravity
{
    /// <summary>
    /// The round's input: the virtual buttons read the engine's input axes of the same name.
    /// </summary>
    public class GameInput : MonoBehaviour
    {
        public enum JoystickerMode
        {
            Fixed,
            Floating,
        }

        public enum VirtualButton
        {
            Horizontal,
            Vertical,
        }

        public JoystickerMode Joysticker { get; set; }

        private static GameInput instance;
        public static GameInput Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<GameInput>();
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
        }

        public float GetButtonRaw(VirtualButton button)
        {
            // Raw axis values, with no smoothing applied.
            return Input.GetAxisRaw(button.ToString());
        }
    }
}

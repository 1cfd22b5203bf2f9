// Stand-in for the engine sample assets' CrossPlatformInputManager: a registry of named virtual axes
// that the touch controls write and the car reads.
using System.Collections.Generic;

namespace UnitySampleAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        /// <summary>
        /// The registered axis of that name, or null when there is none.
        /// </summary>
        public static VirtualAxis VirtualAxisReference(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis : null;
        }

        /// <summary>
        /// The value of the registered axis of that name, 0 when there is none.
        /// </summary>
        public static float GetAxis(string name)
        {
            VirtualAxis axis = VirtualAxisReference(name);
            return axis != null ? axis.GetValue : 0f;
        }

        public class VirtualAxis
        {
            public string name { get; private set; }
            private float value;

            /// <summary>
            /// Creates the axis and registers it under its name, in place of any axis of that name.
            /// </summary>
            public VirtualAxis(string name)
            {
                this.name = name;
                axes[name] = this;
            }

            public void Update(float value)
            {
                this.value = value;
            }

            public float GetValue
            {
                get { return value; }
            }

            /// <summary>
            /// Unregisters the axis, unless another axis has taken its name since.
            /// </summary>
            public void Remove()
            {
                VirtualAxis registered;
                if (axes.TryGetValue(name, out registered) && registered == this)
                {
                    axes.Remove(name);
                }
            }
        }
    }
}
